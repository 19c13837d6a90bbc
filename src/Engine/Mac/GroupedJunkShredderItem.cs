/*
 * Wraps the junk shredder items of one JunkShredderGroup into a single list row for the macOS UI,
 * keeping a running item count and byte total as items are added or cleared. Each exported
 * property wraps its change in Key-Value Observing notifications and also calls OnPropertyChanged.
 * Setters return early when the value is unchanged, so observers only hear about real changes.
 * Setting TotalSizeBytes recomputes the readable TotalSize string, which is the exported form of
 * the size. The helper class maps each group to a localized title and an image asset name, and the
 * constructor uses both.
 */
namespace Engine.Mac {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppKit;
    using Foundation;
    using Utilizr.Conversion;

    // Provides summary information of grouped 'junk shredder' items.
    [Register(nameof(GroupedJunkShredderItem))]
    public class GroupedJunkShredderItem : BaseListItem {

        // The underlying subitems.
        private readonly List<JunkShredderItem> _subItems;
        // Pending delete indicator.
        private bool _isPendingDelete;
        /// <summary>
        /// Key under which IsPendingDelete is exported, so it must match the Export attribute and
        /// the WillChangeValue/DidChangeValue calls; the other *Key constants follow the same
        /// pattern.
        /// </summary>
        public const string IsPendingDeleteKey = "IsPendingDelete";
        // The group title.
        private string _groupTitle;
        public const string GroupTitleKey = "GroupTitle";
        // The icon.
        private NSImage _icon;
        public const string IconKey = "Icon";
        // The total number of items.
        private long _itemsCount;
        public const string ItemsCountKey = "ItemsCount";
        // The raw total size in bytes.
        private long _totalSizeBytes;
        // The total readable string.
        private string _totalSize;
        public const string TotalSizeKey = "TotalSize";
        // The info icon.
        private NSImage _infoIcon;
        public const string InfoIconKey = "InfoIcon";
        // The grouping.
        private JunkShredderGroup _group;

        // Constructor.
        public GroupedJunkShredderItem(JunkShredderGroup group) {
            // Group is assigned first because the title lookup on the next line reads it back
            // through the property.
            Group = group;

            GroupTitle = Group.FriendlyName();
            Icon = NSImage.ImageNamed(group.Icon());
            InfoIcon = NSImage.ImageNamed("info-icon-mac");
            _subItems = new List<JunkShredderItem>();

            TotalSizeBytes = 0L;
        }

        // Pending delete indicator, controls highlighting
        [Export(IsPendingDeleteKey)]
        public bool IsPendingDelete {
            get {
                return _isPendingDelete;
            }

            set {
                if (object.Equals(_isPendingDelete, value)) {
                    return;
                }

                // WillChangeValue must come before the assignment and DidChangeValue after it, so
                // observers can read both the old and the new value.
                WillChangeValue(IsPendingDeleteKey);
                _isPendingDelete = value;
                OnPropertyChanged(IsPendingDeleteKey);
                DidChangeValue(IsPendingDeleteKey);
            }
        }

        // Title
        [Export(GroupTitleKey)]
        public string GroupTitle {
            get {
                return _groupTitle;
            }

            private set {
                // Two-argument string.Equals compares ordinally, and two nulls count as equal, so
                // the first null assignment raises nothing.
                if (string.Equals(_groupTitle, value)) {
                    return;
                }

                WillChangeValue(GroupTitleKey);
                _groupTitle = value;
                OnPropertyChanged(GroupTitleKey);
                DidChangeValue(GroupTitleKey);
            }
        }

        // Icon
        [Export(IconKey)]
        public NSImage Icon {
            get { 
                return _icon;
            }

            private set {
                // Reference equality is used, so a different NSImage instance with the same
                // picture still raises a change.
                if (object.ReferenceEquals(_icon, value)) {
                    return;
                }

                WillChangeValue(IconKey);
                _icon = value;
                OnPropertyChanged(IconKey);
                DidChangeValue(IconKey);
            }
        }

        // Item count
        [Export(ItemsCountKey)]
        public long ItemsCount {
            get {
                return _itemsCount;
            }

            private set {
                // Covers the += updates in AddItem and AddRange; adding an empty range leaves the
                // count unchanged and raises nothing.
                if (object.Equals(_itemsCount, value)) {
                    return;
                }

                WillChangeValue(ItemsCountKey);
                _itemsCount = value;
                OnPropertyChanged(ItemsCountKey);
                DidChangeValue(ItemsCountKey);
            }
        }

        /// <summary>
        /// Computes gross size.
        /// </summary>
        public long TotalSizeBytes {
            get {
                return _totalSizeBytes;
            }

            // Not exported to Objective-C; UI bindings see only the formatted TotalSize, which
            // this setter keeps in step.
            set { 
                if (object.Equals(_totalSizeBytes, value)) {
                    return;
                }

                _totalSizeBytes = value;
                OnPropertyChanged(nameof(TotalSizeBytes));

                // Runs only after the raw value really changed; the formatted string's own setter
                // may still skip notifying if the text comes out the same.
                TotalSize = value.ToBytesString(2, false);
            }
        }

        /// <summary>
        /// Computes readable gross size.
        /// </summary>
        [Export(TotalSizeKey)]
        public string TotalSize {
            get {
                return _totalSize;
            }

            private set {
                if (string.Equals(_totalSize, value, StringComparison.Ordinal)) {
                    return;
                }

                WillChangeValue(TotalSizeKey);
                _totalSize = value;
                OnPropertyChanged(TotalSizeKey);
                DidChangeValue(TotalSizeKey);
            }
        }

        // Info icon
        [Export(InfoIconKey)]
        public NSImage InfoIcon {
            get { 
                return _infoIcon;
            }

            set { 
                if (object.ReferenceEquals(_infoIcon, value)) {
                    return;
                }

                WillChangeValue(InfoIconKey);
                _infoIcon = value;
                OnPropertyChanged(InfoIconKey);
                DidChangeValue(InfoIconKey);
            }
        }

        // The grouping
        public JunkShredderGroup Group {
            get {
                return _group;
            }

            set { 
                if (object.Equals(_group, value)) {
                    return;
                }

                _group = value; 
                OnPropertyChanged(nameof(Group));
            }
        }

        // The subitems.
        public IReadOnlyCollection<JunkShredderItem> SubItems {
            get {
                // AsReadOnly wraps the live list rather than copying it, so later AddItem or Clear
                // calls show through an instance already handed out.
                return _subItems.AsReadOnly();
            }
        }

        // Clears the subitems.
        public void Clear() {
            _subItems.Clear();
            ItemsCount = 0L;
            TotalSizeBytes = 0L;
            // The list itself has no setter, so its change is announced by hand.
            OnPropertyChanged(nameof(SubItems));
            // Raised even when TotalSizeBytes was already zero and its setter returned early, so
            // listeners are always told after a clear.
            OnPropertyChanged(TotalSizeKey);
        }

        // Adds a subitem.
        public void AddItem(JunkShredderItem item) {
            // A null item is ignored and leaves count and total untouched.
            if (item == null) {
                return;
            }

            _subItems.Add(item);
            ItemsCount += 1;
            // Example: adding items of 100 and 300 bytes to an empty group gives ItemsCount 2 and
            // TotalSizeBytes 400, with TotalSize reformatted after each add.
            TotalSizeBytes += item.Bytes;
        }

        // Adds subitems.
        public void AddRange(IEnumerable<JunkShredderItem> items) {
            if (items == null) {
                return;
            }

            // The sequence is enumerated three times (add, count, sum), so it must yield the same
            // items each time or the count and total will disagree with the list.
            _subItems.AddRange(items);
            ItemsCount += items.Count();
            TotalSizeBytes += items.Sum((p) => p.Bytes);
        }
    }

    // Helpers
    public static class JunkShredderGroupEx {

        // Retreive the friendly name of the specified JunkShredderGroup.
        public static string FriendlyName(this JunkShredderGroup group) {
            switch (group) {
                case JunkShredderGroup.CachedFile:
                    // Titles pass through the GetText localization lookup; a group not listed
                    // falls through to an empty string.
                    return GetText.L._("Cached Files");
                case JunkShredderGroup.LogFile:
                    return GetText.L._("Log Files");
                case JunkShredderGroup.TrashFile:
                    return GetText.L._("Trash Files");
            }
            return string.Empty;
        }

        // Retreive the icon name of the specified JunkShredderGroup.
        public static string Icon(this JunkShredderGroup group) {
            switch (group) {
                case JunkShredderGroup.CachedFile:
                    // Image asset names handed to NSImage.ImageNamed by the constructor; an
                    // unlisted group gives an empty name.
                    return "junk-shredder-icon-cached-files-mac";
                case JunkShredderGroup.LogFile:
                    return "junk-shredder-icon-log-files-mac";
                case JunkShredderGroup.TrashFile:
                    return "junk-shredder-icon-trash-files-mac";
            }
            return string.Empty;
        }
    }
}
