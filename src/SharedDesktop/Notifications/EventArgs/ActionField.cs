namespace SharedDesktop.Notifications.EventArgs
{
    /// <summary>
    /// A button on a notification; clicking it passes LinkID to NotificationManager.ClickNotificationLink.
    /// </summary>
    public class ActionField
    {
        public string Label { get; set; }
        public int LinkID { get; set; }
    }
}
