/*
 * Holds the user preferences as a Loadable singleton stored in prefs.jdat in the app data
 * directory. Other classes read switches from it, such as the notification category switches used
 * by NotificationManager and the scan schedule used by ScanScheduler. The custom serialise and
 * deserialise steps pass the text through unchanged.
 */
using System.IO;
using GetText;
using Utilizr;
using Utilizr.Info;
using static GetText.L;

namespace SharedDesktop
{
    public class Settings : Loadable<Settings>
    {
        public bool ShowAtStartup { get; set; } = true;
        /// <summary>
        /// Read by UpdateManager. Values other than live, internal, beta and ppi are treated as
        /// live.
        /// </summary>
        public string ReleaseStream { get; set; } = "live";

        #region notifications

        public bool ShowMarketingMessages { get; set; } = true;
        public bool ShowAntivirusMessages { get; set; } = true;
        public bool ShowSystemBoostMessages { get; set; } = true;
        public bool ShowVpnMessages { get; set; } = true;
        /// <summary>
        /// Inbound firewall toasts are off by default, while outbound ones are on.
        /// </summary>
        public bool ShowFirewallInboundMessages { get; set; } = false;
        public bool ShowFirewallOutboundMessages { get; set; } = true;
        
        #endregion

        public bool EnableScheduledAntivirusScans { get; set; } = true;
        /// <summary>
        /// The default interval is Weekly.
        /// </summary>
        public ScheduledScanInterval ScheduledScanInterval { get; set; } = ScheduledScanInterval.Weekly;

        public bool EnableFreeScanAnalytics { get; set; } = true;
        /// <summary>
        /// Default is 300 * 1000 = 300,000.
        /// </summary>
        public int FreeScanItemTimeLimit { get; set; } = 300 * 1000;

        public bool AutostartRealtimeScanner { get; set; }

		public bool InstallComplete { get; set; }

        /// <summary>
        /// Stored as Unix seconds. ScanScheduler treats any value of 0 or less as unset and
        /// replaces it with the current time.
        /// </summary>
        public int LastScheduledScanTimestamp
        {
            get;
            set;
        }

        public ScheduledScanType ScheduledScanType
        {
            get; 
            set;
        }

        public bool RunAtStartup
        {
            get; 
            set;
        }

        public bool OADriverInstalled
        {
            get; 
            set;
        }

        /// <summary>
        /// Returns the translated label for the three known intervals, with BiWeekly shown as
        /// "Fortnightly". Any other value gives an empty string.
        /// </summary>
        public string ScheduledScanIntervalFriendlyString()
        {
            switch (ScheduledScanInterval)
            {
                case ScheduledScanInterval.Monthly:
                    return _("Monthly");
                case ScheduledScanInterval.BiWeekly:
                    return _("Fortnightly");
                case ScheduledScanInterval.Weekly:
                    return _("Weekly");
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the text unchanged, so prefs.jdat holds the plain serialised form.
        /// </summary>
        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            return source;
        }

        /// <summary>
        /// The file path depends on AppInfo.DataDirectory.
        /// </summary>
        protected override string getLoadPath()
        {
            return Path.Combine(AppInfo.DataDirectory, "prefs.jdat");
        }
    }
}
