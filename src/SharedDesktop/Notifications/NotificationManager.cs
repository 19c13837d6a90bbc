/*
 * Routes every toast notification the app raises through one filter and then out to whichever
 * window listens. Each Show method builds the event args for one kind of toast and passes it to
 * OnShowTrayNotification. That method drops the toast when the user's Settings turn its category
 * off, and returns false in that case. Otherwise it records simple toasts in a static map keyed by
 * ID and raises ShowTrayNotification. When a user clicks or replies to a simple toast, its entry
 * is taken out of that map, so each stored click action runs at most once. Closing a toast is
 * forwarded back out through TrayNotificationClosed.
 */
using System;
using System.Collections.Concurrent;
using SharedDesktop.Notifications.EventArgs;
using GetText;
using Utilizr;
using SharedDesktop.Brand;
using SharedDesktop.Model;
using Utilizr.Logging;
using static GetText.L;

namespace SharedDesktop.Notifications
{
    public class NotificationManager
    {
        private AppState _appState;
        private bool _lastControllerNotificationWasError;

        private bool _errorDuringCurrentConnection;

        // Simple notifications shown and not yet clicked, by ID.
        private static readonly ConcurrentDictionary<int, SimpleToastNotificationEventArgs> _shown = new ConcurrentDictionary<int, SimpleToastNotificationEventArgs>();

        /// <summary>
        /// The manager keeps the AppState it is given and listens to its LoggedOut event. Only
        /// logouts whose reason is LogoutReason.APIError produce a toast.
        /// </summary>
        public NotificationManager(AppState appState)
        {
            _appState = appState;
            // The error toast is typed Error, so no Settings switch in OnShowTrayNotification can
            // suppress it. It carries the brand display name and the logout message, and closes
            // itself after 10 * 1000 = 10,000.
            _appState.LoggedOut += (sender, args) =>
            {
                //if this because of an error
                if(args.Reason == LogoutReason.APIError)
                {
                    OnShowTrayNotification(new SimpleToastNotificationEventArgs(NotificationType.Error, _("Authentication Error"), _("You have been logged out of {0} due to an authentication error\nError:{1}", Loadable<Config>.Instance.BrandDisplayName, args.Message), null, null, 10 * 1000));
                }
            };
        }

        /// <summary>
        /// Handlers receive the same args object that was filtered and, for simple toasts, stored
        /// in _shown. A listener can later hand that object back to NotificationWasClosed.
        /// </summary>
        public event EventHandler<AbstractToastNotificationEventArgs> ShowTrayNotification;
        public event EventHandler<AbstractToastNotificationEventArgs> TrayNotificationClosed;

        /// <summary>
        /// Shows an Info toast titled with the brand name, with a timeout of 10000 and no click
        /// action. It returns the result of OnShowTrayNotification, so the caller learns whether
        /// the toast was raised.
        /// </summary>
        public bool ShowAdHocNotification(string message)
        {
            return OnShowTrayNotification(new SimpleToastNotificationEventArgs(NotificationType.Info, Loadable<Config>.Instance.BrandName, message, null, null, 10000));
        }

        /// <summary>
        /// Copies each argument onto a HealthToastNotificationEventArgs. Labels left as null stay
        /// null on the args. A null autoCloseTimeoutMs is passed on unchanged as TimeoutMs.
        /// </summary>
        public bool ShowHealthNotification(NotificationType notificationType,
            HealthStatus health,
            string headerTitle,
            string headerText,
            string buttonText,
            Action buttonAction = null,
            string labelOneTitle = null,
            string labelOneContent = null,
            string labelTwoTitle = null,
            string labelTwoContent = null,
            string labelThreeTitle = null,
            string labelThreeContent = null,
            int? autoCloseTimeoutMs = null,
            bool openAppOnButtonAction = false
        )
        {
            return OnShowTrayNotification(new HealthToastNotificationEventArgs(notificationType, health)
            {
                HeaderTitle = headerTitle,
                HeaderText = headerText,
                LabelOneTitle = labelOneTitle,
                LabelOneContent = labelOneContent,
                LabelTwoTitle = labelTwoTitle,
                LabelTwoContent = labelTwoContent,
                LabelThreeTitle = labelThreeTitle,
                LabelThreeContent = labelThreeContent,
                ButtonText = buttonText,
                ButtonAction = buttonAction,
                TimeoutMs = autoCloseTimeoutMs,
                OpenAppOnButtonAction = openAppOnButtonAction
            }
            );
        }

        /// <summary>
        /// The direction passed in decides which of the two firewall Settings switches is checked
        /// in OnShowTrayNotification.
        /// </summary>
        public bool ShowFirewallNotification(
            int pid,
            string destinationAddress,
            int destinationPort,
            int protocol,
            string localAddress,
            int localPort,
            string application,
            FirewallToastNotificationEventArgs.TrafficDirection direction,
            int? timeoutMs = null)
        {
            return OnShowTrayNotification(new FirewallToastNotificationEventArgs(
                            pid,
                            destinationAddress,
                            destinationPort,
                            protocol,
                            localAddress,
                            localPort,
                            application,
                            direction,
                            timeoutMs));
        }

		/// <summary>
		/// Passes the four flagged counts, the disk cleaner byte total and the four click handlers
		/// to the post-scan args in the order given. It returns false when that toast's category is
		/// switched off.
		/// </summary>
		public bool ShowPostScanNotification(
			long avflagged,
			long sysBoostFlagged,
			long diskCleanerFlagged,
			long diskCleanerBytesFlagged,
			long webSecurityFlagged,
			Action avClicked,
			Action sysBoostClicked,
			Action diskClicked,
			Action webClicked,
			int? timeoutMs = null
		)
        {
			return OnShowTrayNotification(new PostScanToastNotificationEventArgs(
			    avflagged,
                sysBoostFlagged,
                diskCleanerFlagged,
                diskCleanerBytesFlagged,
                webSecurityFlagged,
                avClicked,
                sysBoostClicked,
                diskClicked,
                webClicked,
                timeoutMs))  ;
        }

		/// <summary>
		/// Builds a FirstThreatNotificationEventArgs for one file and threat name and returns
		/// whether it was raised.
		/// </summary>
		public bool ShowFirstThreatNotification(
			string fileName,
			string threatName,
			int? timeoutMs = null
		)
		{
			return OnShowTrayNotification(new FirstThreatNotificationEventArgs(
				fileName,
				threatName,
				timeoutMs));
		}

        /// <summary>
        /// TryRemove takes the entry out even when it has no ClickAction. A second click on the
        /// same ID, or a click after a reply, does nothing.
        /// </summary>
        public void ClickNotificationLink(int id)
        {
            SimpleToastNotificationEventArgs args;
            if (_shown.TryRemove(id, out args) && args.ClickAction != null)
                args.ClickAction();
        }

        /// <summary>
        /// Static because _shown is static, so it needs no instance. It removes the entry and logs
        /// the toast's title with the reply text. It does nothing for an ID that is not stored.
        /// </summary>
        public static void ReplyNotification(string reply, int id)
        {
            SimpleToastNotificationEventArgs args;
            if (_shown.TryRemove(id, out args))
                Log.Info("NOTIFICATION", "Reply to \"{0}\": {1}", args.Title, reply);
        }

        /// <summary>
        /// Relays a close reported by the UI to TrayNotificationClosed. It does not remove anything
        /// from _shown.
        /// </summary>
        public void NotificationWasClosed(AbstractToastNotificationEventArgs argsThatOpenedTray)
        {
            OnTrayNotificationClosed(argsThatOpenedTray);
        }

        /// <summary>
        /// Each category that has a Settings switch is checked in turn, and the first one that is
        /// off returns false before anything is stored or raised. For example, an Antivirus toast
        /// with ShowAntivirusMessages false returns false and no listener sees it. Types without a
        /// switch, such as Info and Error, always pass.
        /// </summary>
        protected virtual bool OnShowTrayNotification(AbstractToastNotificationEventArgs args)
        {
            //if it's marketing and marketing notifications are off, do nothing
            if (args.NotificationType == NotificationType.Marketing && !Loadable<Settings>.Instance.ShowMarketingMessages)
                return false;

            //if it's antivirus and av notifications are off, do nothing
            if (args.NotificationType == NotificationType.Antivirus && !Loadable<Settings>.Instance.ShowAntivirusMessages)
                return false;

            //if it's system boost and system boost notifications are off, do nothing
            if (args.NotificationType == NotificationType.SystemBoost && !Loadable<Settings>.Instance.ShowSystemBoostMessages)
                return false;

            //if it's vpn and vpn notifications are off, do nothing
            if (args.NotificationType == NotificationType.Vpn && !Loadable<Settings>.Instance.ShowVpnMessages)
                return false;

            //if it's network monitor and such notifications are off, do nothing
            if(args.NotificationType == NotificationType.Firewall)
            {
                // The direct cast requires that any args typed Firewall are a
                // FirewallToastNotificationEventArgs. Other args with that type would throw
                // InvalidCastException here.
                var fwArgs = (FirewallToastNotificationEventArgs) args;
                if (fwArgs.Direction == FirewallToastNotificationEventArgs.TrafficDirection.Inbound && !Loadable<Settings>.Instance.ShowFirewallInboundMessages)
					return false;

                if (fwArgs.Direction == FirewallToastNotificationEventArgs.TrafficDirection.Outbound && !Loadable<Settings>.Instance.ShowFirewallOutboundMessages)
					return false;
            }

            // Only toasts that pass the filters are stored, so suppressed ones can never be
            // clicked or replied to. An ID that is reused overwrites the earlier entry.
            var simple = args as SimpleToastNotificationEventArgs;
            if (simple != null)
                _shown[simple.ID] = simple;

            //forward this event on to whatever window is listening
            if (ShowTrayNotification != null)
                ShowTrayNotification(this, args);
            // True means the toast passed the filters. The event may still have had no listener.
            return true;
        }

        protected virtual void OnTrayNotificationClosed(AbstractToastNotificationEventArgs argsThatOpenedTray)
        {
            //forward this event on to whatever window is listening
            if (TrayNotificationClosed != null)
                TrayNotificationClosed(this, argsThatOpenedTray);
        }
    }
}
