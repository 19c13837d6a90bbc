/*
 * Drives a slide-up paywall panel from a PaywallViewModel. SetViewModel subscribes to the model's
 * change notifications, and UpdateViewModel copies every model property onto the outlets,
 * including four mini rings whose colour follows their own value. Initialize runs from
 * AwakeFromNib, so the outlets are connected before it styles them and wires two dismissal paths:
 * a click on the top bar and an account-data update reporting a non-trial account. Both paths
 * raise Dismiss for the owner to handle, and PrepareLayout refreshes the outlets again when the
 * displayer interface asks for layout.
 */
using System;
using Foundation;
using AppKit;
using Utilizr;
using Util;
using CoreGraphics;
using View;
using Engine.Mac;
using CyleRia.User;
using System.ComponentModel;

namespace ViewController
{
    [Register ("PaywallSlideUpViewController")]
    public partial class PaywallSlideUpViewController : NSViewController, Util.IViewControllerDisplayer
    {
        /// <summary>
        /// Raised with null EventArgs from the top-bar click and from the non-trial account check;
        /// both raisers return quietly when no handler is attached.
        /// </summary>
        public event EventHandler Dismiss;
        /// <summary>
        /// Stays null until SetViewModel supplies a model; UpdateViewModel does nothing while it is
        /// null.
        /// </summary>
        private PaywallViewModel ViewModel;

        #region Constructors
        
        // Called when created from unmanaged code
        public PaywallSlideUpViewController (IntPtr handle) : base (handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public PaywallSlideUpViewController (NSCoder coder) : base (coder)
        {
        }
        
        // Call to load from the XIB/NIB file
        public PaywallSlideUpViewController () : base ("PaywallSlideUpView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Outlets

        [Outlet]
        public NSTextField TitleLabel { get; set; }

        [Outlet]
        public NSTextField Subtitle { get; set; }

        [Outlet]
        public NSTextField Comment { get; set; }

        [Outlet]
        public NSButton TopPoint { get; set; }

        [Outlet]
        public NSButton MiddlePoint { get; set; }

        [Outlet]
        public NSButton BottomPoint { get; set; }

        [Outlet]
        public RainbowGauge Gauge { get; set; }

        [Outlet]
        public NSTextField GaugeLeftLabel { get; set; }

        [Outlet]
        public NSTextField GaugeRightLabel { get; set; }

        [Outlet]
        public NSView DonutsContainer { get; set; }

        [Outlet]
        public MiniCircularProgressView MiniProgress1 { get; set; }

        [Outlet]
        public MiniCircularProgressView MiniProgress2 { get; set; }

        [Outlet]
        public MiniCircularProgressView MiniProgress3 { get; set; }

        [Outlet]
        public MiniCircularProgressView MiniProgress4 { get; set; }

        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            Initialize();
        }


        /// <summary>
        /// Prepare for the part of the view
        /// </summary>
        /// <param name="viewModel"></param>
        public void SetViewModel(PaywallViewModel viewModel)
        {
            // Every call attaches another handler to the given model and none is detached here, so
            // a model passed twice refreshes the outlets twice for each change.
            this.ViewModel = viewModel;

            if(this.ViewModel == null)
                return;
            
            // Any property change, whatever its name, triggers a full refresh of every outlet
            // rather than of the one affected.
            this.ViewModel.PropertyChanged+= (object sender, PropertyChangedEventArgs e) => UpdateViewModel();
            this.UpdateViewModel();
        }


        /// <summary>
        /// Writes every outlet in one pass, so the outlets must already be connected, which holds
        /// once AwakeFromNib has run.
        /// </summary>
        private void UpdateViewModel()
        {
            if(this.ViewModel == null)
                return;
            
            Gauge.WarningLevel = ViewModel.GaugeState;
            GaugeLeftLabel.StringValue = ViewModel.GaugeOk;
            GaugeRightLabel.StringValue = ViewModel.GaugeDanger;
            TitleLabel.StringValue = ViewModel.Title;
            Subtitle.StringValue = ViewModel.Subtitle;
            Comment.AttributedStringValue = ViewModel.Comment;
            TopPoint.Title = "   " + ViewModel.Bullet1;
            MiddlePoint.Title = "   " + ViewModel.Bullet2;
            BottomPoint.Title = "   " + ViewModel.Bullet3;

            MiniProgress1.Title.StringValue = ViewModel.AVProgressTitle;
            MiniProgress2.Title.StringValue = ViewModel.BoostProgressTitle;
            MiniProgress3.Title.StringValue = ViewModel.CleanerProgressTitle;
            MiniProgress4.Title.StringValue = ViewModel.SecurityProgressTitle;

            MiniProgress1.Content.StringValue = ViewModel.AVProgressValue;
            MiniProgress2.Content.StringValue = ViewModel.BoostProgressValue;
            MiniProgress3.Content.StringValue = ViewModel.CleanerProgressValue;
            MiniProgress4.Content.StringValue = ViewModel.SecurityProgressValue;

            MiniProgress1.Progress.Value = ViewModel.AVProgressAmount;
            MiniProgress2.Progress.Value = ViewModel.BoostProgressAmount;
            MiniProgress3.Progress.Value = ViewModel.CleanerProgressAmount;
            MiniProgress4.Progress.Value = ViewModel.SecurityProgressAmount;

            // The colours are applied after the values because SetColorForChart reads
            // Progress.Value back from each ring.
            SetColorForChart(MiniProgress1.Progress);
            SetColorForChart(MiniProgress2.Progress);
            SetColorForChart(MiniProgress3.Progress);
            SetColorForChart(MiniProgress4.Progress);
        }

        private static void SetColorForChart(CircularProgressView view)
        {
            // Maps the ring's current value through WarningStateExtensions.ToState and then to
            // that state's colour; PaywallViewModel uses the same ToState mapping for the gauge
            // state.
            view.LineColor = WarningStateExtensions.Color(WarningStateExtensions.ToState(view.Value));
        }


        private void Initialize()
        {
            // The typed View getter casts the root view, so the nib's root view must be a
            // PaywallSlideUpView.
            View.WantsLayer = true;
            View.Layer.BackgroundColor = NSColor.Clear.FromHex("#edebeb", 1).CGColor;

            TopBar.WantsLayer = true;
            TopBar.Layer.BackgroundColor = NSColor.Clear.FromHex("#d5d5d5", 1).CGColor;

            TitleLabel.TextColor = ColorHelper.RED_COLOR;
            TitleLabel.Font = NSFont.BoldSystemFontOfSize(16);
            Subtitle.Font = NSFont.BoldSystemFontOfSize(14);
            Comment.Font = NSFont.SystemFontOfSize(PaywallViewModel.CommentFontSize);
            TopPoint.Font = NSFont.BoldSystemFontOfSize(12);
            MiddlePoint.Font = NSFont.BoldSystemFontOfSize(12);
            BottomPoint.Font = NSFont.BoldSystemFontOfSize(12);

            GaugeLeftLabel.Alignment = NSTextAlignment.Center;
            GaugeRightLabel.Alignment = NSTextAlignment.Center;

            GaugeLeftLabel.Font = NSFont.SystemFontOfSize(10);
            GaugeRightLabel.Font = NSFont.SystemFontOfSize(10);
            
            GaugeLeftLabel.TextColor = ColorHelper.GREEN_COLOR;
            GaugeRightLabel.TextColor = ColorHelper.RED_COLOR;
            

            // A top-bar click only asks the owner to dismiss; this controller does not remove its
            // own view.
            this.TopBar.Clicked += (object sender, EventArgs e) =>
                {
                    if(Dismiss == null)
                        return;
                    
                    Dismiss(this, null);
                };


            // Subscribes to app-wide account updates: once the account is no longer a trial the
            // panel asks to be dismissed. InvokeOnMainThread moves the raise onto the main thread
            // so handlers can touch views whatever thread raised AccountDataUpdated.
            Engine.Mac.SSApp.AppState.AccountDataUpdated += (object sender, EventArgs e) =>
            {
                if(Account.Instance.IsTrial)
                    return;
                
                InvokeOnMainThread(() =>
                    {
                        if(Dismiss == null)
                            return;

                        Dismiss(this, null);
                    });
            };
        }

        #region IViewControllerDisplayer implementation

        /// <summary>
        /// Refreshes the outlets from the current model before display; this is a no-op until
        /// SetViewModel has supplied one.
        /// </summary>
        public void PrepareLayout()
        {
            UpdateViewModel();
        }

        /// <summary>
        /// Nothing is torn down here: the handlers added in Initialize and SetViewModel stay
        /// attached after removal.
        /// </summary>
        public void PrepareToRemoveLayout()
        {
        }

        #endregion


        /// <summary>
        /// Hides NSViewController.View with a typed accessor; the unchecked cast throws
        /// InvalidCastException if the loaded view is of another type.
        /// </summary>
        public new PaywallSlideUpView View
        {
            get { return (PaywallSlideUpView)base.View; }
        }
    }
}
