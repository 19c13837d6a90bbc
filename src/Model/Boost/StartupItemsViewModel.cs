/*
 * The startup-programs entry of the System Boost menu, supplying fixed titles, icon and colour,
 * and using the shared startup items scanner. When a scan ends without being aborted, the
 * scanner's results are copied into ResultItems, whose setter notifies ScannedCount and
 * ResultsCount; aborting clears them. PushResultsView hands the list to a results view model whose
 * removal callback trims it, re-notifies the counts and updates the badge.
 */
using GetText;
using AppKit;
using Util;
using SystemToolsMac;
using SystemToolsMac.StartupItems;
using System.Collections.Generic;

namespace Model.Boost
{
    public class StartupItemsViewModel : ScanItemViewModel
	{
		public StartupItemsViewModel (PushChildView pushChild) : base (pushChild)
		{
			this.Subtitle = L._ ("Boost your system performance and reboot time");
			this.Title = L._ ("System Boost");
			this.TipMessage = L._ ("The tools within the System Boost manager will help you improve your systems running speed, startup time and overall performance.");
		}

		#region Properties

		/// <summary>
		/// Null before any completed scan, unlike ResultsCount, which falls back to 0.
		/// </summary>
		public override long? ScannedCount {
			get {
				return this.ResultItems?.Count;
			}
		}

		public override string SegmentTitle {
			get {
				return L._ ("Startup Programs");
			}
		}

		public override string Icon {
			get {
				return "circle_progress_icon_startup_programs";
			}
		}

		public override string SmartScanSectionProgressTitle {
			get {
				return L._ ("Scanning startup applications");
			}
		}

		public override NSColor IssuesColour {
			get {
				return ColorHelper.AMBER_COLOR;
			}
		}

		public override string ResultsCountSummary {
			get {
				// Picks singular or plural wording by ResultsCount: 1 gives "1 Issue Found", 3
				// gives "3 Issues Found".
				return L._p ("{0} Issue Found", "{0} Issues Found", ResultsCount, ResultsCount);
			
			}
		}

		public override long ResultsCount {
			get {
				return ResultItems?.Count ?? 0;
			}
		}

		public override long SeverityThreshold {
			get {
				return 100;
			}
		}

		public override MenuType MenuType {
			get { return MenuType.SystemBoost; }
		}

		public override MenuSubType SubMenuType {
			get { return MenuSubType.StartupPrograms; }
		}

		public override AbstractScanner Scanner {
			get {
				return Engine.Mac.Scanners.Instance.StartupItemsScanner;
			}
		}

		public StartupItemsScanner ScannerConcrete {
			get {
				// The cast throws if Scanner is ever something other than a StartupItemsScanner.
				return (StartupItemsScanner)Scanner;
			}
		}

		List<StartupItemsItem> _resultItems;

		List<StartupItemsItem> ResultItems
		{
			get { return _resultItems; }
			set {
				// Assigning the same list reference is ignored, so removals made in place notify
				// nothing from here; the removal callback raises the count notifications itself.
				if (_resultItems == value)
					return;

				_resultItems = value;
				OnPropertyChanged(nameof(ScannedCount));
				OnPropertyChanged(nameof(ResultsCount));
				OnPropertyChanged(nameof(ResultItems));
			}
		}

		#endregion

		protected override void OnScanComplete (bool scanAborted)
		{
			if (!scanAborted) {
				// An aborted scan leaves ResultItems as it was; AbortScan itself sets it to null.
				ResultItems = ScannerConcrete.Results.ToList<StartupItemsItem>();
			}

			base.OnScanComplete (scanAborted);		
		}

		public override void AbortScan ()
		{
			ResultItems = null;
			base.AbortScan ();
		}

		//Abstract method overrides
        internal override void PushResultsView()
		{
			var resultList = new StartupResultsViewModel (this.ResultItems, (obj) => {
				ResultItems.Remove(obj);
				OnPropertyChanged(nameof(ResultsCount));
				OnPropertyChanged(nameof(ScannedCount));
				// The badge shows the remaining count and is cleared with null once the last item
				// goes; removing 1 of 2 leaves a badge of 1.
				this.BadgeCount = this.ResultsCount > 0 ? (long?)this.ResultsCount : null;
			}, this);
            var controller = new ViewController.ResultAndPreviewListViewController (false);
			controller.SetViewModel (resultList);
			// Nothing is shown if no PushChild handler was supplied.
			this.PushChild?.Invoke (controller, resultList);
		}
	}
}
