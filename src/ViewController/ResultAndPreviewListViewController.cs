/*
 * Shows a result list beside a preview pane, with a progress bar below, driven by an
 * IPreviewResultListProvider. The view comes from one of two nibs, chosen by the outline flag.
 * Initialize styles the outlets, binds the model's list helper to the table with the model's
 * columns, and adds a BoxMaskProgressBar to the bottom container. Because Initialize reads
 * ViewModel, SetViewModel must run before the view loads. SetViewModel subscribes to property
 * changes that refresh the preview and the progress bar. On PrepareLayout, a trial account makes
 * the model request its paywall, which this controller shows as a blurred, overlaid slide-up
 * sheet.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Engine.Mac;
using Extensions;
using Foundation;
using Util;
using View;
using Model.Boost;
using Utilizr;
using UI;
using CyleRia.User;
namespace ViewController {
	[Register ("ResultAndPreviewListView")]
	public class ResultAndPreviewListView : NSView {
		public ResultAndPreviewListView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ResultAndPreviewListView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		private void Initialize() {
		}
	}

	[Register ("ResultAndPreviewListViewController")]
	public class ResultAndPreviewListViewController : NSViewController, IViewControllerDisplayer {
		IPreviewResultListProvider ViewModel;
		/// <summary>
		/// Created in Initialize. The ProgressTitle and ActionProgress handlers assume it already
		/// exists.
		/// </summary>
		public BoxMaskProgressBar ProgressBar;

		public ResultAndPreviewListViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ResultAndPreviewListViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// The outline flag only picks the nib name. Both nibs are loaded from the main bundle.
		/// </summary>
		public ResultAndPreviewListViewController(bool outline = false) : base(outline ? "ResultAndPreviewOutlineView" : "ResultAndPreviewListView", NSBundle.MainBundle)
		{
			
		}

		[Outlet] public NSView BottomProgressBar { get; set; }
		[Outlet] public NSView PreviewContainer { get; set; }
		[Outlet] public NSTableView TableView { get; set; }
		[Outlet] public NSView PreviewDividerLeft { get; set; }
		[Outlet] public NSView PreviewDividerTop { get; set; }
		[Outlet] public NSTextField PreviewTitle { get; set; }
		[Outlet] public NSTextField PreviewItemTitle { get; set; }
		[Outlet] public NSImageView PreviewItemImage { get; set; }
		[Outlet] public NSTextField PreviewItemLine1 { get; set; }
		[Outlet] public NSTextField PreviewItemLine2 { get; set; }
		[Outlet] public NSTextField PreviewItemLine3 { get; set; }
		[Outlet] public NSTextField PreviewItemFooterTitle { get; set; }
		[Outlet] public NSTextField PreviewItemFooter { get; set; }

		public void SetViewModel(IPreviewResultListProvider model) {
			ViewModel = model;
			// Property names are compared as plain strings, so they must match exactly what the
			// model raises.
			ViewModel.PropertyChanged += (sender, e) => {
				if(e.PropertyName == "Preview") {
					UpdatePreview ();
				} else if(e.PropertyName == "ProgressTitle") {
					ProgressBar.Title = ViewModel.ProgressTitle;
				} else if(e.PropertyName == "ActionProgress") {
					ProgressBar.Progress = ViewModel.ActionProgress;
				}
			};

			ViewModel.ShowPaywallView += ShowPaywallView;
		}

		private void ShowPaywallView(object sender, EventArgs e) {
			View.AddBlurEffect();

			var overlay = new TouchBlockView(CGRect.Empty) {
				WantsLayer = true,
			};
			View.AddSubview(overlay);
			overlay.Layer.BackgroundColor = NSColor.Clear.CGColor;
			overlay.AlphaValue = 0;
			overlay.BuildConstraint().FillParentAndBuild();

			var paywall = new PaywallSlideUpViewController();
			paywall.Dismiss += (s,ev) => {
				HidePaywall(paywall, overlay);
			};

			View.AddSubview(paywall.View);
			paywall.View.BuildConstraint().H().FillParent().V().BottomSpace().Build();

			paywall.SetViewModel(ViewModel.PaywallVM);

			View.LayoutSubtreeIfNeeded();

			// Animates the constraint that pins the paywall's bottom to the view's, which the view
			// holds.
			var c = View.Constraints.Where(arg => arg.SecondItem == paywall.View && arg.FirstAttribute == NSLayoutAttribute.Bottom).FirstOrDefault();

			// Starts the paywall's bottom edge offset by its own height, for example -300 for a
			// 300-point paywall. The grouped animation below then moves it back to 0 over 0.3
			// seconds.
			c.Constant = -paywall.View.Frame.Height;

			View.LayoutSubtreeIfNeeded();

			NSAnimationContext.BeginGrouping ();

			NSAnimationContext.CurrentContext.Duration = 0.3f;
			overlay.Animator.AlphaValue = 1;
			c.Animator.Constant = 0;

			NSAnimationContext.EndGrouping ();
		}

		private void UpdatePreview() {
			// A missing model or a null Preview clears every preview field instead.
			if (ViewModel?.Preview != null) {
				// Title goes through ?., so a null title yields null here. The text lines below
				// fall back to empty strings.
				PreviewItemTitle.AttributedStringValue = ViewModel.Preview.Title?.ToAttributedString (PreviewItemTitle.Font, NSTextAlignment.Center);
				PreviewItemImage.Image = ViewModel.Preview.Icon;
				PreviewItemLine1.StringValue = ViewModel.Preview.Line1 ?? string.Empty;
				PreviewItemLine2.StringValue = ViewModel.Preview.Line2 ?? string.Empty;
				PreviewItemLine3.StringValue = ViewModel.Preview.Line3 ?? string.Empty;
				PreviewItemFooterTitle.StringValue = ViewModel.Preview.FooterTitle ?? string.Empty;
				PreviewItemFooter.StringValue = ViewModel.Preview.Footer ?? string.Empty;
			} else {
				ResetPreview ();
			}
		}

		private void HidePaywall(PaywallSlideUpViewController viewController, TouchBlockView overlay) {
			ViewModel.OnHidePaywall ();

			viewController.View.RemoveFromSuperview ();
			overlay.RemoveFromSuperview ();

			View.RemoveBlurEffect();
		}

		/// <summary>
		/// Runs from AwakeFromNib, once the outlets are connected. It uses ViewModel too, so
		/// SetViewModel must come before the view is loaded.
		/// </summary>
		private void Initialize ()
		{
            TableView.RowHeight = 45;
			TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
			// Gives the table to the model's list helper, together with the model's columns and no
			// header top line.
			ViewModel.ListHelper.Bind (TableView, false, ViewModel.LoadColumns ());
			
			PreviewDividerTop.Layer.BackgroundColor = ColorHelper.DIVIDER_COLOR.CGColor;
			PreviewDividerLeft.Layer.BackgroundColor = ColorHelper.DIVIDER_COLOR.CGColor;
			PreviewTitle.Font = NSFont.BoldSystemFontOfSize (12.5f);
			PreviewTitle.StringValue = GetText.L._ ("Preview");

			PreviewItemTitle.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
			PreviewItemLine1.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
			PreviewItemLine2.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
			PreviewItemLine3.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
			PreviewItemFooter.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
			PreviewItemFooterTitle.TextColor = ColorHelper.DARK_GREY_TEXT_COLOR;
			// Keeps the nib's point size and switches only the weight to bold.
			PreviewItemFooterTitle.Font = NSFont.BoldSystemFontOfSize (PreviewItemFooterTitle.Font.PointSize);

			ProgressBar = new BoxMaskProgressBar ();
			BottomProgressBar.AddSubview (ProgressBar);
			ProgressBar.BuildConstraint ().FillParentAndBuild ();
			ProgressBar.Title = ViewModel.ProgressTitle;

			// Fills or clears the preview once here, because the Preview handler only reacts to
			// later changes.
			UpdatePreview ();
		}

		private void ResetPreview() {
			PreviewItemTitle.StringValue = String.Empty;
			PreviewItemImage.Image = null;
			PreviewItemLine1.StringValue = String.Empty;
			PreviewItemLine2.StringValue = String.Empty;
			PreviewItemLine3.StringValue = String.Empty;
			PreviewItemFooter.StringValue = String.Empty;
			PreviewItemFooterTitle.StringValue = String.Empty;
		}

		#region IViewControllerDisplayer implementation
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Initialize ();
		}

		public void PrepareLayout ()
		{
			// Only trial accounts trigger the paywall. The controller reacts through the
			// ShowPaywallView handler that SetViewModel attached.
			if (Loadable<Account>.Instance.IsTrial) {
				ViewModel.ShowPaywall ();
			}
		}

		public void PrepareToRemoveLayout ()
		{
		}
		#endregion

		public new ResultAndPreviewListView View {
			get { return (ResultAndPreviewListView)base.View; }
		}
	}
}
