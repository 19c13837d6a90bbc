/*
 * Builds the lower part of a section screen and keeps it in step with a SectionViewModel.
 * PrepareLayout creates the views in code: a bottom panel holding a segmented progress bar and a
 * title, a circular progress tracker above it, a divider, and a hidden container for a severity
 * results table. Initialize runs from AwakeFromNib and subscribes to the model's property changes
 * and to its paywall request. The paywall request blurs the view, covers it with an overlay and
 * slides a paywall in from the bottom. Dismissing the paywall notifies the model and removes what
 * was added.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using View;
using Util;
using Model.Boost;
using CoreGraphics;
using Extensions;
using CoreAnimation;
using Engine.Mac;
using UI;

namespace ViewController {
	[Register ("GenericViewController")]
	public class GenericViewController : NSViewController, IViewControllerDisplayer {

		#region Vars
		private SectionViewModel ViewModel;
		private CircularProgressTrackerView ProgressView;
		private SegmentedProgressBar SegmentedProgress;
		private NSTextField ProgressTitle;
		private NSView BottomPanel;
		/// <summary>
		/// Sized to the bottom panel's height. It takes the panel's place while results are shown.
		/// </summary>
		private NSView SeverityPanelContainer;

		public const float SidePadding = 50f;
		public const float BottomPanelHeight = 98f;
		#endregion

		#region Constructors
		public GenericViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public GenericViewController (NSCoder coder) : base (coder)
		{

		}

		/// <summary>
		/// ViewModel is set only here, and Initialize dereferences it.
		/// </summary>
		public GenericViewController (SectionViewModel model) : base ("GenericView", NSBundle.MainBundle)
		{
			ViewModel = model;
		}
		#endregion

		#region Properties
		new public GenericView View {
			get { return (GenericView)base.View; }
		}
		#endregion

		#region Override Methods
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Initialize ();
		}
		#endregion

		#region Hepler Methods
		private void Initialize ()
		{
			// Only ProgressTitle is checked for null. The segment and item handlers assume that
			// PrepareLayout has already created the progress views.
			ViewModel.PropertyChanged += (sender, e) => {
				if(e.PropertyName == "ProgressTitle" && (ProgressTitle != null)) {
					ProgressTitle.AttributedStringValue = ViewModel.ProgressTitle.ToAttributedString(ProgressTitle.Font, ProgressTitle.Alignment);
				}
				else if(e.PropertyName == "ResultsSummary") {
					if(ViewModel.ShowSeverityResult && ViewModel.ResultsSummary != null) {
						ShowResultsList();
					}
					else {
						HideResultsList();
					}
				}
				else if(e.PropertyName == "ProgressSegments") {
					SegmentedProgress.SetComponents(ViewModel.ProgressSegments.ToArray());
				}
				else if(e.PropertyName == "ProgressItems") {
					ProgressView.SetModel(ViewModel.ProgressItems.ToArray());
				}
			};

			ViewModel.ShowPaywallView += (sender, e) => {
				View.AddBlurEffect();

				// The overlay fills the view and starts fully transparent. It is faded to alpha 1
				// alongside the slide.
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

				// Layout must run first so that paywall.View.Frame.Height holds a real height when
				// the offset below reads it.
				View.LayoutSubtreeIfNeeded();

				// Animates the constraint that pins the paywall's bottom to the view's, which the
				// view holds.
				var c = View.Constraints.Where(arg => arg.SecondItem == paywall.View && arg.FirstAttribute == NSLayoutAttribute.Bottom).FirstOrDefault();

				// Offsets the pinned bottom edge by the paywall's full height (for example -300
				// for a 300-point paywall) as the start of a slide that ends at 0. The next layout
				// pass applies that start position.
				c.Constant = -paywall.View.Frame.Height;

				View.LayoutSubtreeIfNeeded();

				// Grouping makes the fade and the constraint change animate together over 0.3
				// seconds.
				NSAnimationContext.BeginGrouping ();

				NSAnimationContext.CurrentContext.Duration = 0.3f;
				overlay.Animator.AlphaValue = 1;
				c.Animator.Constant = 0;

				NSAnimationContext.EndGrouping ();
			};
		}

		/// <summary>
		/// Notifies the model first, then removes the paywall view, the overlay and the blur that
		/// the ShowPaywallView handler added.
		/// </summary>
		private void HidePaywall(PaywallSlideUpViewController viewController, TouchBlockView overlay) {
			ViewModel.OnHidePaywall ();

			viewController.View.RemoveFromSuperview ();
			overlay.RemoveFromSuperview ();

			View.RemoveBlurEffect();
		}
		#endregion


		#region Public Methods
		public void PrepareLayout ()
		{
			View.WantsLayer = true;

			// add bottom panel
			var bottomPanel = new NSView () { WantsLayer = true };
			View.AddSubview (bottomPanel);
			BottomPanel = bottomPanel;
			// This panel's height constraint is the one ShowResultsList and HideResultsList later
			// switch between 180 and BottomPanelHeight.
			bottomPanel.BuildConstraint ().H ().FillParent (0).V ().Height (BottomPanelHeight).BottomSpace (0).Build ();

			// add progress bar
			SegmentedProgress = new SegmentedProgressBar ();
			bottomPanel.AddSubview (SegmentedProgress);
			SegmentedProgress.BuildConstraint()
							 .H().FillParent (SidePadding)
							 .V().Height (30)
							 .BottomSpace (22)
							 .Build ();
			SegmentedProgress.SetComponents (ViewModel.ProgressSegments.ToArray ());

			// add circular progress tracker
			ProgressView = new CircularProgressTrackerView ();
			View.AddSubview (ProgressView);
			// The tracker runs from the top of the view to 15 points above the bottom panel, so it
			// shrinks when the panel grows.
			ProgressView.BuildConstraint ().H ().FillParent (SidePadding).V().TopSpace(0)
				.BottomSpace(15, bottomPanel).Build();
			ProgressView.SetModel (ViewModel.ProgressItems.ToArray ());

				//divider
			var divider = new NSBox {
				BoxType = NSBoxType.Separator,
			};
			View.AddSubview (divider);
			divider.BuildConstraint ().H ().FillParent (0).V ().Height (1).BottomSpace (0, bottomPanel).Build ();

			// add progress title
			ProgressTitle = new NSTextField {Bordered = false, Alignment = NSTextAlignment.Center, Editable = false};
			bottomPanel.AddSubview (ProgressTitle);
			ProgressTitle.BuildConstraint ().H ().FillParent (20).V().TopSpace(20).Height(20).Build();
			ProgressTitle.AttributedStringValue = ViewModel.ProgressTitle.ToAttributedString (ProgressTitle.Font, ProgressTitle.Alignment);
			ProgressTitle.SizeToFit ();

			// add severity cards
			SeverityPanelContainer = new NSView() { WantsLayer = true };
			SeverityPanelContainer.Layer.BackgroundColor = NSColor.Green.CGColor;
			SeverityPanelContainer.Hidden = true;
			View.AddSubview (SeverityPanelContainer);
			SeverityPanelContainer.BuildConstraint().H().FillParent(0).V().BottomSpace(0).Build();

			// Ties the container's height to the panel's. Raising the panel to 180 therefore also
			// sizes the severity table, even while the panel itself is hidden.
			View.AddConstraint (NSLayoutConstraint.Create (
				SeverityPanelContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, bottomPanel, NSLayoutAttribute.Height, 1, 0));

			// Uses the same rule as the ResultsSummary handler: results show only when the model
			// allows it and a summary exists.
			if (ViewModel.ShowSeverityResult && ViewModel.ResultsSummary != null) {
				ShowResultsList ();
			} else {
				HideResultsList ();
			}
		}

		private void HideResultsList() {
			BottomPanel.Hidden = false;
			var height = BottomPanel.GetHeightConstraint ();
			height.Constant = BottomPanelHeight;
			// Drops the severity view added by ShowResultsList before the container is hidden.
			SeverityPanelContainer.RemoveAllSubviews ();
			SeverityPanelContainer.Hidden = true;
		}

		private void ShowResultsList() {
			BottomPanel.Hidden = true;
			var height = BottomPanel.GetHeightConstraint ();
			height.Constant = 180;
			// A new controller is created on each call, and its view fills the container.
			var severityVC = new SeverityTableViewController ();
			SeverityPanelContainer.AddSubview (severityVC.View);
			severityVC.View.BuildConstraint ().FillParentAndBuild ();
			severityVC.SetViewModel (ViewModel.ResultsSummary);
			SeverityPanelContainer.Hidden = false;
		}

		public void PrepareToRemoveLayout ()
		{
		}
		#endregion
	}
}
