/*
 * Health toast data: the caller picks the notification type and health status, and the header,
 * three labelled lines and button are filled in afterwards through the setters. TimeoutMs keeps
 * the base default of 10000 ms because this constructor never sets it, and none of these
 * properties raise PropertyChanged.
 */
using System;
using SharedDesktop.Model;

namespace SharedDesktop.Notifications.EventArgs
{
    public class HealthToastNotificationEventArgs : AbstractToastNotificationEventArgs
    {
        public HealthToastNotificationEventArgs(NotificationType notificationType, HealthStatus health)
        {
            this.NotificationType = notificationType;

            HealthStatus = health;
        }

        public string HeaderTitle { get; set; }
        public string HeaderText { get; set; }

        public HealthStatus HealthStatus { get; set; }

        public string LabelOneTitle { get; set; }
        public string LabelOneContent { get; set; }

        public string LabelTwoTitle { get; set; }
        public string LabelTwoContent { get; set; }

        public string LabelThreeTitle { get; set; }
        public string LabelThreeContent { get; set; }

        public string ButtonText { get; set; }
        public Action ButtonAction { get; set; }

        public bool OpenAppOnButtonAction { get; set; }
    }
}
