/*
 * Describes a trash entry as a tree node: Parent and Children link items, while ChildCount and
 * IsRootItem give its place in the tree. FullPath is read-only, while FileName and ParentPath can
 * be set.
 */
using AppKit;
using Foundation;
using SystemToolsMac.DuplicatedFiles;

namespace SystemToolsMac.TrashTidy
{
    public interface ITrashTidyItem
    {
        string FileName { get; set; }
        string DisplayName { get; }
        string ParentPath { get; set; }
        long FileSize { get; set; }
        long LastModifiedUtc { get; set; }
        bool DeletePending { get; set; }
        bool HasBeenDeleted { get; set; }
        bool IsFile { get; set; }

        ITrashTidyItem Parent { get; }
        NSMutableArray Children { get; }

        int ChildCount { get; }
        bool IsRootItem { get; }
        string FullPath { get; }

    }
}
