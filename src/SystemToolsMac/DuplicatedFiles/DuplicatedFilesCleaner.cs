/*
 * Holds a list of duplicate-file items for removal and passes the custom file and directory delete
 * actions to the AbstractCleaner base. Items come from the constructor or from AddRemoveList, and
 * Implementation only checks that FoundItems is not null.
 */
using System;
using System.Collections.Generic;
using SystemToolsMac.Wrappers;
using Log = Utilizr.Logging.Log;
using SystemToolsMac.Interfaces;

namespace SystemToolsMac.DuplicatedFiles
{
    public class DuplicatedFilesCleaner : AbstractCleaner<DuplicatedFilesEventArgs>
    {
        readonly List<DuplicatedFilesItem> _foundItems;
        public virtual IEnumerable<DuplicatedFilesItem> FoundItems
        {
            get { return _foundItems; }
        }

        public DuplicatedFilesCleaner(IEnumerable<DuplicatedFilesItem> foundItems, Action<IFileInfo> customIFileDeleteAction, Action<IDirectoryInfo> customIDirectoryDeleteAction)
            : base(customIFileDeleteAction, customIDirectoryDeleteAction)
        {
            // The List constructor copies the sequence, so later changes to the caller's
            // collection are not seen here, and a null foundItems throws ArgumentNullException.
            _foundItems = new List<DuplicatedFilesItem>(foundItems);
        }

        public DuplicatedFilesCleaner(Action<IFileInfo> customIFileDeleteAction, Action<IDirectoryInfo> customIDirectoryDeleteAction) : this(new List<DuplicatedFilesItem>(), customIFileDeleteAction, customIDirectoryDeleteAction) { }


        public void AddRemoveList(DuplicatedFilesItem item)
        {
            _foundItems.Add(item);
        }

        internal override void Implementation()
        {
            if (FoundItems == null)
                throw new InvalidOperationException("Results have not been set. Cannot clean.");
        }
    }
}
