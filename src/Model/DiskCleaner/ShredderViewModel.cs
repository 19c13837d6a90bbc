/*
 * Runs the junk-file scan step of the disk cleaner and hands its results to a results list. Each
 * scan restarts a time-based progress estimate and throttles the scanned-file count. Every found
 * file updates a subtitle. When a scan finishes without abort, the scanner's grouped results are
 * kept. PushResultsView then builds the results list from those same group objects. Deletions made
 * in that list report back through ItemsModified, which refreshes ResultsCount and the badge.
 * AbortScan drops the results and resets the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Engine.Mac;
using Model.Boost;
using SystemToolsMac;
using Util;
using Utilizr;
using Utilizr.Async;
using Utilizr.Conversion;
using Utilizr.FileSystem;
using Utilizr.Logging;
using Utilizr.Util;

namespace Model.DiskCleaner
{
    public class ShredderViewModel : ScanItemViewModel
    {
        /// <summary>
        /// Limits how often ItemScanned updates reach ScanCount, so property-change notifications
        /// are not raised for every scanned file.
        /// </summary>
        private RateLimiter _progressLimiter = new RateLimiter(100);

		#region Constructors ------------------------------------------------------------

		public ShredderViewModel(PushChildView pushChild) : base(pushChild)
		{
			Title = GetText.L._("Junk");
			Subtitle = GetText.L._("Shred redundant files that clog up your hard drive");

			// Each scan clears the estimator and seeds it with one segment of EstimatedScanTimeMs,
			// so the percent is a time estimate rather than a count of files scanned.
			Scanner.ScannerStarted += delegate
			{
				_progressEstimator.ClearSegments();
				_progressEstimator.AddSegments(new ProgressEstimatorSegment(EstimatedScanTimeMs));
				_progressEstimator.Start();
            };
			Scanner.ScannerCompleted += delegate(object sender, AbstractScanningCompleteEventArgs e)
			{
                // Finished is passed true only when the scan ran to completion, and false when it
                // was aborted.
                _progressEstimator.Finished(!e.Aborted);
            };

			ScannerConcrete.ItemScanned += delegate (object s, JunkShredderItemEventArgs e)
			{
                // TotalScanned is a running total, so each update that runs sets the whole count
                // instead of adding to it.
                _progressLimiter.ExecuteAction(new Utilizr.Async.Action(() =>
                {
                    ScanCount = e.TotalScanned;
                }));
			};

			ScannerConcrete.ItemFound += delegate(object sender, JunkShredderItemEventArgs e)
			{
				InvokeUIRateLimited(() => // Update immediately
				{
                    // The plural form is chosen by TotalFound, and N0 adds digit grouping: 1 gives
                    // "Found 1 Junk File", and 1234 gives "Found 1,234 Junk Files" in an English
                    // culture.
                    var text = GetText.L._p("Found {0:N0} Junk File", "Found {0:N0} Junk Files", e.TotalFound, e.TotalFound);
					CircularProgress.Subtitle = new Util.AttributedString(text);
				}, true);
			};
		}

		#endregion  Constructors -----------------------------------------------------------

		#region Properties ------------------------------------------------------------

		public override MenuType MenuType
        {
            get
            {
                return MenuType.DiskCleaner;
            }
        }

        public override MenuSubType SubMenuType
        {
            get
            {
                return MenuSubType.JunkShredder;
            }
        }

        public override string SegmentTitle
        {
            get
            {
                return GetText.L._("Junk");
            }
        }

        public override string Icon
        {
            get { return "circle_progress_icon_junk_shredder"; }
        }

        public override string SmartScanSectionProgressTitle
        {
            get
            {
                return GetText.L._("Scanning for junk files");
            }
        }

        public override AbstractScanner Scanner
        {
            get { return Scanners.Instance.JunkScanner; }
        }

        /// <summary>
        /// The cast throws if the shared JunkScanner is not a JunkShredderScanner; the constructor
        /// relies on it to reach ItemScanned and ItemFound.
        /// </summary>
        public JunkShredderScanner ScannerConcrete
        {
            get { return (JunkShredderScanner)Scanner; }
        }

        public override string ResultsCountSummary
        {
            get { return GetText.L._p("Found {0:N0} Junk File", "Found {0:N0} Junk Files", ResultsCount, ResultsCount); }
        }

        public long EstimatedScanTimeMs { get { return 60000; } }

        public override long ResultsCount
        {
            // Counts files, not groups: SubItems counts are summed over every group, so groups of
            // 3 and 5 files give 8. With no results, before a scan or after an abort, it is 0.
            get { return ResultItems?.Sum(a => a.Value.SubItems.Count) ?? 0; }
        }

        public override long SeverityThreshold
        {
            get
            {
                return 10000;
            }
        }

        public override NSColor IssuesColour
        {
            get { return ColorHelper.AMBER_COLOR; }
        }

        long _scanCount;
        public long ScanCount
        {
            get
            {
                return _scanCount;
            }
            private set
            {
                // Unchanged values raise nothing; ScannedCount is raised as well because it just
                // forwards this value.
                if (Equals(_scanCount, value)) return;

                _scanCount = value;
                OnPropertyChanged(nameof(ScannedCount));
                OnPropertyChanged(nameof(ScanCount));
            }
        }

        public override long? ScannedCount
        {
            get
            {
                return ScanCount;
            }
        }

        #endregion

        #region Functions ------------------------------------------------------------

        /// <summary>
        /// Set only by a scan that completes without abort and cleared by AbortScan;
        /// PushResultsView reads it with no null check.
        /// </summary>
        private Dictionary<JunkShredderGroup, GroupedJunkShredderItem> ResultItems;

        public override void AbortScan()
        {
            ResultItems = null;
            ScanCount = 0;

            base.AbortScan();
        }

		protected override void OnProgressPercentUpdated()
        {
	        base.OnProgressPercentUpdated();
	        // Once IsComplete is true, progress is pinned to 1, so the ring shows full even if the
	        // time estimate stopped short.
	        float pct = IsComplete ? 1 : (float)_progressEstimator.Percent;

	        CircularProgress.Progress = pct;

	        Progress = pct;
        }

        protected override void OnScanComplete(bool scanAborted)
        {
            // An aborted scan leaves ResultItems as it was, which is null after AbortScan.
            if (!scanAborted)
            {
                ResultItems = ScannerConcrete.Results;
            }

            base.OnScanComplete(scanAborted);
        }

        internal override void PushResultsView()
        {
            var groups = ResultItems.ToList();

            var resultsViewModel = new JunkResultsViewModel(groups.Select(p => p.Value).ToList(), this);
            // The results view works on the same group objects held in ResultItems, so
            // ResultsCount is recomputed from whatever ActionItems leaves in them. A null badge
            // rather than 0 hides the badge when nothing remains.
            resultsViewModel.ItemsModified += delegate
            {
                OnPropertyChanged(nameof(ResultsCount));

                if (ResultsCount > 0)
                {
                    BadgeCount = ResultsCount;
                }
                else
                {
                    BadgeCount = null;
                }
            };

            var resultsVc = new ViewController.ResultListViewController();
            resultsVc.SetViewModel(resultsViewModel);

            PushChild?.Invoke(resultsVc, resultsViewModel);
        }

        #endregion
    }
}
