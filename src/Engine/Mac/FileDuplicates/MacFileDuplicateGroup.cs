/*
 * Holds a set of files that share one hash, kept sorted by path, and exposes its counts and state
 * as Key-Value Observing properties for macOS bindings. Each exported property is computed from
 * the file list when read, so adding or removing a file wraps the change in will/did notifications
 * for every derived key. The group subscribes to each member's delete-pending event. When one
 * changes, it works out whether every copy is pending, pushes that flag to all members, notifies
 * observers and raises PendingDeleteCountChanged.
 */
using System.Linq;
using SharedDesktop.FileDuplicates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Foundation;
using System.Diagnostics;

namespace Engine.Mac.FileDuplicates
{
    [Register("MacFileDuplicateGroup")]
    [DebuggerDisplay("OriginalItem.FileName={OriginalItem.FileName}, Hash={Hash}, AllItemsCount={AllItemsCount}")]
    public class MacFileDuplicateGroup : NSObject, IFileDuplicateGroup
    {
        public event EventHandler PendingDeleteCountChanged;
                
        private string _hash;
        [Export("Hash")]
        public string Hash 
        { 
            get { return _hash; }
            // Wrapped in will/did notifications so observers bound to the Hash key see the new
            // value.
            private set
            {
                WillChangeValue(HashKey);
                _hash = value;
                DidChangeValue(HashKey);
            }
        }

        /// <summary>
        /// These strings must match the Export names, since the notification helpers use them to
        /// tell observers which property changed.
        /// </summary>
        public const string HashKey = "Hash";
        public const string OriginalItemConcreteKey = "OriginalItemConcrete";
        public const string AllItemsConcreteKey = "AllItemsConcrete";
        public const string AllItemsCountKey = "AllItemsCount";
        public const string HasDuplicatesKey = "HasDuplicates";
        public const string DeletingAllCopiesKey = "DeletingAllCopies";
        public const string DeletePendingCountKey = "DeletePendingCount";

        private List<IFileDuplicateItem> _files;

        public MacFileDuplicateGroup(IFileDuplicateItem item, string hash)
        {
            Hash = hash;
            _files = new List<IFileDuplicateItem>();
            // The list is empty at this point, so the first item is always accepted and a new
            // group never starts empty.
            AddDuplicate(item);
        }

        public IFileDuplicateItem OriginalItem
        {
            get
            {
                // The original is the earliest timestamp, not the first item in path order;
                // OrderBy is stable, so a tie goes to the item with the lower path. First throws
                // if every item has been removed.
                return _files.OrderBy(p => p.Timestamp).First();
            }
        }

        [Export(OriginalItemConcreteKey)]
        public MacFileDuplicateItem OriginalItemConcrete
        {
            get
            {
                return (MacFileDuplicateItem)OriginalItem;
            }
        }

        public ReadOnlyCollection<IFileDuplicateItem> AllItems
        {
            get
            {
                return _files.AsReadOnly();
            }
        }

        [Export(AllItemsConcreteKey)]
        public NSArray AllItemsConcrete
        {
            get
            {
                // Each member is cast to the concrete type, so an item of any other
                // IFileDuplicateItem type throws here.
                return NSArray.FromNSObjects(_files.ConvertAll<MacFileDuplicateItem>(i => (MacFileDuplicateItem)i).ToArray());
            }
        }

        [Export(AllItemsCountKey)]
        public int AllItemsCount
        {
            get
            {
                return AllItems.Count;
            }
        }

        [Export(HasDuplicatesKey)]
        public bool HasDuplicates
        {
            get
            {
                return AllItemsCount > 1;
            }
        }

        [Export(DeletingAllCopiesKey)]
        public bool DeletingAllCopies
        {
            get
            {
                // All returns true on an empty list.
                return _files.All(p => p.IsDeletePending);
            }
        }

        [Export(DeletePendingCountKey)]
        public int DeletePendingCount
        {
            get
            {
                return _files.Count(p => p.IsDeletePending);
            }
        }

        public bool AddDuplicate(IFileDuplicateItem item)
        {
            // Paths are compared ignoring case, and a match returns false before any notification
            // or event subscription.
            if (_files.Any(p => p.FilePath.Equals(item.FilePath, StringComparison.OrdinalIgnoreCase))) return false;

            FireWillChangeValues();
            item.IsDeletePendingChanged += Item_IsDeletePendingChanged;

            var added = false;

            for (int i = 0; i < _files.Count; i++)
            {
                var file = _files[i];
                // Inserts before the first existing path that doesn't sort before the new one.
                // With "/a" and "/c" present, adding "/b" skips "/a" and goes in before "/c",
                // giving "/a", "/b", "/c".
                if (String.Compare(file.FilePath, item.FilePath) > -1)
                {
                    _files.Insert(i, item);
                    added = true;
                    break;
                }
            }

            // Reached when the list is empty or every existing path sorts before the new one.
            if (!added)
            {
                _files.Add(item);
            }

            FireDidChangeValues();
            return true;
        }

        public void RemoveDuplicate(IFileDuplicateItem item)
        {
            FireWillChangeValues();
            // Unsubscribing stops a removed item from changing this group's flags. Removing an
            // item that isn't present leaves the list unchanged but still sends notifications.
            item.IsDeletePendingChanged -= Item_IsDeletePendingChanged;
            _files.Remove(item);
            FireDidChangeValues();
        }

        private void FireWillChangeValues()
        {
            WillChangeValue(AllItemsConcreteKey);
            WillChangeValue(OriginalItemConcreteKey);
            WillChangeValue(HasDuplicatesKey);
            WillChangeValue(AllItemsCountKey);
            WillChangeValue(DeletingAllCopiesKey);
            WillChangeValue(DeletePendingCountKey);
        }

        private void FireDidChangeValues()
        {
            DidChangeValue(AllItemsConcreteKey);
            DidChangeValue(OriginalItemConcreteKey);
            DidChangeValue(HasDuplicatesKey);
            DidChangeValue(AllItemsCountKey);
            DidChangeValue(DeletingAllCopiesKey);
            DidChangeValue(DeletePendingCountKey);
        }

        private void Item_IsDeletePendingChanged(object sender, EventArgs e)
        {
            WillChangeValue(DeletingAllCopiesKey);
            WillChangeValue(DeletePendingCountKey);
            foreach (var item in _files)
            {
                // Every member gets the same flag, so each copy can warn that deleting it would
                // remove all copies.
                item.WarnAllCopiesPendingDelete = DeletingAllCopies;
            }
            DidChangeValue(DeletingAllCopiesKey);
            DidChangeValue(DeletePendingCountKey);
            // Raised after the will/did notifications complete, so handlers read the updated
            // counts.
            OnPendingDeleteCountChanged();
        }

        protected virtual void OnPendingDeleteCountChanged()
        {
            if (PendingDeleteCountChanged != null)
                PendingDeleteCountChanged(this, new EventArgs());
        }

    }
}
