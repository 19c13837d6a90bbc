/*
 * Turns post-scan counts into the rows of a toast. The constructor stores the counts, then
 * ProcessResults reads them to build Items in a fixed order: Antivirus, System Boost, Disk Cleaner
 * and Web Security, each paired with its click action.
 */
using System;
using System.Collections.Generic;
using GetText;
using SharedDesktop.Model;
using Utilizr.Conversion;
using Utilizr.Extensions;

namespace SharedDesktop.Notifications.EventArgs
{
    [Serializable]
    public class PostScanToastNotificationEventArgs : AbstractToastNotificationEventArgs
    {
        public PostScanToastNotificationEventArgs(long avflagged, long sysBoostFlagged, long diskCleanerFlagged, long diskCleanerBytesFlagged, long webSecurityFlagged,
                                                   Action avClicked, Action sysBoostClicked, Action diskClicked, Action webClicked, int? timeoutMs = null) {
            this.NotificationType = NotificationType.Marketing;

            AntivirusFlagged = avflagged;
            SystemBoostFlagged = sysBoostFlagged;
            DiskCleanerFlagged = diskCleanerFlagged;
            DiskCleanerBytesFlagged = diskCleanerBytesFlagged;
            WebSecurityFlagged = webSecurityFlagged;
            // timeoutMs defaults to null, which replaces the base default of 10000 ms.
            TimeoutMs = timeoutMs;

            // Must stay after the count assignments, since ProcessResults reads these properties.
            ProcessResults(avClicked, sysBoostClicked, diskClicked, webClicked);
        }

        public long AntivirusFlagged { get; private set; }
        public long SystemBoostFlagged { get; private set; }
        public long DiskCleanerFlagged { get; private set; }
        public long DiskCleanerBytesFlagged { get; private set; }
        public long WebSecurityFlagged { get; private set; }
        public List<PostScanNotificationResultItem> Items { get; set; }

        private void ProcessResults(Action avClicked, Action sysBoostClicked, Action diskClicked, Action webClicked) {
            var res = new List<PostScanNotificationResultItem>();

            // The count picks the singular or plural text, so 3 selects the plural form, and the
            // tick shows only when nothing was flagged.
            res.Add(new PostScanNotificationResultItem(
                L._("Antivirus"),
                L._p("{0} Issue Found", "{0} Issues Found", AntivirusFlagged, AntivirusFlagged.ToFancyString()),
                AntivirusFlagged < 1,
                avClicked));

            // Shows Available when anything is flagged and Optimal otherwise; the tick is always
            // shown.
            res.Add(new PostScanNotificationResultItem(
                L._("System Boost"),
                SystemBoostFlagged > 0 ? L._("Available") : L._("Optimal"),
                true,
                sysBoostClicked));

            // Shows the flagged byte total through ToBytesString(2) rather than the item count,
            // with the tick always shown.
            res.Add(new PostScanNotificationResultItem(
                L._("Disk Cleaner"),
                DiskCleanerBytesFlagged.ToBytesString(2),
                true,
                diskClicked));

            // Any flagged web security item shows Disabled and hides the tick, while zero shows
            // Enabled with the tick.
            res.Add(new PostScanNotificationResultItem(
                L._("Web Security"),
                WebSecurityFlagged > 0 ? L._("Disabled") : L._("Enabled"),
                WebSecurityFlagged < 1,
                webClicked));

            Items = res;
        }
    }
}
