/*
 * Deletes the system junk files handed in through SetResults and reports progress after each
 * deletion. Implementation walks the items in order until ContinueCleaning turns false. CleanItem
 * gets each item's index, the total and the bytes of earlier items. Errors on single items are
 * logged and the loop continues. The item list is cleared when the pass ends, so results must be
 * set again before each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Wrappers;
using Utilizr;
using Utilizr.Logging;
using static Utilizr.Conversion.ByteConverter;

namespace SystemToolsMac.SystemJunk
{
    public class SystemJunkCleaner : AbstractCleaner<SystemJunkItemEventArgs>
    {
        private IEnumerable<ISystemJunkItem> _items;
        public virtual IEnumerable<ISystemJunkItem> Items
        {
            get { return _items; }
        }

        public Action<IFileInfo> CustomItemDeleteAction { get; set; }

		public SystemJunkCleaner(Action<IFileInfo> customIFileDeleteAction, Action<IDirectoryInfo> customIDirectoryDeleteAction) : base(customIFileDeleteAction, customIDirectoryDeleteAction)
		{
		}

        public void SetResults(IEnumerable<ISystemJunkItem> foundItems)
        {
            _items = foundItems;
        }

        internal override void Implementation()
        {
            // Throws outside the try, so the caller sees it rather than the log.
            if (Items == null)
            {
                throw new InvalidOperationException(string.Format("{0} hasn't been invoked. Cannot clean."
                    , nameof(SetResults)));
            }

            try
            {
                // Counted from the field, which holds the same list as Items.
                int cleaningIndex = 0, total = _items.Count();
                long cleanBytes = 0;

                foreach (ISystemJunkItem item in Items)
                {
                    if (!ContinueCleaning)
                        break;

                    // Index and running bytes still advance when an item fails, so later progress
                    // counts skipped files too.
                    try { CleanItem(item, cleaningIndex, total, cleanBytes); }
                    catch (Exception ex) { Log.Exception(ex, string.Empty); }
                    finally { cleaningIndex++; cleanBytes += item.FileSize; }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex, string.Empty);
            }
            finally
            {
                //remove reference to Items so that the references can be cleaned by garbage collector
                _items = null;
            }
        }

        /// <summary>
        /// Checks the pending flag and that the file exists, deletes it through DeleteIFileItem and
        /// marks the item deleted. It then raises progress with cumulative bytes that include this
        /// file.
        /// </summary>
        internal virtual void CleanItem(ISystemJunkItem item, int cleaningIndex, int cleaningTotal, long previouslyCleanedBytes)
        {
            var file = CreateFileObjectFromSystemJunkItem(item);
            string fileName = Path.Combine(file.DirectoryName, file.Name);

            // Only items whose DeletePending is true are deleted. Items set false throw, and the
            // caller logs and skips them.
            if (!item.DeletePending)
                throw new InvalidOperationException(string.Format("Cannot delete file when file is not pending deletion File: {0}", fileName));

            if (!file.Exists)
                throw new InvalidOperationException(string.Format("Cannot delete file when it doesn't exist. File: {0}", fileName));

            //delete
            DeleteIFileItem(file);
            item.HasBeenDeleted = true;

            OnCleanerProgress(new SystemJunkItemEventArgs(
                item: item,
                cleaningIndex: cleaningIndex,
                cleaningTotal: cleaningTotal,
                cleaningBytes: previouslyCleanedBytes + item.FileSize));
        }

        internal virtual IFileInfo CreateFileObjectFromSystemJunkItem(ISystemJunkItem item)
        {
            // Built from ParentPath and FileName, not the stored FullPath.
            string FullPath = Path.Combine(
                item.ParentPath,
                item.FileName);

            return new FileInfoWrapper(FullPath);
        }
    }
}
