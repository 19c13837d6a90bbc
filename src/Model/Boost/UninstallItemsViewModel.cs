/*
 * View model for the Uninstall Applications part of the System Boost menu. It listens to the
 * shared uninstall scanner's progress events and moves each one onto the main thread. There it
 * turns index over total into a fraction that drives both the circular progress and Progress. When
 * a scan finishes without being aborted, the scanner's results are copied into a private list, and
 * that list's count drives ResultsCount and the results summary text. Aborting clears the list and
 * the scanned count. The results view shares the same list and gets a callback that removes an
 * item and then refreshes the count and the badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Engine.Mac;
using ViewController;
using View;
using SystemToolsMac;
using SystemToolsMac.Uninstall;
using Util;

namespace Model.Boost
{
    public class UninstallItemsViewModel : ScanItemViewModel
    {
        private long _scanCount;
        public UninstallItemsViewModel(PushChildView pushChild) : base(pushChild)
        {
            Subtitle = GetText.L._("Boost your system performance and reboot time");
            Title = GetText.L._("System Boost");
            TipMessage = GetText.L._("The tools within the System Boost manager will help you improve your systems running speed, startup time and overall performance.");

            // Each progress event is marshalled to the main thread before it touches any bound
            // property, because ScanCount raises change notifications that the compound section
            // turns into UI updates.
            ScannerConcrete.ScannerProgress += (sender, e) => InvokeOnMainThread(() =>
                                                                                 {
                                                                                      ScanCount = e.ProcessingIndex;
                                                                                      // The cast to double comes before the division so
                                                                                      // integer division cannot truncate: index 25 of a
                                                                                      // total of 100 gives 0.25, not 0.
                                                                                      var progress = (double)e.ProcessingIndex/e.ProcessingTotal;
                                                                                      CircularProgress.Progress = (float)progress;
                                                                                      Progress = (float)progress;
                                                                                 });
        }

        public override MenuType MenuType
        {
            get { return MenuType.SystemBoost; }
        }

        public override MenuSubType SubMenuType
        {
            get { return MenuSubType.UninstallApplications; }
        }

        public override string SegmentTitle
        {
            get { return GetText.L._("Uninstall Applications"); }
        }

        public override string Icon
        {
            get { return "circle_progress_icon_applications"; }
        }

        public override string SmartScanSectionProgressTitle
        {
            get { return GetText.L._("Scanning applications"); }
        }

        public override NSColor IssuesColour
        {
            get { return ColorHelper.AMBER_COLOR; }
        }

        public override string ResultsActionTitle
        {
            // With results the action opens the manager; with none it offers to scan again.
            get { return HasResults ? GetText.L._("Manage") : GetText.L._("Re-run Scan"); }
        }

        public override string ResultsCountSummary
        {
            get { return GetText.L._p("{0} Application", "{0} Applications", ResultsCount, ResultsCount); }
        }

        public override long ResultsCount
        {
            // A null list, as before the first scan or after an abort, counts as zero.
            get { return ResultItems?.Count ?? 0; }
        }

        public override long SeverityThreshold
        {
            get { return 100; }
        }

        public override SystemToolsMac.AbstractScanner Scanner
        {
            get { return Scanners.Instance.UninstallScanner; }
        }

        /// <summary>
        /// The cast holds only while Scanner returns an UninstallScanner, and the constructor
        /// relies on it to subscribe to ScannerProgress.
        /// </summary>
        public UninstallScanner ScannerConcrete
        {
            get { return (UninstallScanner) Scanner; }
        }

        private long ScanCount
        {
            get { return _scanCount; }
            set
            {
                if (Equals(_scanCount, value)) return;
                _scanCount = value;
                // "ScannedCount" is raised as well because ScannedCount is the public read-only
                // view of this private value, and the compound section listens for that name to
                // update its total.
                OnPropertyChanged("ScannedCount");
                OnPropertyChanged("ScanCount");
            }
        }

        public override long? ScannedCount
        {
            get { return ScanCount; }
        }

        private List<IUninstallItem> _resultItems;
        private List<IUninstallItem> ResultItems
        {
            get { return _resultItems; }
            set
            {
                // This is a reference comparison, so assigning a new list with the same contents
                // still raises the notifications.
                if (_resultItems == value) return;
                _resultItems = value;
                OnPropertyChanged("ResultsCount");
                OnPropertyChanged("ResultItems");
            }
        }

        protected override void OnScanComplete(bool scanAborted)
        {
            if (!scanAborted)
            {
                // ToList creates a separate list, so removals made later from the results view do
                // not go through the scanner's Results. The list is set before the base call so
                // ResultsCount is already current when the base completion logic runs.
                ResultItems = ScannerConcrete.Results.ToList();
            }

            base.OnScanComplete(scanAborted);
        }

        public override void AbortScan()
        {
            ResultItems = null;
            ScanCount = 0;
            base.AbortScan();
        }

        internal override void PushResultsView()
        {
            // The results view model gets this same list instance. The callback removes from it
            // directly, which bypasses the ResultItems setter, so ResultsCount has to be raised by
            // hand here.
            var resultsViewModel = new UninstallResultsViewModel(ResultItems, obj =>
            {
                ResultItems.Remove(obj);
                OnPropertyChanged("ResultsCount");
                if (ResultsCount > 0)
                {
                    BadgeCount = ResultsCount;
                }
                else
                {
                    // When the last item is removed, BadgeCount becomes null rather than 0.
                    BadgeCount = null;
                }
            }, this);
            
            var view = new ResultAndPreviewListViewController(false);
            view.SetViewModel(resultsViewModel);
            PushChild?.Invoke(view, resultsViewModel);
        }
    }
}
