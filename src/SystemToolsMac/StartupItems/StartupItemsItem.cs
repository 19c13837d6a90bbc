/*
 * A startup item as a Cocoa NSObject whose properties are exported under fixed key names and
 * announce each change through WillChangeValue and DidChangeValue, so key-value observers and
 * bindings see updates. It keeps both a real and a desired activation state; ChangesPending is
 * derived from their difference, so both setters also announce ChangesPending. The constructor
 * fills every property, takes the size from FileSystem.CalculateChildren and sets the icon on the
 * main thread.
 */
using System;
using SystemToolsMac.Interfaces;
using AppKit;
using System.IO;
using Utilizr.FileSystem;
using Utilizr.Logging;

namespace SystemToolsMac.StartupItems {
    public class StartupItemsItem : Foundation.NSObject, IStartupItemsItem {
        /// <summary>
        /// The public key constants let observers and bindings name these properties; the private
        /// keys are used only inside this class.
        /// </summary>
        public const string AppPathKey = @"AppPath";
        private string _appPath;
        public const string SizeKey = @"Size"; //long
        private long _size;
        public const string DisplayNameKey = @"DisplayName"; //string
        private string _displayName;
        private const string _hasBeenDeletedKey = @"HasBeenDeleted"; //bool
        private bool _hasBeenDeleted;
        private const string _isFileKey = @"IsFile";
        /// <summary>
        /// Starts true, but the constructor sets IsFile to false.
        /// </summary>
        private bool _isFile = true;
        private const string _iconKey = @"Icon"; //NSImage
        private NSImage _icon;
        public const string IsActiveRealStateKey = @"IsActiveRealState"; //bool
        private bool _isActiveRealState;
        public const string IsActiveDesiredStateKey = @"IsActiveDesiredState"; //bool
        private bool _isActiveDesiredState;
        public const string ChangesPendingKey = @"ChangesPending";

        public StartupItemsItem(string displayName, string appPath, NSImage iconImage, bool isActive) {
            AppPath = appPath;
            // A null or empty display name falls back to the path's file name without extension,
            // for example /Applications/Foo.app gives Foo.
            DisplayName = String.IsNullOrEmpty(displayName) ? Path.GetFileNameWithoutExtension(appPath) : displayName;
            IsActiveRealState = isActive;
            // Real and desired states start equal, so ChangesPending is false for a new item.
            IsActiveDesiredState = isActive;
            HasBeenDeleted = false;
            IsFile = false;

            long size = 0, count = 0;
            // Only the size output is kept; the count is discarded.
            FileSystem.CalculateChildren(AppPath, out count, out size, false);

            Size = size;
            try {
                // The icon setter sends key-value notifications, and here they are sent on the
                // main thread; an exception from this is logged and construction still completes.
                InvokeOnMainThread(() => {
                    Icon = iconImage;
                });
            } catch (Exception ex) {
                Log.Exception(ex);
            }
        }
        #region S&G
        [Foundation.Export(AppPathKey)]
        public string AppPath {
            get { return _appPath; }
            set {
                // The Will and Did calls bracket the assignment in this order for every property;
                // dropping either would leave observers with stale values or unbalanced change
                // notifications.
                WillChangeValue(AppPathKey);
                _appPath = value;
                DidChangeValue(AppPathKey);
            }
        }
        [Foundation.Export(SizeKey)]
        public long Size {
            get { return _size; }
            set {
                WillChangeValue(SizeKey);
                _size = value;
                DidChangeValue(SizeKey);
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
        [Foundation.Export(_hasBeenDeletedKey)]
        public bool HasBeenDeleted {
            get { return _hasBeenDeleted; }
            set {
                WillChangeValue(_hasBeenDeletedKey);
                _hasBeenDeleted = value;
                DidChangeValue(_hasBeenDeletedKey);
            }
        }
        [Foundation.Export(_isFileKey)]
        public bool IsFile {
            get { return _isFile; }
            set {
                WillChangeValue(_isFileKey);
                _isFile = value;
                DidChangeValue(_isFileKey);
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
                // ChangesPending has no setter, so its key is announced here because its value
                // depends on this field.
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
                WillChangeValue(ChangesPendingKey);
                _isActiveDesiredState = value;
                DidChangeValue(IsActiveDesiredStateKey);
                DidChangeValue(ChangesPendingKey);
            }
        }
        [Foundation.Export(ChangesPendingKey)]
        public bool ChangesPending {
            // True only when the two states differ: real true with desired false gives true, and
            // both true gives false.
            get { return IsActiveRealState != IsActiveDesiredState; }
        }
    }
    #endregion
}
