/*
 * Decides on a timer whether a scheduled antivirus scan is due and announces it through an event.
 * The timer first fires after 10 minutes and then once an hour. Each tick reads Settings, seeds a
 * missing last-scan timestamp with the current time, and adds the chosen interval to it. If the
 * result is in the past, it raises QuickScanDue or FullScanDue according to the chosen scan type.
 * Nothing here advances LastScheduledScanTimestamp after raising an event.
 */
using System;
using System.Threading;
using System.Windows;
using GetText;
using Utilizr;
using Utilizr.Async;
using Utilizr.Conversion;
using Utilizr.Info;
using Utilizr.Logging;

namespace SharedDesktop
{
    public class ScanScheduler
    {
        readonly Timer _timer;

        public ScanScheduler()
        {
            // The timer is a System.Threading.Timer, so CheckSchedule and both events run on
            // thread-pool threads, not the UI thread. The due time is 10 * 60 * 1000 = 600,000 ms
            // and the period is 60 * 60 * 1000 = 3,600,000 ms.
            _timer = new Timer(o => CheckSchedule(), null, 10 * 60 * 1000, 60 * 60 * 1000);
        }

        public event EventHandler QuickScanDue;
        public event EventHandler FullScanDue;

        /// <summary>
        /// Returns early without touching the stored timestamp when scheduled scans are disabled.
        /// </summary>
        private void CheckSchedule()
        {
            if (!Loadable<Settings>.Instance.EnableScheduledAntivirusScans)
                return;

            //set the base timestamp to now if we don't have one
            if(Loadable<Settings>.Instance.LastScheduledScanTimestamp <= 0)
            {
                // Saved at once, so the seeded base survives a restart. The first scan therefore
                // falls one interval after this tick.
                Loadable<Settings>.Instance.LastScheduledScanTimestamp = DateTime.UtcNow.ToUnixTimestamp();
                Loadable<Settings>.SaveInstance();
            }

            DateTime lastScanTime = Loadable<Settings>.Instance.LastScheduledScanTimestamp.ToDateTime();
            // Used only when the interval matches none of the cases below. It means one year after
            // the date of the last scan, with the time of day dropped.
            DateTime nextScanTime = lastScanTime.Date.AddYears(1);

            switch (Loadable<Settings>.Instance.ScheduledScanInterval)
            {
                case ScheduledScanInterval.Monthly:
                    // For example, a Weekly setting with a last scan at noon on a Monday makes the
                    // scan due at noon on the next Monday. The first tick after that raises the
                    // event.
                    nextScanTime = lastScanTime.AddMonths(1);
                    break;
                case ScheduledScanInterval.BiWeekly:
                    nextScanTime = lastScanTime.AddDays(14);
                    break;
                case ScheduledScanInterval.Weekly:
                    nextScanTime = lastScanTime.AddDays(7);
                    break;
            }

            if (nextScanTime < DateTime.UtcNow)
            {
                if (Loadable<Settings>.Instance.ScheduledScanType == ScheduledScanType.Quick)
                    OnQuickScanDue();
                else
                    OnFullScanDue();
            }
        }

        /// <summary>
        /// The handler is null-checked first, so raising the event with no subscribers does
        /// nothing.
        /// </summary>
        protected virtual void OnFullScanDue()
        {
            if (FullScanDue == null) return;
            FullScanDue(this, new EventArgs());
        }

        protected virtual void OnQuickScanDue()
        {
            if (QuickScanDue == null) return;
            QuickScanDue(this, new EventArgs());
        }
    }
}
