/*
 * Bindable holder for what a preview pane shows: a title, three text lines, an icon, a footer
 * title and a footer. Each setter ignores a value equal to the current one and otherwise raises
 * PropertyChanged with the property's name, so bound views refresh only on real changes.
 */
using System;

namespace Model
{
    public class PreviewInfo: ViewModel
    {
        private Util.AttributedString _title;
        public Util.AttributedString Title
        {
            get { return _title; }
            set
            {
                // Title and Icon are compared with ==, which is reference equality unless the type
                // overloads the operator. The string properties use string.Equals, which compares
                // by value and treats two nulls as equal.
                if (_title == value) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _line1;
        public string Line1
        {
            get { return _line1; }
            set
            {
                if (string.Equals(_line1, value)) return;
                _line1 = value;
                OnPropertyChanged("Line1");
            }
        }

        private string _line2;
        public string Line2
        {
            get { return _line2; }
            set
            {
                if (string.Equals(_line2, value)) return;
                _line2 = value;
                OnPropertyChanged("Line2");
            }
        }

        private string _line3;
        public string Line3
        {
            get { return _line3; }
            set
            {
                if (string.Equals(_line3, value)) return;
                _line3 = value;
                OnPropertyChanged("Line3");
            }
        }

        private AppKit.NSImage _icon;
        public AppKit.NSImage Icon
        {
            get { return _icon; }
            set
            {
                if (_icon == value) return;
                _icon = value;
                OnPropertyChanged("Icon");
            }
        }

        private string _footerTitle;
        public string FooterTitle
        {
            get { return _footerTitle; }
            set
            {
                if (string.Equals(_footerTitle, value)) return;
                _footerTitle = value;
                OnPropertyChanged("FooterTitle");
            }
        }

        private string _footer;
        public string Footer
        {
            get { return _footer; }
            set
            {
                if (string.Equals(_footer, value)) return;
                _footer = value;
                OnPropertyChanged("Footer");
            }
        }
    }
}
