/*
 * List row that wraps one value of type T with a description text and an optional colour for that
 * text. Each setter raises a property-change notification only when the new value differs from the
 * stored one.
 */
using System;
using AppKit;
using Engine.Mac;
using Style;

namespace GUI.Mac {
    public class GenericConfirmListItem<T> : BaseListItem {

        public GenericConfirmListItem(T item) {
            Item = item;
        }

        public T Item {
            get { return _item; }
            set {
                // Static object.Equals handles null and uses any Equals override on T, so
                // assigning an equal item raises nothing.
                if (Equals(_item, value))
                    return;

                _item = value;
                OnPropertyChanged(nameof(Item));
            }
        }

        public string ItemDescription {
            get { return _itemDescription; }
            set {
                if (string.Equals(_itemDescription, value))
                    return;

                _itemDescription = value;
                OnPropertyChanged(nameof(ItemDescription));
            }
        }

        public NSColor ItemDescriptionForeground {
            get { return _itemDescriptionForeground; }
            set {
                if (_itemDescriptionForeground == value)
                    return;

                _itemDescriptionForeground = value;
                OnPropertyChanged(nameof(ItemDescriptionForeground));
            }
        }

        private T _item;
        private string _itemDescription;
        private NSColor _itemDescriptionForeground;
    }

}
