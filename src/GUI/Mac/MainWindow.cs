/*
 * Defines the main window and its controller. AwakeFromNib builds the top bar, side menu, update
 * overlay and payment confirmation view, and subscribes to update, window and account events.
 * Pages go into contentView through ReplaceContentView, while login, sign-up, setup, SDK install
 * and payment confirmation screens are shown one at a time in the lightBox overlay. WindowDidLoad
 * picks the first screen: sign-up when logged out, SDK install when the SDK is missing, otherwise
 * the dashboard. Login and registration lead to ShowMain, either directly or after the setup
 * screen waits for the SDK install that ShowLogin and ShowSignUp start.
 */
using System;
using System.Drawing;
using CoreImage;
using AppKit;
using Foundation;
using SharedDesktop.Notifications;
using SharedDesktop.Notifications.EventArgs;
using Utilizr;
using Utilizr.Rest;
using CyleRia.Api.Requests;
using CyleRia.User;
using SharedDesktop.UI;
using SharedDesktop.Website;
using Engine.Mac;
using System.Linq;
using Utilizr.Info;
using CoreGraphics;
using SharedDesktop.Brand;
using Extensions;
using Util;
using System.Collections.Generic;
using ViewController;

namespace GUI.Mac
{
	[Register ("MainWindow")]
	public class MainWindow : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindow (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindow (NSCoder coder) : base (coder)
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

	}

	[Register ("MainWindowController")]
	public partial class MainWindowController : NSWindowController
	{
		#region Constructors

		public MainWindowController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Only this constructor records the shared instance. Instance therefore stays null for
		/// controllers built from a handle or coder, and otherwise holds the most recently created
		/// one.
		/// </summary>
		public MainWindowController () : base ("MainWindow")
		{
			_instance = this;
		}

		#endregion


		// shared instance across the app
		static MainWindowController _instance;
		PaymentConfirmationViewController _paymentConfirmationViewController;
		/// <summary>
		/// Set once the confirmation has been queued, so later upgrades during this controller's
		/// life do not show it again.
		/// </summary>
		bool _paymentConfirmationShown = false;

		public event EventHandler<bool> SettingsVisibilityChanged;

		public static MainWindowController Instance {
			get {
				return _instance;
			}
		}

		public new MainWindow Window
		{
			get {
				return (MainWindow)base.Window;
			}
		}

		public SideMenuViewController SideMenu
		{
			get;
			private set;
		}

		ViewController.SettingsViewController SettingsView;
			
		/// <summary>
		/// Setting true creates the settings view over contentView and lays it out, but only once.
		/// Setting false tears it down. SettingsVisibilityChanged fires on every set, even when
		/// nothing changed.
		/// </summary>
		public bool ShowSettings
		{
			get {
				return SettingsView != null;
			}
			set {
				if (value) {
					if (SettingsView == null) {
						var settings = new ViewController.SettingsViewController ();
						settings.View.WantsLayer = true;
						settings.View.Layer.BackgroundColor = NSColor.White.CGColor;
						contentView.AddSubview (settings.View);
						settings.View.BuildConstraint ().FillParentAndBuild ();

						settings.PrepareLayout ();
						SettingsView = settings;
					}
				} else if (SettingsView != null) {
					SettingsView.PrepareToRemoveLayout ();
					SettingsView.View.RemoveFromSuperview ();
					SettingsView = null;
				}

				if (SettingsVisibilityChanged != null) {
					SettingsVisibilityChanged (this, ShowSettings);
				}
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Window.Title = Config.Instance.BrandDisplayName;
			if (Util.VersionHelper.IsYosemiteOrHigher()) {
				this.Window.TitlebarAppearsTransparent = true;
				this.Window.StyleMask = NSWindowStyle.Closable | NSWindowStyle.Titled | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable | NSWindowStyle.FullSizeContentView;
				this.Window.TitleVisibility = NSWindowTitleVisibility.Hidden;
				this.Window.MovableByWindowBackground = true;
			}

			Window.StandardWindowButton(NSWindowButton.ZoomButton).Hidden = true;

			// Keeps the window object alive after it closes, so AppDelegate can reopen it through
			// the same controller.
			Window.ReleasedWhenClosed = false;

			var top = new ViewController.TopBarViewController();
			top.View.Frame = toolbarView.Bounds;
			toolbarView.AddSubview(top.View);
			top.View.BuildConstraint().FillParentAndBuild();

			toolbarView.Layer.BackgroundColor = NSColor.White.CGColor;
			sideView.Superview.Layer.BackgroundColor = Style.Color.ParseHex(Config.Instance.SideMenuBackground).ToCGColor();
			divider.Layer.BackgroundColor = Style.Color.ParseHex("#c7c7c7").ToCGColor();

			lightBox.AutoLayout = true;
			// Half-transparent black layer that dims the window behind the update box; both stay
			// hidden until ShowUpdater.
			updateOverlay.Layer.BackgroundColor = NSColor.FromDeviceWhite(0.0f, 0.5f).CGColor;
			updateOverlay.Hidden = true;
			updateBox.WantsLayer = true;
			updateBox.Layer.BackgroundColor = NSColor.White.CGColor;
			updateBox.Layer.CornerRadius = 6;
			updateBox.Hidden = true;

			var side = new SideMenuViewController();
			side.View.Frame = sideView.Bounds;
			sideView.AddSubview(side.View);
			side.PrepareLayout();
			SideMenu = side;

			sideView.Layer.BackgroundColor = NSColor.Clear.FromHex(Config.Instance.SideMenuBackground, 1f).CGColor;
			contentView.Layer.BackgroundColor = NSColor.White.CGColor;

			// Payment confirmation view - shown after payment succeeds
			_paymentConfirmationViewController = new PaymentConfirmationViewController();
			// Starts a system scan, selects its menu entry and closes the confirmation overlay.
			_paymentConfirmationViewController.StartSystemScan += (sender, e) => {
				this.SideMenu.SystemScanViewModel.StartScanning();
				Model.Menu.Instance.SafeSelect (Model.MenuSubType.SystemScan, Model.MenuType.Antivirus);
				this.lightBox.CloseCurrentContent();
			};

			// Update manager set up
			SSApp.AppState.UpdateManager.UpdateStatusChanged += (sender, e) => {
				// Labels and progress are changed on the main thread whatever thread raised the
				// event.
				InvokeOnMainThread(() => {
					updateSubtitle.StringValue = e.Status;
					updateProgressBar.Progress = (float)e.Progress;
				});
			};

			SSApp.AppState.UpdateManager.UpdatedSuccessfully += (sender, valid) => {
				InvokeOnMainThread (() =>
				{
					var alert = new NSAlert();
					alert.MessageText = GetText.L._("{0} was updated successfully", Config.Instance.BrandName);
					alert.AddButton(GetText.L._("OK"));
					alert.RunModal();

					HideUpdater();
				});
			};

			// An alert appears only when userAction is true; the overlay is hidden in both cases.
			SSApp.AppState.UpdateManager.UpdateFailed += (sender, ex, userAction) => {
				InvokeOnMainThread (() =>
				{
					if (userAction)
					{
						var alert = new NSAlert();
						alert.MessageText = GetText.L._("Update failed. Please try again later.");
						alert.AddButton(GetText.L._("OK"));
						alert.RunModal();
					}

					HideUpdater();
				});
			};
			SSApp.AppState.UpdateManager.NoUpdateRequired += (sender, userAction) => {
				InvokeOnMainThread (() =>
				{
					if (userAction)
					{
						var alert = new NSAlert();
						alert.MessageText = GetText.L._("{0} is up to date", Config.Instance.BrandName);
						alert.AddButton(GetText.L._("OK"));
						alert.RunModal();
					}

					HideUpdater();
				});
			};

			// Disconnect from RTM when not needed
			Window.DidMiniaturize += (sender, e) => {
				SSApp.AppState.RTMClient.StopConnection();
			};
			Window.WillClose += (sender, e) => {
				SSApp.AppState.RTMClient.StopConnection();
			};
			// When a logged-in user focuses the window without a live RTM connection, a push token
			// is requested first. The connection is then attempted in the callback whatever the
			// response.
			Window.DidBecomeKey += (sender, e) =>
			{
				if (SSApp.AppState.IsLoggedIn && !SSApp.AppState.RTMClient.IsConnected)
				{
					SSApp.AppState.APIClient.BeginExecuteRequest(new GetPushTokenRequest(), r =>
					{
						SSApp.AppState.RTMClient.StartConnectionIfValid();
					});
				}
			};

			// Show payment confirmation when upgraded
			SSApp.AppState.AccountUpgradedToTemporary += (sender, e) =>
			{
				ShowPaymentConfirmation();
			};

			SSApp.AppState.AccountUpgradedToPaid += (sender, e) =>
			{
				ShowPaymentConfirmation();
			};
		}

		#region NSWindow events

		public override void WindowDidLoad()
		{
			if (!SSApp.AppState.IsLoggedIn)
			{
				ShowSignUp ();
			}
			else if (!AviraSDK.IsSDKInstalled)
			{
				PostLoginInstallSDK();
			}
			else
			{
				ShowMain();
			}

			base.WindowDidLoad();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// The superview's constraint array is read before the view is removed, because removing it
		/// drops the constraints that refer to it. Re-adding the view as the last subview puts it
		/// above its siblings, and the saved constraints are restored.
		/// </summary>
		public void BringToFront(NSView view)
		{
			var constraints = sideView.Superview.Constraints.Where(x => x.FirstItem == view || x.SecondItem == view);
			view.RemoveFromSuperview();
			this.sideView.Superview.AddSubview(view);
			sideView.Superview.AddConstraints(constraints.ToArray());
		}

		/// <summary>
		/// The overlay is raised before the box, so the box ends up on top of it.
		/// </summary>
		public void ShowUpdater ()
		{
			updateTitle.StringValue = GetText.L._("Checking for updates...");
			updateSubtitle.StringValue = string.Empty;

			BringToFront (updateOverlay);
			BringToFront (updateBox);

			updateOverlay.Hidden = false;
			updateBox.Hidden = false;
		}

		public void HideUpdater ()
		{
			updateOverlay.Hidden = true;
			updateBox.Hidden = true;
		}

		public void DisplayContentView(ViewController.ContentPageViewController controller)
		{
			ReplaceContentView(controller);
		}

		/// <summary>
		/// Closes settings, empties contentView and adds the new page pinned to its bounds.
		/// PrepareLayout runs only after the view is in the hierarchy.
		/// </summary>
		void ReplaceContentView (Util.IViewControllerDisplayer view)
		{
			if (ShowSettings) {
				ShowSettings = false;
			}

			view.View.Frame = contentView.Bounds;

			foreach (var subView in contentView.Subviews)
				subView.RemoveFromSuperview ();
			contentView.AddSubview (view.View);
			view.View.BuildConstraint().FillParentAndBuild();
			view.PrepareLayout ();
		}
		#endregion

		#region Login and setup
		public void ShowLogin() { ShowLogin(""); }

		/// <summary>
		/// The dashboard loads behind the overlay and the SDK download starts while the user logs
		/// in. Completion is handed to the main thread.
		/// </summary>
		public void ShowLogin(string email)
		{
			ShowDashboard ();
			StartSDKDownload ();

			lightBox.CloseCurrentContent();

			// Show login screen
			var login = new LoginViewController (email);
			lightBox.Frame = new CGRect (0, 0, Window.ContentView.Bounds.Width, Window.ContentView.Bounds.Height);
			login.SignUp += (sender, e) => ShowSignUp();
			login.ForgottenPassword += (sender, e) => ForgottenPassword();
			login.LoginCompleted += (sender, e) => InvokeOnMainThread(PostLoginRegisterSuccess);
			lightBox.SetContent (login.View);
			login.BecomeFirstResponder ();
		}

		public void ShowSignUp()
		{
			StartSDKDownload ();

			lightBox.CloseCurrentContent();

			// Show sign up view
			var signUp = new RegisterUserViewController();
			lightBox.Frame = new CGRect (0, 0, Window.ContentView.Bounds.Width, Window.ContentView.Bounds.Height);
			signUp.Login += (sender, e) => ShowLogin();
			signUp.RegisterCompleted += (sender, e) => InvokeOnMainThread(PostLoginRegisterSuccess);
			lightBox.SetContent (signUp.View);
			signUp.BecomeFirstResponder ();
		}

		public void ShowSetUp()
		{
			lightBox.CloseCurrentContent();

			lightBox.Frame = new CGRect(0, 0, Window.ContentView.Bounds.Width, Window.ContentView.Bounds.Height);
			SetupViewController.SetupCompleted += (sender, e) => SetupComplete();
			lightBox.SetContent(SetupViewController.View);
			// The setup screen waits on the install that StartSDKDownload began.
			SetupViewController.WaitForSDKInstall ();
		}

		/// <summary>
		/// Shown at most once per controller, whether the account was upgraded to temporary or to
		/// paid.
		/// </summary>
		public void ShowPaymentConfirmation()
		{
			if (_paymentConfirmationShown)
			{
				return;
			}

			InvokeOnMainThread(() =>
				{
					lightBox.CloseCurrentContent();

					lightBox.Frame = new CGRect(0, 0, Window.ContentView.Bounds.Width, Window.ContentView.Bounds.Height);
					lightBox.SetContent(_paymentConfirmationViewController.View);
				});
			_paymentConfirmationShown = true;
		}

		SetupViewController SetupViewController
		{
			get;
			set;
		}

		/// <summary>
		/// True only when a setup controller exists and InstallingSDK is not signaled; WaitOne(0)
		/// checks the state without blocking.
		/// </summary>
		bool NeedsSetup {
			get {
				return SetupViewController == null ? false : !AviraSDK.InstallingSDK.WaitOne(0);
			}
		}
		/// <summary>
		/// Starts the install only when the SDK is missing and no setup controller exists, so
		/// repeated login or sign-up screens reuse the first download.
		/// </summary>
		void StartSDKDownload()
		{
			if (!AviraSDK.IsSDKInstalled && SetupViewController == null)
			{
				if (SetupViewController == null)
				{
					SetupViewController = new SetupViewController ();
				}
				SetupViewController.InstallSDK ();
			}
		}

		/// <summary>
		/// Used for a logged-in user whose SDK is missing when the window loads. Its completion
		/// takes the same path as setup.
		/// </summary>
		void PostLoginInstallSDK ()
		{
			lightBox.CloseCurrentContent ();

			var install = new InstallSDKViewController ();
			install.SetupCompleted += (sender, e) => SetupComplete ();
			lightBox.SetContent (install.View);
			install.InstallSDK ();
		}

		void PostLoginRegisterSuccess()
		{
			// If we need to wait for the SDK install to finish, then show the set up screen
			if (NeedsSetup)
			{
				ShowSetUp ();
			}
			else
			{
				ShowMain ();
			}
		}

		/// <summary>
		/// Disposes and clears the setup controller, so NeedsSetup turns false and a later
		/// StartSDKDownload may create a new one.
		/// </summary>
		void SetupComplete()
		{
			if (SetupViewController != null) {
				SetupViewController.Dispose ();
				SetupViewController = null;
			}
			ShowMain();
		}

		/// <summary>
		/// Closes the overlay and enables the status menu. For a trial account with no earlier scan
		/// results, it also starts a smart scan.
		/// </summary>
		void ShowMain ()
		{
			ShowDashboard();
			lightBox.CloseCurrentContent();
			AppDelegate.Instance.MenuManager.Enable ();

			// Start full scan for trialling users with no results
			if (Account.Instance.IsTrial && !UIState.Instance.HasPreviousScanResults) {
				this.SideMenu.SmartScanViewModel.StartScanning ();
			}

		}

		/// <summary>
		/// Aborts the smart scan, each individual scan and each compound scan on the main thread.
		/// </summary>
		public void ResetResults()
		{
			InvokeOnMainThread(() =>
				{
					var scans = new List<Model.Boost.SectionViewModel>() { this.SideMenu.SmartScanViewModel };
					scans.AddRange(this.SideMenu.ScanViewModels);
					scans.AddRange(this.SideMenu.CompoundScanModels);

					foreach (var s in scans)
						s.AbortScan();
				});
		}

		void ForgottenPassword()
		{
			SSApp.AppState.WebsiteLinks.LoginToWebsite(SS_URL.FORGOT_PASSWORD);
		}

		/// <summary>
		/// Each call builds a fresh dashboard page and selects the dashboard menu entry.
		/// </summary>
		void ShowDashboard()
		{
			var page = new ContentPageViewController();
			DisplayContentView(page);
			
			Model.Menu.Instance.Select (Model.MenuType.Dashboard, true);
		}
		#endregion
	}
}
