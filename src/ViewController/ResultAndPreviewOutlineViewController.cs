/*
 * Shows a result list beside a preview pane with a bottom progress bar, and can slide a paywall
 * panel up over them. The outlets come from the nib. AwakeFromNib calls Initialize, which binds
 * the outline view through the view model's ListHelper, styles the preview, creates the progress
 * bar and fills the first preview. SetViewModel routes Preview, ProgressTitle and ActionProgress
 * changes to the preview fields and the progress bar, and answers ShowPaywallView by animating the
 * paywall in. Because Initialize reads the view model, SetViewModel has to run before the nib
 * wakes.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Extensions;
using Foundation;
using Model.Boost;
using UI;
using Util;
using View;

namespace ViewController
{
    [Register("ResultAndPreviewOutlineViewController")]
    public class ResultAndPreviewOutlineViewController : NSViewController, IViewControllerDisplayer
    {
        /// <summary>
        /// Set only by SetViewModel. Initialize, UpdatePreview, HidePaywall and PrepareLayout all
        /// read it.
        /// </summary>
        IPreviewResultListProvider ViewModel;

        [Outlet]
        public NSView BottomProgressBar { get; set; }

        [Outlet]
        public NSView PreviewContainer { get; set; }

        [Outlet]
        public NSOutlineView TableView { get; set; }

        [Outlet]
		public NSView PreviewDividerLeft { get; set; }

        [Outlet]
        public NSView PreviewDividerTop { get; set; }

        [Outlet]
        public NSTextField PreviewTitle { get; set; }

        [Outlet]
        public NSTextField PreviewItemTitle { get; set; }

        [Outlet]
        public NSImageView PreviewItemImage { get; set; }

        [Outlet]
        public NSTextField PreviewItemLine1 { get; set; }

        [Outlet]
        public NSTextField PreviewItemLine2 { get; set; }

        [Outlet]
        public NSTextField PreviewItemLine3 { get; set; }

        [Outlet]
        public NSTextField PreviewItemFooterTitle { get; set; }

        [Outlet]
        public NSTextField PreviewItemFooter { get; set; }

        /// <summary>
        /// Created in Initialize, so it is null until the nib has woken. The ProgressTitle and
        /// ActionProgress handlers write to it.
        /// </summary>
        public BoxMaskProgressBar ProgressBar;

        /// <summary>
        /// Initialize is left to AwakeFromNib, since the outlets and ViewModel are unset at this
        /// point.
        /// </summary>
        public ResultAndPreviewOutlineViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ResultAndPreviewOutlineViewController(NSCoder coder) : base(coder)
        {
        }

        public ResultAndPreviewOutlineViewController() : base("ResultAndPreviewOutlineView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Every call adds another pair of handlers to the given model.
        /// </summary>
        public void SetViewModel(IPreviewResultListProvider model)
        {
            this.ViewModel = model;

            ViewModel.PropertyChanged += (sender, e) =>
            {
                // Only these three property names are handled, and any other change is ignored.
                // The progress cases rely on Initialize having already created ProgressBar.
                switch (e.PropertyName)
                {
                    case nameof(IPreviewResultListProvider.Preview):
                        UpdatePreview();
                        return;
                    case nameof(IPreviewResultListProvider.ProgressTitle):
                        ProgressBar.Title = ViewModel.ProgressTitle;
                        return;
                    case nameof(IPreviewResultListProvider.ActionProgress):
                        ProgressBar.Progress = ViewModel.ActionProgress;
                        return;
                }
            };

            // Blurs the content and lays a transparent overlay over it to block touches. It then
            // adds the paywall panel pinned to the bottom and slides the panel in while the
            // overlay fades to full opacity.
            ViewModel.ShowPaywallView += (sender, e) =>
            {
                View.AddBlurEffect();

                var overlay = new TouchBlockView(CGRect.Empty)
                {
                    WantsLayer = true
                };
                View.AddSubview(overlay);
                overlay.Layer.BackgroundColor = NSColor.Clear.CGColor;
                overlay.AlphaValue = 0;
                overlay.BuildConstraint().FillParentAndBuild();
                var paywall = new PaywallSlideUpViewController();

                // Dismiss tears down the panel, overlay and blur through HidePaywall, which also
                // tells the view model.
                paywall.Dismiss += (s, ev) =>
                {
                    HidePaywall(paywall, overlay);
                };

                View.AddSubview(paywall.View);
                paywall.View.BuildConstraint().H().FillParent(0).V().BottomSpace(0).Build();
                paywall.SetViewModel(ViewModel.PaywallVM);

                // Layout runs first so the panel's Frame.Height is known before it is used as the
                // offset.
                View.LayoutSubtreeIfNeeded();
                // Picks the constraint created by BottomSpace(0) above, whose second item is the
                // paywall view.
                var c = View.Constraints.Where(x => x.SecondItem == paywall.View && x.FirstAttribute == NSLayoutAttribute.Bottom).FirstOrDefault();
                // This takes the constraint pinning the paywall's bottom to the view's. The
                // negative height puts the panel just below the visible area, for example -240 for
                // a 240-point panel.
                c.Constant = -paywall.View.Frame.Height;

                // Applies the off-screen start position, so the animation below starts from it
                // instead of the pinned position.
                View.LayoutSubtreeIfNeeded();

                // Over 0.3 seconds the overlay fades from alpha 0 to 1 and the bottom constant
                // moves from minus the height to 0, sliding the panel up into view.
                NSAnimationContext.BeginGrouping();
                NSAnimationContext.CurrentContext.Duration = 0.3f;
                overlay.Animator.AlphaValue = 1;
                c.Animator.Constant = 0;
                NSAnimationContext.EndGrouping();
            };
        }

        void UpdatePreview()
        {
            // When ViewModel or Preview is null, every preview field is cleared instead. Null text
            // lines are shown as empty strings.
            if (ViewModel?.Preview != null)
            {
                // The title becomes a centred attributed string in the label's own font.
                PreviewItemTitle.AttributedStringValue = ViewModel.Preview.Title?.ToAttributedString(PreviewItemTitle.Font, NSTextAlignment.Center);
                PreviewItemImage.Image = ViewModel.Preview.Icon;
                PreviewItemLine1.StringValue = ViewModel.Preview.Line1 ?? string.Empty;
                PreviewItemLine2.StringValue = ViewModel.Preview.Line2 ?? string.Empty;
                PreviewItemLine3.StringValue = ViewModel.Preview.Line3 ?? string.Empty;
                PreviewItemFooterTitle.StringValue = ViewModel.Preview.FooterTitle ?? string.Empty;
                PreviewItemFooter.StringValue = ViewModel.Preview.Footer ?? string.Empty;
            }
            else
            {
                ResetPreview();
            }
        }

        void HidePaywall(PaywallSlideUpViewController viewController, TouchBlockView overlay)
        {
            // The view model is told first. The views added for the paywall are then removed in
            // the reverse of the order they appeared: panel, overlay, then blur.
            ViewModel.OnHidePaywall();
            viewController.View.RemoveFromSuperview();
            overlay.RemoveFromSuperview();
            this.View.RemoveBlurEffect();
        }

        void Initialize()
        {
            // Called from AwakeFromNib only, so the progress bar is added and the table bound once.
            TableView.RowHeight = 45;
            TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
            ViewModel.ListHelper.Bind(TableView, false, ViewModel.LoadColumns());

            PreviewDividerTop.Layer.BackgroundColor = ColorHelper.DIVIDER_COLOR.CGColor;
            PreviewDividerLeft.Layer.BackgroundColor = ColorHelper.DIVIDER_COLOR.CGColor;

            PreviewTitle.Font = NSFont.BoldSystemFontOfSize(12.5f);
            PreviewTitle.StringValue = GetText.L._("Preview");

            PreviewItemTitle.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
            PreviewItemLine1.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
            PreviewItemLine2.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
            PreviewItemLine3.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
            PreviewItemFooter.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;

            PreviewItemFooterTitle.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
            // Keeps the nib's point size and only switches the font to bold.
            PreviewItemFooterTitle.Font = NSFont.BoldSystemFontOfSize(PreviewItemFooterTitle.Font.PointSize);

            ProgressBar = new BoxMaskProgressBar();
            BottomProgressBar.AddSubview(ProgressBar);
            ProgressBar.BuildConstraint().FillParentAndBuild();

            // Seeded here because the PropertyChanged handler only reacts to later title changes.
            ProgressBar.Title = ViewModel.ProgressTitle;

            // Shows any preview the model already holds, or clears the fields.
            UpdatePreview();
        }

        void ResetPreview()
        {
            PreviewItemTitle.StringValue = string.Empty;
            PreviewItemImage.Image = null;
            PreviewItemLine1.StringValue = string.Empty;
            PreviewItemLine2.StringValue = string.Empty;
            PreviewItemLine3.StringValue = string.Empty;
            PreviewItemFooter.StringValue = string.Empty;
            PreviewItemFooterTitle.StringValue = string.Empty;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            Initialize();
        }

        public void PrepareLayout()
        {
            // Only trial accounts call ShowPaywall. The panel itself is built in the
            // ShowPaywallView handler attached in SetViewModel.
            if (Utilizr.Loadable<CyleRia.User.Account>.Instance.IsTrial)
            {
                ViewModel.ShowPaywall ();
            }
        }

        public void PrepareToRemoveLayout() { }

        /// <summary>
        /// Hides the base View with a typed cast, which throws InvalidCastException if the loaded
        /// view is not a ResultAndPreviewListView.
        /// </summary>
        public new ResultAndPreviewListView View
        {
            get { return (ResultAndPreviewListView)base.View; }
        }
    }
}
