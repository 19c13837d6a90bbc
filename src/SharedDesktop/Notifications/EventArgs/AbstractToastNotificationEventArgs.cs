using System;
using System.ComponentModel;

namespace SharedDesktop.Notifications.EventArgs
{
    /// <summary>
    /// Base for toast payloads. NotificationType drives how a toast is shown, and TimeoutMs sets
    /// how long it stays up.
    /// </summary>
    [Serializable]
    public abstract class AbstractToastNotificationEventArgs : System.EventArgs, INotifyPropertyChanged
    {
        public AbstractToastNotificationEventArgs() {
            // Derived constructors overwrite this with their own timeoutMs argument. Several
            // default it to null, which replaces the 10000 here.
            TimeoutMs = 10000;
        }

        /// <summary>
        /// The type of notification.
        /// </summary>
        public NotificationType NotificationType { get; set; }

        /// <summary>
        /// Dictates how long (in milliseconds) the notification will be displayed.
        /// Defaults to 10000 (10 seconds).
        /// </summary>
        public int? TimeoutMs { get; set; }

        /// <summary>
        /// Send out property change notifications
        /// </summary>
        /// <param name="propertyNames">The property names to fire the PropertyChange for</param>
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

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
