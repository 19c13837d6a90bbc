using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppKit;
using CyleRia.User;
using Engine.Mac;
using GUI.Mac;
using Model;
using Newtonsoft.Json.Linq;
using SystemToolsMac.StartupItems;
using ViewController;
using Utilizr;
using Utilizr.Validation;
using Xunit;
using static GUI.Mac.Tests.TestApp;

namespace GUI.Mac.Tests
{
	public class AccountTests
	{
		// The user fills the sign-up form: an invalid email shows the validator's message under the
		// field and sends nothing; a valid form creates the trial account and opens the post sign-up page.
		[Fact]
		public void SignUpFormCreatesAccount ()
		{
			using var browser = new BrowserCapture ();
			var form = new RegisterUserViewController ();
			var completed = new ManualResetEventSlim ();
			form.RegisterCompleted += (s, e) => completed.Set ();
			Assert.NotNull (form.View);
			var email = TestApi.NewEmail ();
			var emailField = Outlet<TextBox> (form, "emailAddress");
			Outlet<TextBox> (form, "fullname").Text = "Test User";
			Outlet<TextBox> (form, "password").Text = "Secret-123";
			emailField.Text = "not-an-email";

			Outlet<View.ActionButton> (form, "registerUser").MouseUp (new NSEvent ());

			var message = Validater.CreateEmailValidater ().Validate ("").Messages.Single ();
			Assert.Contains (emailField.Superview.Subviews.OfType<NSTextField> (), t => t.StringValue == message && !t.Hidden);
			Assert.False (completed.IsSet);

			emailField.Text = email;
			Outlet<View.ActionButton> (form, "registerUser").MouseUp (new NSEvent ());

			Assert.True (completed.Wait (10000));
			Assert.Equal (email, Details.Instance.EmailAddress);
			Assert.True (Account.Instance.IsTrial);
			Assert.DoesNotContain (emailField.Superview.Subviews.OfType<NSTextField> (), t => t.StringValue == message && !t.Hidden);
			Assert.StartsWith (SSApp.AppState.WebsiteLinks.PostSignup, browser.WaitForUrls (1) [0]);
		}

		// The login screen as the main window shows it after a log out: the email is filled in, the
		// user types the password and clicks Sign In.
		[Fact]
		public void LoginFormSignsIn ()
		{
			var app = SSApp.AppState;
			var email = SignedOutAccount ();
			var form = new LoginViewController (email);
			var completed = new ManualResetEventSlim ();
			form.LoginCompleted += (s, e) => completed.Set ();
			Assert.NotNull (form.View);
			Assert.Equal (email, Outlet<TextBox> (form, "emailAddress").Text);
			Outlet<TextBox> (form, "password").Text = "Secret-123";

			Outlet<View.ActionButton> (form, "signIn").MouseUp (new NSEvent ());

			Assert.True (completed.Wait (10000));
			Assert.True (app.IsLoggedIn);
			Assert.Equal (email, Details.Instance.EmailAddress);
			// The VPN secrets that login fetches are kept in a file that only the user may read.
			Assert.Equal (UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode (Path.Combine (Utilizr.Info.AppInfo.DataDirectory, "certs.jdat")));
		}

		// Ticking "Run on startup" in Settings saves the option to prefs.jdat and registers the
		// login item; unticking undoes both.
		[Fact]
		public void SettingsRunOnStartupSavedAndRegistered ()
		{
			var prefs = Path.Combine (Utilizr.Info.AppInfo.DataDirectory, "prefs.jdat");
			var settings = new ViewController.SettingsViewController ();
			Assert.NotNull (settings.View);
			var startup = Outlet<NSButton> (settings, "startupCheck");
			var wasOn = startup.State == NSCellStateValue.On;
			try {
				if (wasOn)
					startup.PerformClick (null);
				Assert.False (Util.LoginLaunchHelper.StartAtLogin);

				startup.PerformClick (null);
				Assert.True (Util.LoginLaunchHelper.StartAtLogin);
				Assert.True ((bool) JObject.Parse (File.ReadAllText (prefs)) ["RunAtStartup"]);

				startup.PerformClick (null);
				Assert.False (Util.LoginLaunchHelper.StartAtLogin);
				Assert.False ((bool) JObject.Parse (File.ReadAllText (prefs)) ["RunAtStartup"]);
			} finally {
				if (wasOn != (startup.State == NSCellStateValue.On))
					startup.PerformClick (null);
			}
		}

		// Settings > Change: the user types the new password twice and saves; the rows close and
		// the account now signs in with the new password only.
		[Fact]
		public void SettingsChangesPassword ()
		{
			var app = SSApp.AppState;
			var email = SignUp ();
			var settings = new ViewController.SettingsViewController ();
			Assert.NotNull (settings.View);

			Outlet<NSButton> (settings, "changePasswordButton").PerformClick (null);
			Field<TextBox> (settings, "passwordField").Text = "Changed-789";
			Field<TextBox> (settings, "confirmPasswordField").Text = "Changed-789";
			Field<NSButton> (settings, "savePasswordButton").PerformClick (null);

			Assert.True (SpinWait.SpinUntil (() => Field<TextBox> (settings, "passwordField") == null, 10000));
			LogOut ();
			Assert.ThrowsAny<Exception> (() => app.EndLoginAsync (app.LoginAsync (email, "Secret-123")));
			app.EndLoginAsync (app.LoginAsync (email, "Changed-789"));
			Assert.True (app.IsLoggedIn);
		}

		// A confirmation that differs from the new password shows the mismatch message under the
		// field and sends nothing: the rows stay open and the old password still works.
		[Fact]
		public void SettingsPasswordMismatchShowsMessage ()
		{
			var app = SSApp.AppState;
			var email = SignUp ();
			var settings = new ViewController.SettingsViewController ();
			Assert.NotNull (settings.View);
			Outlet<NSButton> (settings, "changePasswordButton").PerformClick (null);
			var confirm = Field<TextBox> (settings, "confirmPasswordField");
			Field<TextBox> (settings, "passwordField").Text = "Changed-789";
			confirm.Text = "Changed-780";

			Field<NSButton> (settings, "savePasswordButton").PerformClick (null);

			Assert.Contains (confirm.ValidationDestinationView.Subviews.OfType<NSTextField> (), t => !t.Hidden && t.StringValue.Contains ("The new password and confirm password do not match"));
			Assert.Same (confirm, Field<TextBox> (settings, "confirmPasswordField"));
			Assert.True (confirm.Enabled);
			LogOut ();
			app.EndLoginAsync (app.LoginAsync (email, "Secret-123"));
		}

		// Logout in the main window's Settings ends the session and puts the login screen, with
		// the email filled in, in front of the window.
		[Fact]
		public void SettingsLogoutShowsLogin ()
		{
			var app = SSApp.AppState;
			var window = OpenMainWindow ();
			var email = SignUp ();
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			AppDelegate.Instance.ShowSettings ();
			var settings = Field<ViewController.SettingsViewController> (window, "SettingsView");

			Outlet<View.ActionButton> (settings, "logout").MouseUp (new NSEvent ());

			Assert.False (app.IsLoggedIn);
			var lightBox = Outlet<UI.AppLightBox> (window, "lightBox");
			Assert.False (lightBox.Hidden);
			var login = Assert.IsType<LoginView> (lightBox.Subviews.Last ());
			Assert.Contains (Descendants (login).OfType<TextBox> (), t => t.Text == email);
		}

		// A trial account's results page comes up under the paywall with the upgrade button only,
		// which opens the upgrade page; dismissing it brings back the page's own button, and
		// asking that to fix something brings the paywall back, fixing nothing.
		[Fact]
		public void TrialResultsShowPaywallWithUpgrade ()
		{
			using var browser = new BrowserCapture ();
			var app = SSApp.AppState;
			var window = OpenMainWindow ();
			SignUp ();
			var dir = Path.Combine (TestHome.Dir, "paywall-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (dir);
			var file = Path.Combine (dir, "com.example.paywall.plist");
			File.WriteAllText (file, "agent");
			try {
				// As StartupItemsViewModel.PushResultsView opens its results.
				var side = window.SideMenu;
				var item = new StartupItemsItem ("Example", file, null, true);
				var page = new StartupResultsViewModel (new List<StartupItemsItem> { item }, _ => { }, side.StartupViewModel);
				var list = new ResultAndPreviewListViewController (false);
				list.SetViewModel (page);
				side.StartupViewModel.PushChild (list, page);

				var paywall = Assert.Single (Descendants (list.View).OfType<PaywallSlideUpView> ());
				Assert.Equal (new [] { page.UpgradeButton }, page.Buttons);
				PageButton (window, page.UpgradeButton).PerformClick (null);
				Assert.StartsWith (app.WebsiteLinks.Upgrade, browser.WaitForUrls (1) [0]);

				Descendants (paywall).OfType<View.ClickView> ().Single ().MouseDown (new NSEvent ());
				Assert.Null (paywall.Superview);
				Assert.Equal (new [] { page.Button }, page.Buttons);

				Descendants (list.TableView).OfType<View.CheckCell> ().Single ().CheckBox.PerformClick (null);
				PageButton (window, page.Button).PerformClick (null);
				Assert.Single (Descendants (list.View).OfType<PaywallSlideUpView> ());
				Assert.True (item.ChangesPending);
			} finally {
				Directory.Delete (dir, true);
			}
		}

		// A "refreshAccount" message on the account's push channel makes the app fetch the plan
		// again; a plan paid for meanwhile shows the payment confirmation in the main window.
		[Fact]
		public void PushedRefreshShowsPaymentConfirmation ()
		{
			var app = SSApp.AppState;
			// A window of its own, since each window shows the confirmation once; opened logged
			// out as the delegate opens it, so that it starts no Smart Scan.
			LogOut ();
			var window = new MainWindowController ();
			Assert.NotNull (window.Window);
			Assert.True (AviraSDK.InstallingSDK.WaitOne (60000));
			string email = SignUp ();
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			var upgraded = new ManualResetEventSlim ();
			EventHandler onPaid = (s, e) => upgraded.Set ();
			app.AccountUpgradedToPaid += onPaid;
			try {
				TestApi.Server.SetPlan (email, "premium", "Premium", DateTime.UtcNow.AddYears (1));
				var sender = new Ibt.Ortc.Api.Ortc ().LoadOrtcFactory ("").CreateClient ();
				// Sent again until it lands, since the app subscribes just after it connects.
				Assert.True (SpinWait.SpinUntil (() => {
					sender.Send (CyleRia.Api.ApiCredentials.Instance.PushChannel, "{\"messageType\":\"refreshAccount\",\"data\":{}}");
					return upgraded.Wait (200);
				}, 10000));
				Assert.True (Account.Instance.IsPaid);
				var lightBox = Outlet<UI.AppLightBox> (window, "lightBox");
				Assert.False (lightBox.Hidden);
				Assert.IsType<PaymentConfirmationView> (lightBox.Subviews.Last ());
			} finally {
				app.AccountUpgradedToPaid -= onPaid;
				// Leave a trial account signed in for the tests that follow.
				SignUp ();
			}
		}

		// Help (the Help menu) and Forgotten Password (the login screen's link) open the brand's
		// pages in the browser.
		[Fact]
		public void HelpAndForgottenPasswordOpenBrandPages ()
		{
			using var browser = new BrowserCapture ();
			var app = SSApp.AppState;
			var window = OpenMainWindow ();
			var email = SignedOutAccount ();
			window.ShowLogin (email);
			var login = Assert.IsType<LoginView> (Outlet<UI.AppLightBox> (window, "lightBox").Subviews.Last ());

			// Signed out, each page also asks for a sign-in token in the background, which the
			// server refuses; both are waited for, so that no refusal reaches a later session.
			var refused = new CountdownEvent (2);
			EventHandler<Utilizr.Rest.RestClient.AuthErrorEventArgs> onRefused = (s, e) => { if (refused.CurrentCount > 0) refused.Signal (); };
			app.APIClient.AuthenticationError += onRefused;
			try {
				Descendants (login).OfType<LinkButton> ().Single (l => l.StringValue == "Forgotten Password?").MouseUp (new NSEvent ());
				AppDelegate.Instance.showHelp (null);

				// Signed out, so neither carries a sign-in token.
				var urls = browser.WaitForUrls (2);
				Assert.Contains ("https://login." + SharedDesktop.Brand.Config.Instance.BrandUrl + "/forgotten-password", urls);
				Assert.Contains ("https://support." + SharedDesktop.Brand.Config.Instance.BrandUrl, urls);
				Assert.True (refused.Wait (10000));
			} finally {
				app.APIClient.AuthenticationError -= onRefused;
			}
		}

		// Signed in, a page opens with the sign-in token that login fetched, escaped into the query,
		// and only over https.
		[Fact]
		public void SignedInPagesCarryTheSignInToken ()
		{
			using var browser = new BrowserCapture ();
			var app = SSApp.AppState;
			OpenMainWindow ();
			SignUp ();
			var token = CyleRia.Api.ApiCredentials.Instance.SSOToken ().ToUnsecureString ();
			Assert.False (string.IsNullOrEmpty (token));

			AppDelegate.Instance.showHelp (null);

			var url = browser.WaitForUrls (1) [0];
			Assert.Equal (app.WebsiteLinks.Help + "?loginToken=" + Uri.EscapeDataString (token), url);
			Assert.StartsWith ("https://", url);
		}

		static View.ActionButton PageButton (MainWindowController window, Model.ContentButtonViewModel model)
		{
			return Descendants (Outlet<NSView> (window, "contentView")).OfType<View.ActionButton> ().Single (b => b.Model == model);
		}

		// An account made for the test and signed out again, as a returning user finds it.
		static string SignedOutAccount ()
		{
			var email = SignUp ();
			LogOut ();
			return email;
		}

		// The program's start as far as the main window: the main nib's menu, the delegate's
		// launch with the helper tool installed. Made once, later calls reuse it. It is opened
		// logged out, on the sign-up page, so that it starts no Smart Scan of its own; the SDK
		// download that page starts is waited for.
		static MainWindowController OpenMainWindow ()
		{
			var app = NSApplication.SharedApplication;
			if (!(app.Delegate is AppDelegate)) {
				LogOut ();
				Launch ();
				Assert.True (AviraSDK.InstallingSDK.WaitOne (60000));
			}
			return Field<MainWindowController> (app.Delegate, "mainWindowController");
		}

		static void LogOut ()
		{
			var app = SSApp.AppState;
			if (!app.IsLoggedIn)
				return;
			// Log out only once the realtime connection that login starts has its token.
			SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000);
			app.LogOut (true);
		}

		static T Field<T> (object owner, string name)
		{
			return (T) owner.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (owner);
		}

		// Links hands pages to the desktop's opener (Process.Start with the shell, which runs
		// xdg-open from PATH here). A script of that name first on PATH writes the URL to a file
		// instead of starting a browser.
		sealed class BrowserCapture : IDisposable
		{
			readonly string dir = Path.Combine (TestHome.Dir, "browser-" + Guid.NewGuid ().ToString ("N"));
			readonly string oldPath = Environment.GetEnvironmentVariable ("PATH");
			readonly string log;

			public BrowserCapture ()
			{
				Directory.CreateDirectory (dir);
				log = Path.Combine (dir, "urls.txt");
				var script = Path.Combine (dir, "xdg-open");
				File.WriteAllText (script, "#!/bin/sh\necho \"$1\" >> \"" + log + "\"\n");
				File.SetUnixFileMode (script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
				Environment.SetEnvironmentVariable ("PATH", dir + ":" + oldPath);
			}

			public string [] WaitForUrls (int count)
			{
				string [] urls = new string [0];
				SpinWait.SpinUntil (() => (urls = File.Exists (log) ? File.ReadAllLines (log) : urls).Length >= count, 5000);
				return urls;
			}

			public void Dispose ()
			{
				Environment.SetEnvironmentVariable ("PATH", oldPath);
				Directory.Delete (dir, true);
			}
		}
	}
}
