/*
 * Shared antivirus scan model for the quick and system variants. The constructor subscribes to the
 * subclass's scanner progress events and copies file count and progress onto the main thread.
 * OnScanComplete keeps the results whose paths are not whitelisted, and PushResultsView hands that
 * list to a result view whose removal callback shrinks it and updates the badge.
 */
using System;

using SystemToolsMac;
using Model.Boost;
using System.Collections.Generic;
using System.Linq;
using GetText;
using GUI.Mac;
using Util;
using ixvaZo;
using Engine.Mac;
using Model;

namespace Model.AV
{
	public abstract class AVScanViewModel : ScanItemViewModel
	{
		long _scanCount = 0;
		/// <summary>
		/// Null until a scan completes without being aborted; ResultsCount reads it as 0 in that
		/// case.
		/// </summary>
		List<ScanFileResult> _resultItems;

		public abstract string ResultsSubtitle {  get; }

		public AVScanViewModel(PushChildView pushChild) : base(pushChild)
		{
			Subtitle = L._("Select scan or view quarantined files");
			Title = L._("Antivirus");

			// Scanner is virtual, so this call in the base constructor already gets the subclass's
			// scanner, which must be an AVScanner or the cast throws.
			ScannerConcrete.ScannerProgress += delegate (object sender, AVScannerProgressEventArgs e) {
				// Progress events may arrive off the main thread, so the UI-bound properties are
				// only set inside this main-thread callback.
				InvokeOnMainThread(() => {
					ScanCount = e.FilesScanned;
					CircularProgress.Progress = e.Progress;
					Progress = e.Progress;
					CircularProgress.Subtitle = new AttributedString(L._p("Scanned {0:N0} File", "Scanned {0:N0} Files", e.FilesScanned, e.FilesScanned));
				});
			};
		}

		public override MenuType MenuType {
			get {
				return MenuType.Antivirus;
			}
		}

		public override long? ScannedCount
		{
			get {
				return ScanCount;
			}
		}

		public override long ResultsCount
		{
			get {
				return _resultItems?.Count ?? 0;
			}
		}

		public override long SeverityThreshold
		{
			get {
				return 1;
			}
		}

		public override string SmartScanSectionProgressTitle {
			get {
				return L._("Scanning for threats");
			}
		}

		public override string ResultsCountSummary
		{
			get {
				return L._p("{0} Threat Found", "{0} Threats Found", ResultsCount, ResultsCount);
			}
		}

		public AVScanner ScannerConcrete
		{
			get
			{
				return (AVScanner)Scanner;
			}
		}

		long ScanCount {
			get {
				return _scanCount;
			}

			set {
				if(Equals(_scanCount, value))
					return;

				_scanCount = value;
				OnPropertyChanged(nameof(ScannedCount));
				OnPropertyChanged (nameof (ScanCount));
				OnPropertyChanged (nameof (ScannedCount));
			}
		}

		public override void AbortScan()
		{
			// Stops the scans before clearing results and count, so no late progress is left after
			// the reset.
			Antivirus.Instance.StopAllScans ();
			_resultItems?.Clear();
			ScanCount = 0;

			base.AbortScan();
		}

		protected override void OnScanComplete(bool scanAborted)
		{
			if (!scanAborted) {
				// Example: results for /a and /b with /b whitelisted leave a one-item list, so
				// ResultsCount becomes 1.
				_resultItems = ScannerConcrete.Results.Where (a => !WhiteList.Instance.Items.Contains (a.FilePath)).ToList();
			}

			base.OnScanComplete (scanAborted);
		}

		internal override void PushResultsView ()
		{
			var model = new AVResultViewModel (_resultItems, obj => {
				// Removes the item from the same list the result view was given, then clears the
				// badge once no results remain.
				_resultItems.Remove(obj);
				OnPropertyChanged(nameof(ResultsCount));
				if(ResultsCount > 0)
					BadgeCount = ResultsCount;
				else
					BadgeCount = null;
			}, this);
			model.Title = L._("Your System is at Risk");
			model.Subtitle = ResultsSubtitle;

			var controller = new ViewController.ResultListViewController();
			controller.SetViewModel(model);
			PushChild?.Invoke (controller, model);
		}
	}
}
