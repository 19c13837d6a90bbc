/*
 * Deletes applications marked for removal, together with their associated files, during a
 * background cleaning run. SetResults must hand over the items before the run. Implementation then
 * walks them in order, removing each app directory first and its associated files next, and raises
 * one progress event per finished item. The item list is dropped when the run ends, so each run
 * needs a new SetResults call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Uninstall.AssociatedFiles;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall {
    /// <summary>
    /// Cleaner for uninstalling applications.
    /// Can delete the associated files too.
    /// </summary>
    public class UninstallCleaner : AbstractCleaner<UninstallItemEventArgs>
    {
        private IEnumerable<IUninstallItem> _items;

        public UninstallCleaner(Action<IFileInfo> customIFileDeleteAction, Action<IDirectoryInfo> customIDirectoryDeleteAction)
            : base(customIFileDeleteAction, customIDirectoryDeleteAction)
        {
        }

        #region Properties
        public virtual IEnumerable<IUninstallItem> Items
        {
            get { return _items; }
        }
        #endregion

        /// <summary>
        /// Sets the list of items to uninstall - should be the items which have be marked for deletion
        /// </summary>
        public void SetResults(IEnumerable<IUninstallItem> items)
        {
            _items = items;
        }

        internal override void Implementation()
        {
            // Throwing here is caught and logged by StartCleaningImpl, which still raises
            // CleanerCompleted.
            if (Items == null)
                throw new InvalidOperationException(string.Format("{0}() not called, nothing to uninstall.", "SetResults"));

            try
            {
                int processingIndex = 0;
                // The total is fixed up front for the progress events, e.g. the third of five
                // items reports index 2 of 5.
                int totalToProcess = Items.ToList().Count;
                foreach (IUninstallItem uninstallItem in Items)
                {
                    // Stopping is checked only between items; an item already being deleted is not
                    // interrupted.
                    if (!ContinueCleaning)
                        break;

                    try
                    {
                        CleanItem(uninstallItem, processingIndex, totalToProcess);
                    }
                    catch (Exception e)
                    {
                        Log.Exception(e);
                    }
                    finally {
                        // A failed item is logged and skipped, yet the index still advances so
                        // later items report their true positions.
                        processingIndex += 1;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
            finally
            {
                _items = null;
            }
        }

        internal virtual void CleanItem(IUninstallItem item, int currentIndex, int totalToProcess)
        {
            // Unmarked items and missing app paths throw, which the loop logs before moving to the
            // next item.
            if (!item.DeletePending)
                throw new InvalidOperationException("Item is not marked for deletion");

            IDirectoryInfo uninstallDir = CreateDirectoryInfoFromPath(item);
            if (!uninstallDir.Exists)
                throw new InvalidOperationException($"App {item.DisplayName} does not exist at path {item.AppPath}");

            // If deleting the app directory throws, its associated files stay and HasBeenDeleted
            // stays false.
            DeleteIDirectoryItem(uninstallDir);

            foreach (IAssociatedItem associatedFile in item.AssociatedFiles())
            {
                DeleteAssociatedItem(associatedFile);
            }

            // DeleteAssociatedItem logs its own errors, so failures there do not stop this flag
            // being set.
            item.HasBeenDeleted = true;

            OnCleanerProgress(new UninstallItemEventArgs(item, currentIndex, totalToProcess));
        }

        internal virtual IDirectoryInfo CreateDirectoryInfoFromPath(IUninstallItem item) {
            return CreateDirectoryInfoFromPath(item.AppPath);
        }

        internal virtual IDirectoryInfo CreateDirectoryInfoFromPath(string path)
        {
            return new DirectoryInfoWrapper(path);
        }

        internal virtual IFileInfo CreateFileInfoFromPath(string path)
        {
            return new FileInfoWrapper(path);
        }

        internal void DeleteAssociatedItem(IAssociatedItem item)
        {
            try
            {
                if (item.IsFile)
                {
                    IFileInfo uninstallFile = CreateFileInfoFromPath(item.FullPath);
                    // Paths already gone are skipped and still flagged as deleted.
                    if (uninstallFile.Exists)
                        DeleteIFileItem(uninstallFile);
                }
                else
                {
                    IDirectoryInfo uninstallDir = CreateDirectoryInfoFromPath(item.FullPath);
                    if (uninstallDir.Exists)
                        DeleteIDirectoryItem(uninstallDir);
                }
                item.HasBeenDeleted = true;
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }
    }
}
