using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppKit;
using CyleRia.Api.Requests;
using CyleRia.User;
using Engine.Mac;
using Xunit;

namespace GUI.Mac.Tests
{
	// Steps that tests of several pages take the same way.
	static class TestApp
	{
		public static string SignUp ()
		{
			var app = SSApp.AppState;
			var email = TestApi.NewEmail ();
			app.EndCreateAccount (app.CreateAccountAsync ("Test User", email, "Secret-123"));
			// The push connection's token request, sent after sign-up, answers with the plan of that
			// moment: it lands before a test changes the plan.
			Assert.True (SpinWait.SpinUntil (() => app.RTMClient.IsConnected, 10000));
			return email;
		}

		// A paid plan for the test's own account, fetched as the app does on a "refreshAccount" push.
		public static void Upgrade (string email)
		{
			TestApi.Server.SetPlan (email, "premium", "Premium", DateTime.UtcNow.AddYears (1));
			FetchPlanUntil (() => Account.Instance.IsPaid);
		}

		// An answer still on its way for the previous account may land after a fetch, so the plan
		// is fetched until it holds.
		public static void FetchPlanUntil (Func<bool> holds)
		{
			Assert.True (SpinWait.SpinUntil (() => {
				SSApp.AppState.APIClient.ExecuteRequest (new GetPlanRequest ());
				return holds ();
			}, 10000));
		}

		// Installs the antivirus SDK the way the main window does after login when it is missing
		// (MainWindowController.PostLoginInstallSDK).
		public static void EnsureSdk ()
		{
			if (!AviraSDK.IsSDKInstalled)
				InstallSdk ();
		}

		public static void InstallSdk ()
		{
			var install = new InstallSDKViewController ();
			using (var done = new ManualResetEventSlim ()) {
				install.SetupCompleted += (s, e) => done.Set ();
				Assert.NotNull (install.View);
				install.InstallSDK ();
				Assert.True (done.Wait (TimeSpan.FromSeconds (60)));
			}
		}

		// The program's start as far as the main window: the main nib's menu and the delegate's
		// launch with the helper tool installed.
		public static void Launch ()
		{
			var app = NSApplication.SharedApplication;
			typeof (AppDelegate).Assembly.GetType ("GUI.Mac.MainClass").GetField ("InstalledHelper").SetValue (null, true);
			app.MainMenu ??= new NSMenu ("Main Menu");
			app.Delegate = new AppDelegate ();
			((AppDelegate) app.Delegate).DidFinishLaunching (null);
		}

		public static IEnumerable<NSView> Descendants (NSView view)
		{
			return view.Subviews.SelectMany (v => new [] { v }.Concat (Descendants (v)));
		}

		public static T Outlet<T> (object controller, string name)
		{
			return (T) controller.GetType ().GetProperty (name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue (controller);
		}
	}
}
