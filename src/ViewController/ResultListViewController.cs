/*
 * Controller for the result list screen. When the nib wakes, it sets the table row height, binds
 * the view model's list helper and columns to the table, and fills the bottom container with a
 * progress bar. SetViewModel must therefore run before AwakeFromNib. SetViewModel forwards
 * progress title and progress changes to the bar. It also answers a paywall request by blurring
 * the view, adding an overlay and sliding the paywall up. PrepareLayout requests the paywall for
 * trial accounts.
 */
using System;
using AppKit;
using Model.Boost;
using Utilizr.Logging;
using View;
using Utilizr;
using System.Linq;
using Foundation;
using System.ComponentModel;
using CoreGraphics;
using Extensions;
using CyleRia.User;

namespace ViewController
{
    [Register ("ResultListViewController")]
    public class ResultListViewController : NSViewController, Util.IViewControllerDisplayer
    {
        IResultListProvider ViewModel;
        public BoxMaskProgressBar ProgressBar;

        public ResultListViewController (IntPtr handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public ResultListViewController (NSCoder coder) : base(coder)
        {
        }

        public ResultListViewController () : base ("ResultListView", NSBundle.MainBundle)
        {
        }

        [Outlet]
        public NSView BottomProgressBar { get; set; }

        [Outlet]
        public NSTableView TableView { get; set; }

        public void SetViewModel (IResultListProvider model)
        {
            ViewModel = model;
            // Only these two property names update the bar. Each call to SetViewModel attaches
            // another handler.
            ViewModel.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) {
                if (e.PropertyName == "ProgressTitle")
                {
                    ProgressBar.Title = ViewModel.ProgressTitle;
                }
                else if (e.PropertyName == "ActionProgress")
                {
                    ProgressBar.Progress = ViewModel.ActionProgress;
                }
            };

            ViewModel.ShowPaywallView += delegate(object sender, EventArgs e) {
                //blur
                this.View.AddBlurEffect();

                //block events with a view
                var overlay = new UI.TouchBlockView(CGRect.Empty) { WantsLayer = true };
                // The overlay fills the view with a clear background and starts at an alpha of 0
                // so it can fade in with the slide.
                this.View.AddSubview(overlay);
                overlay.Layer.BackgroundColor = NSColor.Clear.CGColor;
                overlay.AlphaValue = 0;
                overlay.BuildConstraint().FillParentAndBuild();
                //show paywall
                var paywall = new PaywallSlideUpViewController();
                paywall.Dismiss += (s, ev) => {
                    HidePaywall(paywall, overlay);
                };

                this.View.AddSubview(paywall.View);
                // The paywall is pinned to full width and to the bottom edge.
                paywall.View.BuildConstraint().H().FillParent().V().BottomSpace().Build();
                paywall.SetViewModel(ViewModel.PaywallVM);

                this.View.LayoutSubtreeIfNeeded();

                // The constraint pinning the paywall's bottom to the view's, held by the view.
                var yConstraint = this.View.Constraints.Where(arg => arg.SecondItem == paywall.View && arg.FirstAttribute == NSLayoutAttribute.Bottom).FirstOrDefault();
                // A constant of minus the height pushes the paywall below the bottom edge, for
                // example −300 for a 300-high paywall. After layout, it is animated to 0 over 0.3
                // seconds, sliding the paywall into view.
                yConstraint.Constant = -paywall.View.Frame.Height;
                this.View.LayoutSubtreeIfNeeded();
                NSAnimationContext.BeginGrouping();
				NSAnimationContext.CurrentContext.Duration = 0.3f;

                overlay.Animator.AlphaValue = 1;
                yConstraint.Animator.Constant = 0;

                NSAnimationContext.EndGrouping();
            };
        }

        void HidePaywall(PaywallSlideUpViewController viewController, UI.TouchBlockView overlay)
        {
            // The view model is notified before the paywall, the overlay and the blur are removed.
            ViewModel.OnHidePaywall();

            viewController.View.RemoveFromSuperview();
            overlay.RemoveFromSuperview();
            this.View.RemoveBlurEffect();
        }

        void Initialize ()
        {
            TableView.RowHeight = 45;
            TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.UniformColumnAutoresizingStyle;
            ViewModel.ListHelper.Bind (TableView, false, ViewModel.LoadColumns());

            ProgressBar = new BoxMaskProgressBar();
            BottomProgressBar.AddSubview (ProgressBar);
            ProgressBar.BuildConstraint().FillParentAndBuild();
            ProgressBar.Title = ViewModel.ProgressTitle;
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            Initialize ();
        }

        public void PrepareLayout ()
        {
            // The paywall is only requested for trial accounts.
            if (Account.Instance.IsTrial)
                ViewModel.ShowPaywall();
        }

        public void PrepareToRemoveLayout()
        {
        }

        /// <summary>
        /// Hides the base View with a cast, which throws if the loaded view is not a
        /// ResultAndPreviewListView.
        /// </summary>
        public new ResultAndPreviewListView View { 
            get { return (ResultAndPreviewListView) base.View; }
        }
    }
}
