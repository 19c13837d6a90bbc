/*
 * Contract for a set of files sharing one hash: one original plus its copies, with a count of
 * copies marked for deletion and a flag for whether all copies are.
 */
using System;
using System.Collections.ObjectModel;

namespace SharedDesktop.FileDuplicates
{
    public interface IFileDuplicateGroup
    {
        event EventHandler PendingDeleteCountChanged;

        string Hash { get; }
        IFileDuplicateItem OriginalItem { get; }
        ReadOnlyCollection<IFileDuplicateItem> AllItems { get; }
        int AllItemsCount { get; }
        bool HasDuplicates { get; }
        bool DeletingAllCopies { get; }
        int DeletePendingCount { get; }

        bool AddDuplicate(IFileDuplicateItem item);
        void RemoveDuplicate(IFileDuplicateItem item);
    }
}
