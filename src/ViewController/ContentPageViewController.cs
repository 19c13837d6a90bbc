/*
 * A controller shows a BaseContentPageViewModel as a page with a title, a subtitle, a row of
 * action buttons or a tip, an optional busy overlay, and a lightbox. SetContent places a child
 * displayer's view in ContentView and, when given a model, binds it through SetViewModel. Binding
 * renders the page through LoadViewModel and then subscribes to PropertyChanged. Each change is
 * handled on the main thread: IsBusy toggles the overlay, LightBoxViewController swaps the
 * lightbox, and any other property rebuilds the whole page. _progressOverlay holds the one overlay
 * that exists at a time.
 */
using System;
using System.Linq;
using Model;
using AppKit;
using View;
using ObjCRuntime;
using Foundation;
using CoreImage;
using UI;
using CoreGraphics;
using System.ComponentModel;
using Util;
using Extensions;

namespace ViewController
{
    [Register ("ContentPageViewController")]
    public class ContentPageViewController : NSViewController,IViewControllerDisplayer
    {
        private BaseContentPageViewModel _viewModel;
        private NSView _progressOverlay;

        public ContentPageViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public ContentPageViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        /// <summary>
        /// Loads the ContentPageView nib from the main bundle.
        /// </summary>
        public ContentPageViewController (): base ("ContentPageView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        [Outlet]
        AppLightBox lightBox { get; set; }

        [Outlet]
        NSStackView stackView { get; set; }

        /// <summary>
        /// The cast throws if the root view is not a ContentPageView.
        /// </summary>
        public new ContentPageView View {
            get {
                return (ContentPageView)base.View;
            }
        }

        void Initialize ()
        {
            // Reading View here loads the view. The tip text then wraps at the width its field has
            // at this moment.
            View.TipMessage.PreferredMaxLayoutWidth = View.TipMessage.Frame.Width;
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib();
                // Only on Yosemite before El Capitan, the content view's existing constraints are
                // replaced by a horizontal fill-parent rule.
                if (VersionHelper.IsYosemiteOrHigher() && !VersionHelper.IsElCapitanOrHigher())
                {
                    View.ContentView.RemoveConstraints(View.ContentView.Constraints);
                    View.ContentView.BuildConstraint().H().FillParent().Build();
                }
            
        }

        void HandlePropertyChangedEventHandler (object sender, PropertyChangedEventArgs e)
        {
            // Model events can come from any thread, so the work is moved to the main thread
            // before any view is touched.
            InvokeOnMainThread(() =>
                {
                    if (e.PropertyName == "IsBusy")
                    {
                        SetProgress(_viewModel.IsBusy);
                    }
                    else if (e.PropertyName == "LightBoxViewController")
                    {
                        ShowLightBox ();
                    }
                    else
                    {
                        LoadViewModel ();
                    }
                });
        }

        void ShowLightBox()
        {
            // Current content is closed first, so a null LightBoxViewController just hides the
            // lightbox.
            lightBox.CloseCurrentContent ();

            if (_viewModel.LightBoxViewController == null)
            {
                return;
            }

            lightBox.AutoLayout = true;
            lightBox.BuildConstraint().FillParentAndBuild();

            lightBox.SetContent (_viewModel.LightBoxViewController.View);
            _viewModel.LightBoxViewController.BecomeFirstResponder ();
        }

        void SetProgress(bool on)
        {
            if (on)
            {
                // An overlay is made only if none exists and the model wants blocking. A repeated
                // true call does nothing. When BusyShouldBlock is false, no overlay is shown at
                // all.
                if(_progressOverlay == null && _viewModel.BusyShouldBlock)
                {
                    var overlay = new TouchBlockView(CGRect.Empty){ WantsLayer = true };
                    overlay.Layer.BackgroundColor = NSColor.Black.ColorWithAlphaComponent(0.3f).CGColor;
                    View.ContentView.AddSubview(overlay);
                    // The overlay leaves the bottom 24 points uncovered, except for a
                    // SectionViewModel, where it covers the full height.
                    overlay.BuildConstraint().H().FillParent()
                        .V().TopSpace(0).BottomSpace(_viewModel is Model.Boost.SectionViewModel ? 0 : 24)
                        .Build();
                    _progressOverlay = overlay;
                    var indicator = new NSProgressIndicator{ Style = NSProgressIndicatorStyle.Spinning };
                    indicator.StartAnimation (this);
                    overlay.AddSubview(indicator);
                    indicator.BuildConstraint().V().Center().H().Center()
                        .Build();
                    // CIColorControls with inputBrightness 1.0 lightens the spinner so it shows
                    // against the 30% black overlay.
                    var brightnessFilter = CoreImage.CIFilter.FromName ("CIColorControls");
                    brightnessFilter.SetDefaults ();
                    brightnessFilter.SetValueForKey (Foundation.NSNumber.FromFloat (1.0f), new NSString ("inputBrightness"));
                    indicator.ContentFilters = new[] { brightnessFilter };
                }
                
            }
            else if(_progressOverlay != null)
            {
                _progressOverlay.RemoveFromSuperview();
                _progressOverlay = null;
            }
        }

        void LoadViewModel()
        {
            // Null texts become empty strings.
            View.Title.StringValue = _viewModel.Title ?? string.Empty;
            View.Subtitle.StringValue = _viewModel.Subtitle ?? string.Empty;

            // Old buttons are removed first, so a reload does not duplicate them.
            View.ButtonStack.RemoveAllSubviews();
            View.ButtonStack.WantsLayer = true;
            View.ButtonContainer.WantsLayer = true;
            View.ButtonContainer.Layer.BackgroundColor = Style.Color.ParseHex (_viewModel.ButtonPanelBackgroundColor).ToCGColor ();

            var leadingSpacer = new NSView ();
            View.ButtonContainer.AddSubview(leadingSpacer);
            leadingSpacer.BuildConstraint().H().LeadingSpace(0, null)
                .Build();

            // The buttons are chained left to right: each spacer follows the previous button, and
            // each button follows the last spacer. The first button follows leadingSpacer
            // directly. Three buttons give 3×190 + 2×20 = 610 points between the outer spacers.
            NSView lastSpacer = leadingSpacer;
            var skipSpacer = true;
            View.ActionButton lastButton = null;

            foreach (var button in _viewModel.Buttons)
            {
                if (!skipSpacer)
                {
                    var spacer = new NSView ();

                    View.ButtonStack.AddSubview (spacer);
                    spacer.BuildConstraint().H().LeadingSpace(0, lastButton).Width(20)
                        .V().Height(38)
                        .Build();
                    // Required hugging keeps each gap spacer at its 20-point width.
                    spacer.SetContentHuggingPriorityForOrientation((float)NSLayoutPriority.Required, NSLayoutConstraintOrientation.Horizontal);

                    lastSpacer = spacer;
                }

                var myButton = new View.ActionButton (button);

                View.ButtonStack.AddSubview (myButton);
                myButton.BuildConstraint().H().LeadingSpace(0, lastSpacer).Width(190)
                    .V().Height(38).Center()
                    .Build();

                lastButton = myButton;
                skipSpacer = false;
            }

            // display a tip instead
            if (_viewModel.ShowTip && _viewModel.TipMessage != null)
            {
                // The tip replaces the button row only when ShowTip is set and a message exists.
                View.TipIcon.Image = NSImage.ImageNamed (_viewModel.TipIcon);
                View.TipMessage.StringValue = _viewModel.TipMessage;
                View.TipIcon.Hidden = false;
                View.TipMessage.Hidden = false;
                View.ButtonStack.Hidden = true;
            }
            else
            {
                View.TipIcon.Hidden = true;
                View.TipMessage.Hidden = true;
                View.ButtonStack.Hidden = false;
            }

            var trailingSpacer = new NSView ();
            View.ButtonStack.AddSubview(trailingSpacer);
            // The trailing spacer runs from the last button to the trailing edge, and
            // ApplyWidthConstraint relates its width to leadingSpacer.
            trailingSpacer.BuildConstraint().H().LeadingSpace(0, lastButton).TrailingSpace(0, null)
                .Build();
            trailingSpacer.ApplyWidthConstraint (leadingSpacer);

            // The busy state is applied again after the rebuild.
            SetProgress(_viewModel.IsBusy);
        }

        /// <summary>
        /// Unsubscribing from the previous model first stops its events from driving this page. The
        /// new model is rendered before it is subscribed to, and it must not be null.
        /// </summary>
        private void SetViewModel(BaseContentPageViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= HandlePropertyChangedEventHandler;
            }

            _viewModel = viewModel;
            LoadViewModel ();
            
            _viewModel.PropertyChanged += HandlePropertyChangedEventHandler;
        }

        /// <summary>
        /// Required by IViewControllerDisplayer; it does nothing here.
        /// </summary>
        public void PrepareLayout ()
        {
            
        }

        public void PrepareToRemoveLayout ()
        {
            
        }

        public void SetContent (IViewControllerDisplayer view, BaseContentPageViewModel viewModel)
        {
            // The child view gets the content bounds before it is added, and then it is
            // constrained to fill them. Any previous child is removed first. A null viewModel
            // keeps the current binding.
            view.View.Frame = View.ContentView.Bounds;
            View.ContentView.RemoveAllSubviews();
            View.ContentView.AddSubview (view.View);
            view.View.BuildConstraint().FillParentAndBuild();
            view.PrepareLayout ();

            if (viewModel != null)
            {
                SetViewModel(viewModel);
            }
        }

        void ReleaseDesignerOutlets ()
        {
            // Each lightbox and stack outlet is disposed and cleared, so a second call skips it.
            if (lightBox != null) {
                lightBox.Dispose ();
                lightBox = null;
            }

            if (stackView != null) {
                stackView.Dispose ();
                stackView = null;
            }
        }
    }
}
