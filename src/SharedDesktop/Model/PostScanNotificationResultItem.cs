/*
 * A bindable row of the post-scan notification, holding a section label, issue text, a tick flag
 * and the action to run on click. Each setter raises PropertyChanged with its own property name,
 * even when the new value equals the old one.
 */
using System;
using System.ComponentModel;

namespace SharedDesktop.Model
{
    public class PostScanNotificationResultItem : INotifyPropertyChanged
    {
        private string _section;
        private string _issues;
        private bool _showTick;
        /// <summary>
        /// Set only by the constructor and exposed read-only through Clicked; it is null if the
        /// caller passes null.
        /// </summary>
        private readonly Action _clicked;

        /// <summary>
        /// The setters raise PropertyChanged here too, but no handler can be attached yet, so
        /// nothing reaches a listener.
        /// </summary>
        public PostScanNotificationResultItem(string section, string issues, bool showTick, Action clickedAction) {
            Section = section;
            Issues = issues;
            ShowTick = showTick;
            _clicked = clickedAction;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Section {
            get {
                return _section;
            }
            set {
                _section = value;
                OnPropertyChanged("Section");
            }
        }

        public string Issues
        {
            get
            {
                return _issues;
            }
            set
            {
                _issues = value;
                OnPropertyChanged("Issues");
            }
        }

        public bool ShowTick
        {
            get
            {
                return _showTick;
            }
            set
            {
                _showTick = value;
                OnPropertyChanged("ShowTick");
            }
        }

        public Action Clicked {
            get {
                return _clicked;
            }
        }

        /// <summary>
        /// Raises one event per name given; with no subscribers it does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(params string[] propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                if (PropertyChanged == null)
                {
                    continue;
                }

                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
