/*
 * Deletes a set of large or old files handed in through SetResults and reports progress after each
 * deletion. Implementation walks the items in order and stops early once ContinueCleaning turns
 * false. For each item it passes CleanItem the item's position, the total count and the bytes of
 * all earlier items. A failure on one item is logged and the loop moves on to the next. The item
 * list is dropped when the pass ends, so SetResults must be called again before another run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilizr.Logging;
using SystemToolsMac.Interfaces;
using Utilizr;
using static Utilizr.Conversion.ByteConverter;
using SystemToolsMac.Wrappers;

namespace SystemToolsMac.LargeOldFiles
{
    public class LargeOldFileCleaner : AbstractCleaner<LargeOldFileEventArgs>
    {
        private IEnumerable<ILargeOldFileItem> _items;
        public virtual IEnumerable<ILargeOldFileItem> Items
        {
            get { return _items; }
        }

		public LargeOldFileCleaner(Action<IFileInfo> customIFileDeleteAction, Action<IDirectoryInfo> customIDirectoryDeleteAction) : base(customIFileDeleteAction, customIDirectoryDeleteAction)
		{
		}

		public void SetResults(IEnumerable<ILargeOldFileItem> items)
        {
            _items = items;
        }

        internal override void Implementation()
        {
            // Throws before the try, so a missing SetResults call reaches the caller instead of
            // being logged.
            if (Items == null)
            {
                throw new InvalidOperationException(string.Format("{0}() not called, no large or old files to remove.", nameof(SetResults)));
            }

            try
            {
                int cleanIndex = 0, total = Items.ToList().Count;
                long cleanBytes = 0;

                foreach (var item in Items)
                {
                    if (!ContinueCleaning)
                        break;

                    // The finally advances the index and running bytes even when CleanItem throws.
                    // With items of 10 and 20 bytes where the first fails, the second still
                    // reports 30 cleaned bytes.
                    try { CleanItem(item, cleanIndex, total, cleanBytes); }
                    catch (Exception ex) { Log.Exception(ex, string.Empty); }
                    finally { cleanIndex++; cleanBytes += item.FileSize; }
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
        /// Rebuilds the file from the item's path. It refuses items flagged neither large nor old,
        /// and files that no longer exist. It deletes through the base class's DeleteIFileItem,
        /// then marks the item deleted and raises progress.
        /// </summary>
        internal virtual void CleanItem(ILargeOldFileItem item, int cleanIndex, int cleanTotal, long previousCleanBytes)
        {
            var file = CreateFileObjectFromLargeOldFileItem(item);
            // Used only in the exception messages.
            string fileName = Path.Combine(file.DirectoryName, file.Name);

            if (!item.IsLarge && !item.IsOld)
                throw new InvalidOperationException(string.Format("File must be older or larger than specified thresholds. File: {0}", fileName));

            if (!file.Exists)
                throw new InvalidOperationException(string.Format("Cannot delete file when it doesn't exist. File: {0}", fileName));

            //delete
            DeleteIFileItem(file);
            item.HasBeenDeleted = true;

            OnCleanerProgress(new LargeOldFileEventArgs(
                    item: item,
                    cleaningIndex: cleanIndex,
                    cleaningTotal: cleanTotal,
                    cleaningBytes: previousCleanBytes + item.FileSize));
        }

        internal virtual IFileInfo CreateFileObjectFromLargeOldFileItem(ILargeOldFileItem item)
        {
            // Joins ParentPath and FileName, not the item's FullPath.
            string fullPath = Path.Combine(item.ParentPath, item.FileName);
            return new FileInfoWrapper(fullPath);
        }
    }
}
