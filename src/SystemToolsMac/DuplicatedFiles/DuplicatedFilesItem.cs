/*
 * Holds one row of a duplicate-files listing and exposes each field to Cocoa key-value coding and
 * observation, so views bound to these keys refresh when a value changes. Each settable property
 * wraps its backing field in WillChangeValue and DidChangeValue under its exported key. The
 * numeric sizes also push their formatted text, and both active-state setters announce
 * ChangesPending, which is computed rather than stored. The constructors fill different subsets:
 * group rows get totals, a member array and an index; member rows get a parent index and a
 * modification date; a third form sets only the real state and the removal flag.
 */
using System;
using SystemToolsMac.Interfaces;
using AppKit;
using System.IO;
using Utilizr.FileSystem;
using Utilizr.Conversion;
using Utilizr.Logging;
using Foundation;

namespace SystemToolsMac.DuplicatedFiles {
    /// <summary>
    /// Either a duplicate group (with DuplicatedFilesArray of members) or one member file (with
    /// ParentIndex pointing to its group), bound to Cocoa views.
    /// </summary>
    public class DuplicatedFilesItem : NSObject, IDuplicatedFilesItem {
        /// <summary>
        /// Each key string is used in three places: the Export attribute and both change calls.
        /// Changing one without the others leaves observers listening under a key that is never
        /// announced.
        /// </summary>
        public const string AppPathKey = @"AppPath";
        private string _appPath;
        public const string DisplayNameKey = @"DisplayName"; //string
        private string _displayName;
        public const string FileSizeKey = @"FileSize"; //long
        private long _fileSize;
        public const string FileSizeStringKey = @"FileSizeString"; //string
        private string _fileSizeString;
        public const string TotalFileSizeKey = @"TotalFileSize"; //long
        private long _totalFileSize;
        public const string TotalFileSizeStringKey = @"TotalFileSizeString"; //string
        private string _totalfileSizeString;
        public const string DuplicatedFilesArrayKey = @"DuplicatedFilesArray"; //NSObject[]
        private NSObject[] _duplicatedFilesArray;
        public const string NumDuplicatesKey = @"NumDuplicates"; //int
        private int _numDuplicates;
        public const string DeletePendingKey = @"DeletePending"; //bool
        private bool _deletePending;
        /// <summary>
        /// This key is private but still exported, so key-value access from outside must use the
        /// literal string.
        /// </summary>
        private const string _hasBeenDeletedKey = @"HasBeenDeleted"; //bool
        private bool _hasBeenDeleted;
        public const string IndexKey = @"Index"; // int
        int _index;
        public const string ParentIndexKey = @"ParentIndex"; // int
        int _parentIndex;
        /// <summary>
        /// The exported key is IconImage, not the property name Icon, so key paths must use
        /// IconImage.
        /// </summary>
        private const string _iconKey = @"IconImage"; //NSImage
        private NSImage _icon;
        public const string IsActiveRealStateKey = @"IsActiveRealState"; //bool
        private bool _isActiveRealState;
        public const string IsActiveDesiredStateKey = @"IsActiveDesiredState"; //bool
        private bool _isActiveDesiredState;
        public const string ModifiedDateKey = @"ModifiedDate";
        private string _modifiedDate;
        private const string _canBeRemovedKey = @"CanBeRemoved";
        private bool _canBeRemoved;
        /// <summary>
        /// No backing field goes with this key; ChangesPending is derived from the two active-state
        /// flags.
        /// </summary>
        public const string ChangesPendingKey = @"ChangesPending";

        /// <summary>
        /// Group constructor: ParentIndex stays zero, and ModifiedDate and CanBeRemoved keep their
        /// defaults.
        /// </summary>
        public DuplicatedFilesItem(string displayName, string appPath, long fileSize, long totalFileSize, bool isActive, 
            NSObject[] dupFiles, NSImage iconImage, int duplicates, int index) {
            DisplayName = displayName;
            AppPath = appPath;
            FileSize = fileSize;
            // Setting TotalFileSize also fills TotalFileSizeString, so a group shows both the
            // per-file size and the combined size as text.
            TotalFileSize = totalFileSize;
            NumDuplicates = duplicates;
            DuplicatedFilesArray = dupFiles;
            // Both states come from the same argument, so ChangesPending starts false.
            IsActiveRealState = isActive;
            IsActiveDesiredState = isActive;
            // New entries start marked for deletion, so a clean run removes them unless the user
            // clears the flag.
            DeletePending = true;
            HasBeenDeleted = false;
            Index = index;

            try {
                // The icon is set on the main thread because bound views observe it; a failure is
                // logged and leaves Icon null.
                InvokeOnMainThread(() => {
                    Icon = iconImage;                    
                });
            } catch (Exception ex) {
                Log.Exception(ex);
            }

        }

        /// <summary>
        /// Builds a single member of a group; Index stays zero and DuplicatedFilesArray stays null.
        /// </summary>
        public DuplicatedFilesItem(string displayName, string appPath, long fileSize, bool isActive, int parentIndex, string modifiedDate) {
            // The fallback reads the appPath argument, so its order relative to the AppPath
            // assignment does not matter. For example, "/Users/a/photo.jpg" with an empty name
            // gives "photo". A null path with an empty name leaves DisplayName null.
            AppPath = appPath;
            // An empty or null name falls back to the file name of the path without its extension.
            DisplayName = String.IsNullOrEmpty(displayName) ? Path.GetFileNameWithoutExtension(appPath) : displayName;
            // TotalFileSize is never assigned here, so its setter does not run and
            // TotalFileSizeString stays null for member rows.
            FileSize = fileSize;
            IsActiveRealState = isActive;
            IsActiveDesiredState = isActive;
            ParentIndex = parentIndex;
            DeletePending = true;
            HasBeenDeleted = false;
            ModifiedDate = modifiedDate;
        }

        /// <summary>
        /// Leaves the desired state false, so ChangesPending is true whenever isActive is true.
        /// </summary>
        public DuplicatedFilesItem(string displayName, string appPath, bool isActive, bool canBeRemoved) {
            AppPath = appPath;
            DisplayName = String.IsNullOrEmpty(displayName) ? Path.GetFileNameWithoutExtension(appPath) : displayName;
            IsActiveRealState = isActive;
            // FileSize is never assigned here, so FileSizeString stays null and DeletePending
            // stays false, unlike the other constructors.
            CanBeRemoved = canBeRemoved;
        }

        /// <summary>
        /// Every field keeps its default: strings and arrays null, numbers zero, flags false.
        /// ChangesPending is therefore false.
        /// </summary>
        public DuplicatedFilesItem() {
        }

        #region S&G
        [Foundation.Export(AppPathKey)]
        public string AppPath {
            get { return _appPath; }
            // WillChangeValue comes before the store and DidChangeValue after it, so observers see
            // the old value before the change and the new one after. Skipping either call leaves
            // bound views stale.
            set {
                WillChangeValue(AppPathKey);
                _appPath = value;
                DidChangeValue(AppPathKey);
            }
        }
        [Foundation.Export(DisplayNameKey)]
        public string DisplayName {
            get { return _displayName; }
            set {
                WillChangeValue(DisplayNameKey);
                _displayName = value;
                DidChangeValue(DisplayNameKey);
            }
        }
        [Foundation.Export(FileSizeKey)]
        public long FileSize {
            get { return _fileSize; }
            set {
                WillChangeValue(FileSizeKey);
                _fileSize = value;
                DidChangeValue(FileSizeKey);
                // Setting the size also refreshes its text with two decimals, so 1536 would show
                // roughly as 1.5 KB and raise both notifications.
                FileSizeString = ByteConverter.ToBytesString(value, 2, false);
            }
        }
        [Foundation.Export(FileSizeStringKey)]
        public string FileSizeString {
            get { return _fileSizeString; }
            set {
                WillChangeValue(FileSizeStringKey);
                _fileSizeString = value;
                DidChangeValue(FileSizeStringKey);
            }
        }
        [Foundation.Export(TotalFileSizeKey)]
        public long TotalFileSize {
            get { return _totalFileSize; }
            set {
                WillChangeValue(TotalFileSizeKey);
                _totalFileSize = value;
                DidChangeValue(TotalFileSizeKey);
                // Same pairing as FileSize: the display string always follows the numeric total.
                TotalFileSizeString = ByteConverter.ToBytesString(value, 2, false);
            }
        }
        [Foundation.Export(TotalFileSizeStringKey)]
        public string TotalFileSizeString {
            get { return _totalfileSizeString; }
            set {
                WillChangeValue(TotalFileSizeStringKey);
                _totalfileSizeString = value;
                DidChangeValue(TotalFileSizeStringKey);
            }
        }
        /// <summary>
        /// Notifications fire only when the whole array is reassigned. Changing an element inside
        /// the existing array raises nothing under this key.
        /// </summary>
        [Foundation.Export(DuplicatedFilesArrayKey)]
        public NSObject[] DuplicatedFilesArray {
            get { return _duplicatedFilesArray; }
            set {
                WillChangeValue(DuplicatedFilesArrayKey);
                _duplicatedFilesArray = value;
                DidChangeValue(DuplicatedFilesArrayKey);
            }
        }
        /// <summary>
        /// Stored as given. Nothing here keeps it equal to the length of DuplicatedFilesArray.
        /// </summary>
        [Foundation.Export(NumDuplicatesKey)]
        public int NumDuplicates {
            get { return _numDuplicates; }
            set {
                WillChangeValue(NumDuplicatesKey);
                _numDuplicates = value;
                DidChangeValue(NumDuplicatesKey);
            }
        }
        /// <summary>
        /// Kept separate from HasBeenDeleted: this flag marks intent, and the other records that a
        /// removal already happened.
        /// </summary>
        [Foundation.Export(DeletePendingKey)]
        public bool DeletePending {
            get { return _deletePending; }
            set {
                WillChangeValue(DeletePendingKey);
                _deletePending = value;
                DidChangeValue(DeletePendingKey);
            }
        }
        [Foundation.Export(_hasBeenDeletedKey)]
        public bool HasBeenDeleted {
            get { return _hasBeenDeleted; }
            set {
                WillChangeValue(_hasBeenDeletedKey);
                _hasBeenDeleted = value;
                DidChangeValue(_hasBeenDeletedKey);
            }
        }
        /// <summary>
        /// Member rows built by the second constructor leave Index at zero.
        /// </summary>
        [Foundation.Export(IndexKey)]
        public int Index {
            get { return _index; }
            set {
                WillChangeValue(IndexKey);
                _index = value;
                DidChangeValue(IndexKey);
            }
        }

        /// <summary>
        /// Group rows leave this at zero, so a zero ParentIndex alone does not tell a group row
        /// from a member of the first group.
        /// </summary>
        [Foundation.Export(ParentIndexKey)]
        public int ParentIndex {
            get { return _parentIndex; }
            set {
                WillChangeValue(ParentIndexKey);
                _parentIndex = value;
                DidChangeValue(ParentIndexKey);
            }
        }

        [Foundation.Export(_iconKey)]
        public NSImage Icon {
            get { return _icon; }
            set {
                WillChangeValue(_iconKey);
                _icon = value;
                DidChangeValue(_iconKey);
            }
        }
        [Foundation.Export(IsActiveRealStateKey)]
        public bool IsActiveRealState {
            get { return _isActiveRealState; }
            set {
                WillChangeValue(IsActiveRealStateKey);
                // ChangesPending depends on this value, so observers get its notification around
                // the change.
                WillChangeValue(ChangesPendingKey);
                _isActiveRealState = value;
                DidChangeValue(IsActiveRealStateKey);
                DidChangeValue(ChangesPendingKey);
            }
        }
        [Foundation.Export(IsActiveDesiredStateKey)]
        public bool IsActiveDesiredState {
            get { return _isActiveDesiredState; }
            set {
                WillChangeValue(IsActiveDesiredStateKey);
                // ChangesPending depends on this value too.
                WillChangeValue(ChangesPendingKey);
                _isActiveDesiredState = value;
                DidChangeValue(IsActiveDesiredStateKey);
                DidChangeValue(ChangesPendingKey);
            }
        }
        /// <summary>
        /// Kept as the caller's preformatted text. It is not parsed, so sorting on it compares
        /// strings.
        /// </summary>
        [Foundation.Export(ModifiedDateKey)]
        public string ModifiedDate {
            get { return _modifiedDate; }
            set {
                WillChangeValue(ModifiedDateKey);
                _modifiedDate = value;
                DidChangeValue(ModifiedDateKey);
            }
        }

        /// <summary>
        /// Only the third constructor sets this. Rows built any other way report false until it is
        /// assigned.
        /// </summary>
        [Foundation.Export(_canBeRemovedKey)]
        public bool CanBeRemoved {
            get { return _canBeRemoved; }
            set {
                WillChangeValue(_canBeRemovedKey);
                _canBeRemoved = value;
                DidChangeValue(_canBeRemovedKey);
            }
        }

        [Foundation.Export(ChangesPendingKey)]
        public bool ChangesPending {
            // Example: real true and desired false gives true; both true gives false. There is no
            // setter, so observers learn of changes only through the extra notifications raised by
            // the two state setters.
            get { return IsActiveRealState != IsActiveDesiredState; }
        }

        #endregion S&G
    }
}
