using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppKit;
using CyleRia.User;
using Engine.Mac;
using Foundation;
using Ionic.Zip;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using ObjCRuntime;
using SharedDesktop.Brand;
using SharedDesktop.UI;
using UI;
using Util;
using Utilizr.Info;
using Utilizr.Logging;
using ViewController;
using Xunit;
using static GUI.Mac.Tests.TestApp;

namespace GUI.Mac.Tests
{
	// The program started as the README starts it: MainClass.Main on its own thread, where
	// NSApplication.Main runs the main loop until Terminate. The brand's SDK URL points at the
	// test's API stand-in while it runs.
	public class StartTests
	{
		sealed class Program : IDisposable
		{
			readonly Thread thread;
			readonly string sdkUrl = Config.Instance.SdkUrl;
			readonly string appName = AppInfo.AppName;
			// The delegate and main window stay after Terminate, as other tests' code expects of the
			// program (AppDelegate.Instance and MainWindowController.Instance are never null again).
			readonly MainWindowController previousWindow = MainWindowController.Instance;

			public MainWindowController Window { get; private set; }

			public Program (Func<MainWindowController, bool> firstScreen)
			{
				Config.Instance.SdkUrl = TestApi.Server.SdkUrl;
				// A fresh start: NSApplication.Main makes its own AppDelegate as the main nib does.
				NSApplication.SharedApplication.Delegate = null;
				var main = typeof (AppDelegate).Assembly.GetType ("GUI.Mac.MainClass").GetMethod ("Main", BindingFlags.Static | BindingFlags.NonPublic);
				thread = new Thread (() => main.Invoke (null, new object [] { new string [0] })) { IsBackground = true };
				thread.Start ();
				bool shown = SpinWait.SpinUntil (() => OnMain (() => {
					var w = MainWindowController.Instance;
					return w != previousWindow && w.Window != null && w.Window.IsVisible && firstScreen (w);
				}), 15000);
				if (!shown)
					Dispose ();
				Assert.True (shown, "first screen");
				Window = MainWindowController.Instance;
			}

			public bool Running => thread.IsAlive;

			public void Quit ()
			{
				OnMain (() => { NSApplication.SharedApplication.Terminate (NSApplication.SharedApplication); return true; });
				Assert.True (thread.Join (5000), "Main returns after Terminate");
			}

			public void Dispose ()
			{
				if (thread.IsAlive)
					Quit ();
				// The SDK download that the first screen may start ends before other tests run.
				AviraSDK.InstallingSDK.WaitOne (30000);
				Config.Instance.SdkUrl = sdkUrl;
				AppInfo.AppName = appName;
				AviraSDK.SDK_URL_MAC_ZIP = TestApi.Server.SdkUrl;
			}
		}

		static bool OnMain (Func<bool> check)
		{
			bool result = false;
			if (MainLoop.IsRunning)
				MainLoop.Send (() => result = check ());
			return result;
		}

		static bool Contains<T> (NSView view)
		{
			return view is T || view.Subviews.Any (Contains<T>);
		}

		static NSMenu StatusMenu ()
		{
			var item = (NSStatusItem) typeof (StatusMenuManager).GetField ("StatusItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue (AppDelegate.Instance.MenuManager);
			return item?.Menu;
		}

		static bool Dashboard (MainWindowController w)
		{
			var box = Outlet<AppLightBox> (w, "lightBox");
			return box.Hidden && box.Subviews.Length == 0 && Contains<ContentPageView> (Outlet<NSView> (w, "contentView")) && StatusMenu () != null;
		}

		// Signs up through the app's AppState, which stores the login as a user's sign-up does.
		static string SignUp ()
		{
			if (SSApp.AppState.IsLoggedIn)
				SSApp.AppState.LogOut (true);
			var email = TestApi.NewEmail ();
			SSApp.AppState.CreateAccount ("Start User", email, "Secret-123");
			return email;
		}

		// A trial user with no scan results gets a Smart Scan on the dashboard; these tests don't scan.
		static IDisposable NoAutoScan ()
		{
			var ui = UIState.Instance;
			var issues = ui.CachedAntivirusIssues;
			if (!ui.HasPreviousScanResults)
				ui.CachedAntivirusIssues = 1;
			return new Restore (() => ui.CachedAntivirusIssues = issues);
		}

		sealed class Restore : IDisposable
		{
			readonly Action undo;
			public Restore (Action undo) { this.undo = undo; }
			public void Dispose () => undo ();
		}

		// Logged out, the main window opens on the sign-up form and the program runs until it is told to quit.
		[Fact]
		public void StartsOnSignUpWhenLoggedOut ()
		{
			if (SSApp.AppState.IsLoggedIn)
				SSApp.AppState.LogOut (true);
			using (var program = new Program (w => Outlet<AppLightBox> (w, "lightBox").Subviews.OfType<RegisterUserView> ().Any ())) {
				Assert.False (Outlet<AppLightBox> (program.Window, "lightBox").Hidden);
				Assert.Null (StatusMenu ());
				Thread.Sleep (200);
				Assert.True (program.Running);
				program.Quit ();
			}
		}

		// With a stored login the window opens on the dashboard and the status-bar menu is there:
		// troubleshooting data zips the logs to the desktop, Settings opens the settings page,
		// Check For Updates asks the server (nothing newer) and Exit quits the program.
		[Fact]
		public void StatusMenuOnDashboard ()
		{
			SignUp ();
			using (NoAutoScan ())
			using (var program = new Program (Dashboard)) {
				var menu = StatusMenu ();
				Func<string, nint> index = title => Array.FindIndex (menu.ItemArray (), i => i.Title.StartsWith (title, StringComparison.Ordinal));
				var desktop = Path.Combine (TestHome.Dir, "Desktop");
				var before = Directory.Exists (desktop) ? Directory.GetFiles (desktop) : new string [0];
				// The program names itself before AppState opens its log; in this test run AppState may be older.
				Log.BasicConfigure (Path.Combine (AppInfo.LogDirectory, "main.log"), "{Asctime} : {Category,10} : {LevelName} : {Message} : {InterestingObjects}");

				OnMain (() => { menu.PerformActionForItem (index ("Generate troubleshooting data")); return true; });
				var zip = Directory.GetFiles (desktop, Config.Instance.BrandName + "_*.zip").Except (before).Single ();
				using (var archive = ZipFile.Read (zip))
				using (var log = new StreamReader (archive ["main.log"].OpenReader ()))
					Assert.Contains ("Zipping log files", log.ReadToEnd ());
				File.Delete (zip);
				Assert.Contains (NSUserNotificationCenter.DefaultUserNotificationCenter.DeliveredNotifications, n => n.InformativeText == "Troubleshooting data has been saved to your desktop");

				OnMain (() => { menu.PerformActionForItem (index (Config.Instance.BrandName + " Settings")); return true; });
				Assert.True (program.Window.ShowSettings);

				var upToDate = new ManualResetEventSlim ();
				SharedDesktop.SoftwareUpdate.UpdateEventHandler done = (s, userAction) => { if (userAction) upToDate.Set (); };
				SSApp.AppState.UpdateManager.NoUpdateRequired += done;
				try {
					bool shown = false;
					OnMain (() => { menu.PerformActionForItem (index ("Check For Updates")); return shown = !Outlet<TouchBlockView> (program.Window, "updateOverlay").Hidden; });
					Assert.True (shown, "updater shown");
					Assert.True (upToDate.Wait (10000));
					Assert.True (SpinWait.SpinUntil (() => OnMain (() => Outlet<TouchBlockView> (program.Window, "updateOverlay").Hidden), 5000), "updater hidden");
				} finally {
					SSApp.AppState.UpdateManager.NoUpdateRequired -= done;
				}

				OnMain (() => { menu.PerformActionForItem (index ("Exit")); return true; });
				Assert.True (SpinWait.SpinUntil (() => !program.Running, 5000), "Exit quits");
			}
			SSApp.AppState.LogOut (true);
		}

		// An update whose download fails is reported as failed to the user's check, and nothing is
		// unpacked over the program. The download URL comes from the updater's own override file.
		[Fact]
		public void FailedUpdateDownloadReportsFailure ()
		{
			var overrideFile = Path.Combine (AppInfo.DataDirectory, "update.override.txt");
			File.WriteAllText (overrideFile, TestApi.Server.Url + "update/live/9.9.9");
			var files = Directory.GetFiles (AppInfo.AppDirectory).Select (f => f + File.GetLastWriteTimeUtc (f)).ToArray ();
			Exception failure = null;
			bool? userAction = null;
			SharedDesktop.SoftwareUpdate.UpdateFailedHandler failed = (s, ex, user) => { failure = ex; userAction = user; };
			SSApp.AppState.UpdateManager.UpdateFailed += failed;
			try {
				var check = SSApp.AppState.UpdateManager.CheckForUpdatesAsync (SharedDesktop.Settings.Instance.ReleaseStream, true);
				Assert.ThrowsAny<Exception> (() => SSApp.AppState.UpdateManager.EndCheckForUpdates (check));
			} finally {
				SSApp.AppState.UpdateManager.UpdateFailed -= failed;
				File.Delete (overrideFile);
			}
			Assert.IsType<System.Net.Http.HttpRequestException> (failure);
			Assert.True (userAction);
			Assert.Equal (files, Directory.GetFiles (AppInfo.AppDirectory).Select (f => f + File.GetLastWriteTimeUtc (f)).ToArray ());
		}

		// The hourly check and the user's check started together: the user's finds the updater busy
		// and is turned away, so only one check runs. The hourly check's thread is held at its start
		// (an AsyncLocal's handler runs on each thread that the test's context flows to, before that
		// thread's work) until the user's check has been asked for.
		[Fact]
		public void UpdateCheckWhileBusyIsTurnedAway ()
		{
			var updates = SSApp.AppState.UpdateManager;
			var asked = new ManualResetEventSlim ();
			var held = new AsyncLocal<bool> (e => { if (e.ThreadContextChanged && e.CurrentValue) asked.Wait (); });
			held.Value = true;
			var hourly = updates.CheckForUpdatesAsync (SharedDesktop.Settings.Instance.ReleaseStream);
			held.Value = false;
			var user = updates.CheckForUpdatesAsync (SharedDesktop.Settings.Instance.ReleaseStream, true);
			asked.Set ();
			updates.EndCheckForUpdates (hourly);
			Assert.Null (user);
		}

		// On the beta stream Check For Updates in the status menu finds 9.9.9: its archive is unpacked
		// into the program's folder, the success alert is shown (then the updater hides) and the
		// relaunch script runs to its end, where `open` is a script here that notes what it opens.
		[Fact]
		public void UpdateFromStatusMenuUnpacksAndRelaunches ()
		{
			SignUp ();
			var unpacked = Path.Combine (AppInfo.AppDirectory, TestApi.UpdateFile);
			var bin = Directory.CreateDirectory (Path.Combine (TestHome.Dir, "bin")).FullName;
			var opened = Path.Combine (bin, "opened");
			File.WriteAllText (Path.Combine (bin, "open"), "#!/bin/sh\necho \"$1\" > \"" + opened + "\"\n");
			File.SetUnixFileMode (Path.Combine (bin, "open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
			var path = Environment.GetEnvironmentVariable ("PATH");
			var stream = SharedDesktop.Settings.Instance.ReleaseStream;
			var updated = new ManualResetEventSlim ();
			SharedDesktop.SoftwareUpdate.UpdateEventHandler done = (s, userAction) => { if (userAction) updated.Set (); };
			using (NoAutoScan ())
			using (var program = new Program (Dashboard)) {
				var menu = StatusMenu ();
				SharedDesktop.Settings.Instance.ReleaseStream = "beta";
				Environment.SetEnvironmentVariable ("PATH", bin + ":" + path);
				SSApp.AppState.UpdateManager.UpdatedSuccessfully += done;
				try {
					OnMain (() => { menu.PerformActionForItem (Array.FindIndex (menu.ItemArray (), i => i.Title.StartsWith ("Check For Updates", StringComparison.Ordinal))); return true; });
					Assert.True (updated.Wait (15000), "updated successfully");
					Assert.Equal ("9.9.9", File.ReadAllText (unpacked));
					Assert.True (SpinWait.SpinUntil (() => OnMain (() => Outlet<TouchBlockView> (program.Window, "updateOverlay").Hidden), 5000), "updater hidden");
					var app = Path.GetFullPath (AppInfo.AppDirectory + "../..").TrimEnd ('/');
					Assert.True (SpinWait.SpinUntil (() => File.Exists (opened) && File.ReadAllText (opened) == app + "\n", 20000), "relaunch script ran");
				} finally {
					SSApp.AppState.UpdateManager.UpdatedSuccessfully -= done;
					Environment.SetEnvironmentVariable ("PATH", path);
					SharedDesktop.Settings.Instance.ReleaseStream = stream;
					File.Delete (unpacked);
				}
			}
			SSApp.AppState.LogOut (true);
		}

		// A logout forced by an API error shows a notification through NSUserNotificationCenter;
		// clicking its button brings the window back and removes it.
		[Fact]
		public void ApiErrorLogoutNotifies ()
		{
			SignUp ();
			using (NoAutoScan ())
			using (var program = new Program (Dashboard)) {
				var center = NSUserNotificationCenter.DefaultUserNotificationCenter;
				SSApp.AppState.LogOut (false, "Token rejected");

				var shown = center.DeliveredNotifications.Last (n => n.InformativeText.Contains ("Token rejected"));
				Assert.Equal ("Authentication Error", shown.Title);
				Assert.True (shown.Presented);
				Assert.True (SpinWait.SpinUntil (() => OnMain (() => Outlet<AppLightBox> (program.Window, "lightBox").Subviews.OfType<LoginView> ().Any ()), 5000), "login shown");

				OnMain (() => { program.Window.Window.Close (); return true; });
				Assert.False (program.Window.Window.IsVisible);
				shown.ActivationType = NSUserNotificationActivationType.ActionButtonClicked;
				OnMain (() => { center.Delegate.DidActivateNotification (center, shown); return true; });
				Assert.DoesNotContain (shown, center.DeliveredNotifications);
				Assert.True (program.Window.Window.IsVisible);
			}
		}

		// A crash report carries the signed-in user and the plan that MainClass adds to every report.
		[Fact]
		public void CrashReportCarriesUser ()
		{
			var email = SignUp ();
			using (NoAutoScan ())
			using (var program = new Program (Dashboard)) {
				RaygunMessage sent = null;
				RaygunClient.Current.SendingMessage += (s, e) => sent = e.Message;
				// What the client does with an unhandled exception.
				RaygunClient.Current.Send (new InvalidOperationException ("crash"));

				Assert.Equal (SSApp.VERSION_STRING + ".m", sent.Details.Version);
				Assert.Equal (email, sent.Details.User.Identifier);
				Assert.Equal ("Start User", sent.Details.User.FullName);
				Assert.False (sent.Details.User.IsAnonymous);
				Assert.False (string.IsNullOrEmpty (sent.Details.User.UUID));
				Assert.Equal (Account.Instance.PlanName, sent.Details.UserCustomData ["PlanName"]);
				Assert.Equal (Config.Instance.BrandName, sent.Details.UserCustomData ["Brand"]);
			}
			SSApp.AppState.LogOut (true);
		}
	}
}
