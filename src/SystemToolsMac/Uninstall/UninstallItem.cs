/*
 * Holds one installed application's data: path, name, sizes, icon, deletion flags and its
 * associated files grouped by type. Each bindable property is exported to Objective-C and wraps
 * its setter in will/did-change notifications, so key-value observers see updates. Setting a size
 * also refreshes its formatted string. The constructor fills these properties and then loads the
 * icon on the main thread. UninstallItemEventArgs carries an item plus progress counts for scanner
 * and cleaner events.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using SystemToolsMac.Uninstall.AssociatedFiles;
using Utilizr.Async;
using Utilizr.Conversion;
using Utilizr.Logging;
using System.Linq;
using System.IO;

namespace SystemToolsMac.Uninstall {
    /// <summary>
    /// An application that can be uninstalled, with information about that application which is required when doing the uninstall.
    /// </summary>
    [Register("UninstallItem")]
    public class UninstallItem : NSObject, IUninstallItem {
        /// <summary>
        /// The path that the application is present at, the .app file. 
        /// File or folder should be deleted to uninstall the item at a basic level.
        /// Can be a directory or file path.
        /// </summary>
        private string _appPath;
        /// <summary>
        /// One key string serves both the Export name and the change notifications, so observers
        /// bound to AppPath are told of each set.
        /// </summary>
        public const string AppPathKey = "AppPath";
        [Export (AppPathKey)]
        public string AppPath {
            get { return _appPath; }
            set {
                WillChangeValue (AppPathKey);
                _appPath = value;
                DidChangeValue (AppPathKey);
            }
        }
        
		/// <summary>
        /// The applications display name, such as Windows XP Mode
        /// </summary>
        private string _displayName;
        public const string DisplayNameKey = "DisplayName";
        [Export (DisplayNameKey)]
        public string DisplayName {
            get { return _displayName; }
            set {
                WillChangeValue (DisplayNameKey);
                _displayName = value;
                DidChangeValue (DisplayNameKey);
            }
        }

		/// <summary>
		/// The application is yet to be deleted marked to be deleted by the user session
        /// When true, it will be deleted then removed from the item list.
		/// </summary>
        private bool _deletePending;
        /// <summary>
        /// The cleaner refuses items where this is false, so it must be set before an item is
        /// handed to SetResults.
        /// </summary>
        public const string DeletePendingKey = "DeletePending";
        [Export (DeletePendingKey)]
        public bool DeletePending {
            get { return _deletePending; }
            set {
                WillChangeValue (DeletePendingKey);
                _deletePending = value;
                DidChangeValue (DeletePendingKey);
            }
        }

		/// <summary>
		/// The application has been deleted.  Only applicable when DeletePending is also true.
		/// </summary>
        private bool _hasBeenDeleted;
        /// <summary>
        /// Set by UninstallCleaner after the app directory and its associated files have been
        /// processed.
        /// </summary>
        public const string HasBeenDeletedKey = "HasBeenDeleted";
        [Export (HasBeenDeletedKey)]
        public bool HasBeenDeleted {
            get { return _hasBeenDeleted; }
            set {
                WillChangeValue (HasBeenDeletedKey);
                _hasBeenDeleted = value;
                DidChangeValue (HasBeenDeletedKey);
            }
        }

		/// <summary>
		/// The size of the app file.
		/// </summary>
        private long _appSize;
        public const string AppSizeKey = "AppSize";
        [Export (AppSizeKey)]
        public long AppSize {
            get { return _appSize; }
            set {
                WillChangeValue (AppSizeKey);
                _appSize = value;
                DidChangeValue (AppSizeKey);

                // Setting the size also replaces AppSizeString, so observers of the formatted text
                // are notified along with the number.
                AppSizeString = ByteConverter.ToBytesString(_appSize, 0, false);
            }
        }

        private string _appSizeString;
        public const string AppSizeStringKey = "AppSizeString";
        [Export (AppSizeStringKey)]
        public string AppSizeString {
            get { return _appSizeString; }
            set {
                WillChangeValue (AppSizeStringKey);
                _appSizeString = value;
                DidChangeValue (AppSizeStringKey);
            }
        }

        /// <summary>
        /// Total size of the associated files on disk.
        /// </summary>
        private long _associatedFilesSize;
        /// <summary>
        /// The exported key is AssociatedFileSize, the property's own name, not the constant's
        /// name.
        /// </summary>
        public const string AssociatedFilesSizeKey = "AssociatedFileSize";
        [Export (AssociatedFilesSizeKey)]
        public long AssociatedFileSize
        {
            get { return _associatedFilesSize; }
            set {
                WillChangeValue (AssociatedFilesSizeKey);
                _associatedFilesSize = value;
                DidChangeValue (AssociatedFilesSizeKey);

                // Like AppSize, each change also refreshes the formatted string; AddAssociatedItem
                // triggers this on every added item.
                AssociatedFileSizeString = ByteConverter.ToBytesString(_associatedFilesSize, 0, false);
            }
        }

        private string _associatedFilesSizeString;
        public const string AssociatedFilesSizeStringKey = "AssociatedFileSizeString";
        [Export (AssociatedFilesSizeStringKey)]
        public string AssociatedFileSizeString {
            get { return _associatedFilesSizeString; }
            set {
                WillChangeValue (AssociatedFilesSizeStringKey);
                _associatedFilesSizeString = value;
                DidChangeValue (AssociatedFilesSizeStringKey);
            }
        }

        /// <summary>
        /// The icon for the app, present at the base of the AppPath typically
        /// </summary>
        private NSImage _iconImage;
        public const string IconImageKey = "IconImage";
        [Export (IconImageKey)]
        public NSImage IconImage
        {
            get { return _iconImage; }
            set {
                WillChangeValue (IconImageKey);
                _iconImage = value;
                DidChangeValue (IconImageKey);
            }
        }

        /// <summary>
        /// Associated items grouped by type; a type has a key only once an item of that type is
        /// added.
        /// </summary>
        private Dictionary<AssociatedType, List<IAssociatedItem>> _associatedItems;

        public UninstallItem(string appPath, long appSize) : this (appPath, null, appSize)
        {
        }

        public UninstallItem(string appPath, string displayName, long appSize) {
            AppPath = appPath;
            // An empty or null name falls back to the file name without extension, e.g.
            // /Applications/Foo.app becomes Foo.
            DisplayName = string.IsNullOrEmpty(displayName) ? System.IO.Path.GetFileNameWithoutExtension(appPath) : displayName;
            AppSize = appSize;
            // Setters run here too, so the size strings are filled from the start, and
            // AssociatedFileSize starts at 0 for AddAssociatedItem to add to.
            AssociatedFileSize = 0;
            DeletePending = false;
            HasBeenDeleted = false;
            _associatedItems = new Dictionary<AssociatedType, List<IAssociatedItem>>();
            try
            {
                // InvokeOnMainThread waits for the main thread, so a constructor on a background
                // scan thread blocks until the icon is loaded.
                InvokeOnMainThread(() => {
                    IconImage = NSWorkspace.SharedWorkspace.IconForFile(appPath);
                });
            }
            catch (Exception e) {
                // A failure fetching the icon is logged and leaves IconImage null.
                Log.Exception(e);
            }
        }

        public void AddAssociatedItem(IAssociatedItem item) {
            // Sizes are added with no duplicate check, so adding the same item twice counts its
            // size and lists it twice.
            AssociatedFileSize += item.Size;

            if (_associatedItems.ContainsKey(item.AssociatedType)) {
                _associatedItems[item.AssociatedType].Add(item);
            } else {
                _associatedItems[item.AssociatedType] = new List<IAssociatedItem>() { item };
            }
        }

        public long AssociatedFileCount() {
            // Sums the list lengths of every type present, e.g. three items of one type and two of
            // another give 5.
            return _associatedItems.Sum(p => AssociatedFileCount(p.Key));
        }

        public long AssociatedFileCount(AssociatedType type) {
            // A type with no items added yet counts as 0 rather than throwing.
            return _associatedItems.ContainsKey(type) ? _associatedItems[type].Count : 0;
        }

        public IEnumerable<IAssociatedItem> AssociatedFiles() {
            // Lazy iterator over all types in the dictionary's enumeration order; a null list is
            // skipped.
            foreach (var category in _associatedItems)
            {
                if (category.Value == null) continue;
                foreach (var itemInCategory in category.Value)
                {
                    yield return itemInCategory;
                }
            }
        }

        public IEnumerable<IAssociatedItem> AssociatedFiles(AssociatedType type) {
            // A type never added yields an empty sequence.
            if (_associatedItems.ContainsKey(type))
            {
                foreach (var item in _associatedItems[type])
                {
                    yield return item;
                }
            }
        }

        //NSObject has a Dispose already, an explicit interface impl is neccessary.
        void IUninstallItem.Dispose()
        {
            // UninstallScanner calls this through the interface to release old results before each
            // new search.
            base.Dispose();
        }
    }

    /// <summary>
    /// The shorter constructors leave the unused counts at 0; the cleaner passes index and total,
    /// the scanner also the running count of associated items found.
    /// </summary>
    public class UninstallItemEventArgs : EventArgs
    {
        public UninstallItemEventArgs(IUninstallItem item)
        {
            Item = item;
        }

        public UninstallItemEventArgs(IUninstallItem item, int processingIndex, int processingTotal)
            : this(item)
        {
            ProcessingTotal = processingTotal;
            ProcessingIndex = processingIndex;
        }

        public UninstallItemEventArgs(IUninstallItem item, int processingIndex, int processingTotal, int scannedItemCount)
            : this(item, processingIndex, processingTotal)
        {
            ScannedItemCount = scannedItemCount;
        }

        public int ProcessingIndex { get; private set; }

        public int ProcessingTotal { get; private set; }

        public int ScannedItemCount { get; set; }

        public IUninstallItem Item { get; private set; }
    }
}
