/*
 * Drives the duplicate-files step of the disk cleaner. It reports scan progress, scanned counts
 * and a found-count subtitle from the shared duplicates scanner, then opens a results list. The
 * constructor hooks three scanner events, and the progress and subtitle updates are posted to the
 * main thread. During a scan, _resultCount follows the running total from ItemFound. A finished
 * scan replaces that total with the Results count and keeps the groups in _resultItems. The
 * results view model shares that list, and its removal callback keeps the count and badge in step.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Engine.Mac;
using FileDuplicates;
using GetText;
using SharedDesktop.FileDuplicates;
using Utilizr;
using ViewController;
using Model.Boost;
using Util;
using SystemToolsMac;

namespace Model.DiskCleaner
{
    public class DuplicatesViewModel : ScanItemViewModel
    {
        /// <summary>
        /// Duplicate groups from the last finished scan. It is null before any scan completes and
        /// after AbortScan. The results view model is handed this same list, and its removal
        /// callback edits it in place.
        /// </summary>
        List<IFileDuplicateGroup> _resultItems;
        /// <summary>
        /// Found-duplicate total. Each ItemFound event sets it during a scan, and the Results count
        /// replaces it when the scan completes.
        /// </summary>
        private long _resultCount = 0;
        private long _scanCount = 0;

        public DuplicatesViewModel(PushChildView pushChild) : base (pushChild)
        {
            Title = L._("Duplicates");
            Subtitle = L._("Delete duplicate files to release valuable memory");
            // Scanner comes from the shared Scanners.Instance and ScannerConcrete casts it to
            // DuplicatesScanner, so these three subscriptions tie this view model to that
            // scanner's events.
            ScannerConcrete.ItemScanned += (sender, e) => ScanCount = e.Total;
            ScannerConcrete.ScannerProgress += DuplicatesScanner_ScannerProgress;
            ScannerConcrete.ItemFound += DuplicatesScanner_ItemFound;
        }

        public override MenuType MenuType
        {
            get { return MenuType.DiskCleaner; }
        }

        public override MenuSubType SubMenuType
        {
            get { return MenuSubType.Duplicates; }
        }

        public long EstimatedScanTimeMs 
        {
            // 60 × 1000 = 60000 ms, one minute.
            get { return 60 * 1000; }
        }

        public override long ResultsCount
        {
            get { return _resultCount; }
        }

        public override long SeverityThreshold
        {
            get { return 100; }
        }

        public override AbstractScanner Scanner
        {
            get { return Engine.Mac.Scanners.Instance.DuplicatesScanner; }
        }

        public DuplicatesScanner ScannerConcrete
        {
            // Throws InvalidCastException if Scanner returns any other scanner type.
            get { return (DuplicatesScanner)Scanner; }
        }

        public override string ResultsCountSummary
        {
            // Picks the singular or plural text by ResultsCount: 1 gives "1 Issue Found" and 3
            // gives "3 Issues Found".
            get { return GetText.L._p("{0} Issue Found", "{0} Issues Found", ResultsCount, ResultsCount); }
        }

        public override string SegmentTitle { get { return GetText.L._("Duplicate Files"); } }

        public override string Icon { get { return "circle_progress_icon_duplicates"; } }

        public override string SmartScanSectionProgressTitle { get { return GetText.L._("Scanning for duplicate files"); } }

        public override NSColor IssuesColour { get { return ColorHelper.AMBER_COLOR; } }

        private long ScanCount
        {
            get { return _scanCount; }
            set 
            {
                // Repeated identical totals from ItemScanned raise no events. Both names are
                // raised because the base exposes the value as ScannedCount.
                if (Equals(_scanCount, value))
                {
                    return;
                }
                _scanCount = value;
                OnPropertyChanged("ScannedCount");
                OnPropertyChanged("ScanCount");
            }
        }

        public override long? ScannedCount
        {
            get { return ScanCount; }
        }

        public override void AbortScan()
        {
            // Fields are cleared directly rather than through ScanCount, so no change notification
            // is raised here.
            _resultItems = null;
            _resultCount = 0;
            _scanCount = 0;

            base.AbortScan();
        }

        protected override void OnScanStarted()
        {
            base.OnScanStarted();
            // Reset after the base call so a new scan's found count starts from zero.
            _resultCount = 0;
        }

        protected override void OnScanComplete(bool scanAborted)
        {
            // Aborted scans keep the state cleared by AbortScan. Only a finished scan copies
            // Results and replaces the running ItemFound total with the real group count.
            if (!scanAborted)
            {
                _resultItems = ScannerConcrete.Results;
                _resultCount = _resultItems.Count;
                InvokeOnMainThread(() =>
                {
                    CircularProgress.Subtitle = new Util.AttributedString(GetText.L._p("Found {0:N0} Duplicate", "Found {0:N0} Duplicates", _resultCount, _resultCount));
                });
            }

            base.OnScanComplete(scanAborted);
        }

        private void DuplicatesScanner_ScannerProgress (object sender, float e)
        {
            InvokeOnMainThread(() =>
                {
            // The same fraction goes to the ring control and to the Progress property.
            CircularProgress.Progress = e;
            Progress = e;
                });
        }

        private void DuplicatesScanner_ItemFound (object sender, FileDuplicateItemFoundEventArgs e)
        {
            // Stored at once, outside the main-thread block, so ResultsCount holds the latest
            // total even before the subtitle changes.
            _resultCount = e.Total;

            InvokeOnMainThread (() =>
            {
                CircularProgress.Subtitle = new Util.AttributedString(GetText.L._p("Found {0:N0} Duplicate", "Found {0:N0} Duplicates", e.Total, e.Total));
            });
        }

        internal override void PushResultsView()
        {
            // Runs when the results list removes a group. It deletes the group from the shared
            // list, recounts, notifies ResultsCount and sets the badge. For example, 3 groups
            // minus one gives a badge of 2, and removing the last group sets BadgeCount to null.
            var model = new DuplicatesResultsViewModel (_resultItems, (obj) =>
                {
                    _resultItems.Remove(obj);
                    _resultCount = _resultItems.Count;
                    OnPropertyChanged(nameof(ResultsCount));

                    if (ResultsCount > 0)
                    {
                        BadgeCount = ResultsCount;
                    }
                    else
                    {
                        BadgeCount = null;
                    }
                });

            var viewController = new ResultAndPreviewListViewController (true);
            viewController.SetViewModel (model);
            // Nothing is pushed when PushChild is null.
            PushChild?.Invoke (viewController, model);
        }

    }
}
