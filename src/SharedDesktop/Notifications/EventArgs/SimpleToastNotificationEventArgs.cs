using System;
using SharedDesktop.Notifications;

namespace SharedDesktop.Notifications.EventArgs
{
    /// <summary>
    /// A simple description based toast notification with two optional buttons.
    /// One to perform an action, and another to cancel/close the notification.
    /// </summary>
    [Serializable]
    public sealed class SimpleToastNotificationEventArgs : AbstractToastNotificationEventArgs
    {
        private static int _lastId;

        /// <summary>
        /// timeout defaults to 10000 to match the base. Passing null explicitly replaces it with
        /// null. Both actions may be null.
        /// </summary>
        public SimpleToastNotificationEventArgs(NotificationType notificationType, string title, string text, Action clickAction = null, Action cancelAction = null, int? timeout = 10000)
        {
            this.Title = title;
            this.Text = text;
            this.ClickAction = clickAction;
            this.CancelAction = cancelAction;
            this.NotificationType = notificationType;
            this.TimeoutMs = timeout;
            this.ID = System.Threading.Interlocked.Increment(ref _lastId);
        }

        /// <summary>
        /// Unique within the run; NotificationManager.ClickNotificationLink finds the notification by it.
        /// </summary>
        public int ID { get; private set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public string Description { get { return Text; } }

        /// <summary>
        /// An optional extra button; null shows none.
        /// </summary>
        public ActionField ActionField { get; set; }

        public Action ClickAction { get; set; }

        public Action CancelAction { get; set; }
    }
}
