/*
 * Builds the smart scan result screen from a SmartScanResultsViewModel: a centered title, a
 * segmented progress bar, and a container holding a severity table. SetViewModel must be called
 * before PrepareLayout, because PrepareLayout reads ProgressTitle, ProgressSegments and
 * SeverityData from the stored view model and would hit a null model otherwise. Every element is
 * positioned with the fluent BuildConstraint chain, which picks an axis with H() or V() and then
 * sets insets, offsets and heights. The parameterless constructor loads the "SmartScanResultView"
 * nib from the main bundle, and the View property casts the loaded root view to
 * SmartScanResultView.
 */
using System;
using AppKit;
using Extensions;
using Foundation;
using Util;
using View;

namespace GUI.Mac
{
    [Register("SmartScanResultViewController")]
    public class SmartScanResultViewController : NSViewController, IViewControllerDisplayer
    {
        private SmartScanResultsViewModel _viewModel;
        private SegmentedProgressBar _segmentedProgress;
        private NSTextField _progressTitle;
        private NSView _severityPanelContainer;

        /// <summary>
        /// Used both as the progress bar's left and right inset and as its offset from the top.
        /// </summary>
        public const int SidePadding = 50;
        public const int BottomPanelHeight = 98;

        public SmartScanResultViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public SmartScanResultViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        public SmartScanResultViewController () : base ("SmartScanResultView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the nib's
        /// root view is not a SmartScanResultView.
        /// </summary>
        public new SmartScanResultView View
        {
            get
            {
                return (SmartScanResultView)base.View;
            }
        }

        void Initialize ()
        {
        }

        public void SetViewModel(SmartScanResultsViewModel vm)
        {
            _viewModel = vm;
        }

        public void PrepareLayout()
        {
            // Clearing the old subviews first means a repeated call rebuilds the screen instead of
            // stacking a second copy of every element.
            View.RemoveAllSubviews();
            View.WantsLayer = true;

            _progressTitle = new NSTextField { Bordered = false, Alignment = NSTextAlignment.Center };
            View.AddSubview(_progressTitle);

            // Setup horizontal progress title
            _progressTitle
                .BuildConstraint()
                .H()
                .FillParent(20)
                .V()
                .TopSpace(20)
                .Height(20)
                .Build();

            // The attributed title reuses the text field's own default font and alignment, so the
            // field has to exist before the string is built.
            _progressTitle.AttributedStringValue = _viewModel.ProgressTitle.ToAttributedString (_progressTitle.Font, _progressTitle.Alignment);
            _progressTitle.SizeToFit ();

            _segmentedProgress = new SegmentedProgressBar ();
            View.AddSubview(_segmentedProgress);
            _segmentedProgress
                .BuildConstraint ()
                .H ()
                .FillParent (SidePadding)
                .V ()
                .Height (30)
                .TopSpace (SidePadding)
                .Build ();

            _segmentedProgress.SetComponents (_viewModel.ProgressSegments.ToArray ());

            _severityPanelContainer = new NSView { WantsLayer = true };
            View.AddSubview(_severityPanelContainer);
            // A top offset of 120 places the container below the progress bar, which starts 50
            // from the top and is 30 tall, so it ends at 80.
            _severityPanelContainer
                .BuildConstraint ()
                .H ()
                .FillParent (0)
                .V ()
                .FillParent (0)
                .TopSpace (120)
                .Build ();

            // The table controller lives only in this local variable; the container keeps only its
            // view as a subview.
            var results = new ViewController.SeverityTableViewController (); 
            this._severityPanelContainer.AddSubview(results.View);

            results.View
                .BuildConstraint ()
                .H ()
                .FillParent (0)
                .V ()
                .Height (232)
                .TopSpace (0)
                .Build ();

            // Data is bound after the table view is added and constrained.
            results.SetViewModel(_viewModel.SeverityData);
        }

        public void PrepareToRemoveLayout()
        {

        }
    }
}
