/*
 * Persists UI state across sessions as a Loadable singleton stored in ui.jdat in the app data
 * directory. It holds which one-time dialogs have been shown, cached issue counts and severities
 * from the last scan, and post-scan popup counters. It also derives two totals from the cached
 * counts. The serialise and deserialise steps pass the text through unchanged.
 */
using System.IO;
using GetText;
using Utilizr;
using Utilizr.Info;

namespace SharedDesktop.UI
{
    public class UIState : Loadable<UIState>
    {
        public UIState()
        {

        }

        public bool PaymentConfirmationShownTemporary { get; set; }
        public bool PaymentConfirmationShownPaid { get; set; }
        public bool WelcomeShown { get; set; }

        public int TrialUpgradeLightboxIteration { get; set; }

        public long CachedAntivirusIssues { get; set; }
        public double CachedAntivirusSeverity { get; set; }

        public long CachedSystemBoostIssues { get; set; }
        public double CachedSystemBoostSeverity { get; set; }

        public long CachedDiskCleanerIssues { get; set; }
        public long CachedDiskCleanerIssuesBytes { get; set; }
        public double CachedDiskCleanerSeverity { get; set; }

        public long CachedWebSecurityIssues { get; set; }
        public double CachedWebSecuritySeverity { get; set; }

        /// <summary>
        /// True when any one of the four cached counts is above zero. All zeros, or only negative
        /// values, give false.
        /// </summary>
        public bool HasPreviousScanResults
        {
            get { return CachedAntivirusIssues > 0 || CachedSystemBoostIssues > 0 || CachedDiskCleanerIssues > 0 || CachedWebSecurityIssues > 0; }
        }

        /// <summary>
        /// Sums the four cached counts. For example, antivirus 2, disk cleaner 5, system boost 0
        /// and web security 1 give 8. CachedDiskCleanerIssuesBytes is not included.
        /// </summary>
        public long CachedIssuesAll
        {
            get { return CachedAntivirusIssues + CachedDiskCleanerIssues + CachedSystemBoostIssues + CachedWebSecurityIssues; }
        }

        public long OrderPendingTimestampUtc { get; set; }

        public bool OutOfDevicesShown { get; set; }

        public int LastPostScanNotificationShown { get; set; }
        public int PostScanPopupInterval { get; set; }
        public int PostScanPopupsShownOnSchedule { get; set; }

        /// <summary>
        /// Returns the text unchanged, so ui.jdat holds the plain serialised form.
        /// </summary>
        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            return source;
        }
        protected override string getLoadPath()
        {
            return Path.Combine(AppInfo.DataDirectory, "ui.jdat");
        }
    }
}
