/*
 * Acts as the macOS application delegate. On launch it rebrands the main menu, then either shows
 * the helper prompt or wires app-state events and decides whether to open the main window or only
 * enable the status menu. Window requests from the dock, the status menu, notifications and logout
 * all go through LoadWindow. LoadWindow opens the main window only when the helper tool was
 * installed at startup, and otherwise falls back to the helper prompt. Incoming tray notifications
 * become NSUserNotification objects. Quitting runs the shared teardown before terminating
 * immediately.
 */
using System;
using Foundation;
using AppKit;
using Engine.Mac;
using Util;
using SharedDesktop.Notifications;
using SharedDesktop.Notifications.EventArgs;
using SharedDesktop;
using SharedDesktop.Brand;
using CyleRia.User;
using Utilizr.Info;

namespace GUI.Mac
{
	[Register ("AppDelegate")]
	public partial class AppDelegate : NSApplicationDelegate
	{
		/// <summary>
		/// Created lazily by ShowMain and cleared by ShowHelperPrompt, so it is null until a window
		/// is first shown; callers check for null before using it.
		/// </summary>
		MainWindowController mainWindowController;
		public StatusMenuManager MenuManager = new StatusMenuManager ();
		// The click handlers of the last notification shown; each new notification replaces them.
		NSObject notificationObserver;
		EventHandler<UNCDidActivateNotificationEventArgs> notificationActivated;

		/// <summary>
		/// Resolves the delegate through the shared application, so it returns null if some other
		/// delegate type is registered.
		/// </summary>
		public static AppDelegate Instance
		{
			get {
				return NSApplication.SharedApplication.Delegate as AppDelegate;
			}
		}
			
		/// <summary>
		/// Recursively replaces "GUI.Mac" in the menu title and in each item title with the brand
		/// name. An item with a null title is skipped together with its submenu.
		/// </summary>
		void cleanMenu (NSMenu menu)
		{
			var items = menu.ItemArray ();
			if (menu.Title != null) {
				menu.Title = menu.Title.Replace ("GUI.Mac", Config.Instance.BrandName);
			}
			foreach (var item in items) {
				if (item.Title != null) {
					item.Title = item.Title.Replace ("GUI.Mac", Config.Instance.BrandName);
					if (item.HasSubmenu) {
						cleanMenu (item.Submenu);
					}
				}
			}
		}

		/// <summary>
		/// Subscribes to tray notifications and logout before any window appears. It then opens and
		/// activates the window, unless the app started as a login item with ShowAtStartup off. In
		/// that case only a logged-in user gets the status menu enabled.
		/// </summary>
		void RunPostLaunch()
		{
			var showWindow = true;

			SSApp.AppState.NotificationManager.ShowTrayNotification += (s, e) => {
				// HandleNotification does AppKit work, so the event is handed to the main thread.
				InvokeOnMainThread(() => HandleNotification(e));
			};

			SSApp.AppState.LoggedOut += (sender, e) => {
				// Running scans are aborted and the login view is shown with the stored email
				// prefilled. Only an APIError logout that carries a message adds a modal alert.
				mainWindowController?.ResetResults();
				ShowLogin(Details.Instance.EmailAddress);

				InvokeOnMainThread(() => 
					{
						if (e.Reason == LogoutReason.APIError)
						{
							if(e.Message != null)
							{
								var alert = new NSAlert();
								alert.MessageText = e.Message;
								alert.AddButton(GetText.L._("OK"));
								alert.RunModal();
							}
						}
					});
			};

			// If the app is launching due to Login Apps, and the user wants to not show the app on login, we need to stop the window loading
			if (Util.LoginLaunchHelper.LaunchingFromLogin() && !Settings.Instance.ShowAtStartup)
			{
				showWindow = false;
			}

			if (showWindow) {
				LoadWindow ();
				NSApplication.SharedApplication.ActivateIgnoringOtherApps (true);
			} else if (SSApp.AppState.IsLoggedIn) {
				MenuManager.Enable ();
			}
		}

		#region constructors

		public AppDelegate ()
		{
		}

		#endregion
		/// <summary>
		/// Without the helper tool, RunPostLaunch is skipped, so its event subscriptions are never
		/// made in this run.
		/// </summary>
		public override void DidFinishLaunching (NSNotification notification)
		{
			cleanMenu (NSApplication.SharedApplication.MainMenu);
			if (!MainClass.InstalledHelper) {
				ShowHelperPrompt ();
			} else {
				RunPostLaunch ();
			}
		}

		/// <summary>
		/// Disables the status menu, closes and drops any existing main window, then activates the
		/// app. It shows no view itself.
		/// </summary>
		void ShowHelperPrompt()
		{
			InvokeOnMainThread (() => {
				MenuManager.Disable ();
				if (mainWindowController != null) {
					mainWindowController.Close ();
					mainWindowController = null;
				}
				NSApplication.SharedApplication.ActivateIgnoringOtherApps (true);
			});
		}

		void ShowMain()
		{
			InvokeOnMainThread (() => {
				if (mainWindowController == null) {
					mainWindowController = new MainWindowController ();
				}
				mainWindowController.Window.MakeKeyAndOrderFront (this);
			});
		}

		void ShowLogin(string email = null)
		{
			InvokeOnMainThread (() =>
			{
				MenuManager.Disable();
				mainWindowController?.ShowLogin(email);
			});
		}

		/// <summary>
		/// BringToFront can route to the helper prompt, which leaves the controller null, so the
		/// settings flag is set only when a window exists.
		/// </summary>
		public void ShowSettings()
		{
			BringToFront ();
			if (mainWindowController != null) {
				mainWindowController.ShowSettings = true;
			}
		}

		public void BringToFront()
		{
			LoadWindow ();
			NSApplication.SharedApplication.ActivateIgnoringOtherApps (true);
		}

		/// <summary>
		/// Only SimpleToastNotificationEventArgs are shown; other argument types return at once.
		/// With an ActionField, the button and one additional action use its LinkID as the action
		/// identifier; otherwise a localized Dismiss button is used. The notification ID is stored
		/// in UserInfo under "ID" for the click handlers.
		/// </summary>
		public void HandleNotification (AbstractToastNotificationEventArgs e)
		{
			var s = e as SimpleToastNotificationEventArgs;
			if (s == null) {
				return;
			}

			var notification = new NSUserNotification ();
			notification.HasActionButton = s.ActionField != null;

			if (notification.HasActionButton) {
				notification.ActionButtonTitle = s.ActionField.Label;
				notification.AdditionalActions = new NSUserNotificationAction[] {
					NSUserNotificationAction.GetAction(s.ActionField.LinkID.ToString(), s.ActionField.Label),
				};
			} 
			else {
				notification.ActionButtonTitle = GetText.L._("Dismiss");
			}

			notification.Title = s.Title;
			notification.InformativeText = s.Description;
			notification.UserInfo = NSDictionary.FromObjectAndKey(new NSString(s.ID.ToString()), new NSString("ID"));

			if (notificationObserver != null) {
				NSNotificationCenter.DefaultCenter.RemoveObserver (notificationObserver);
			}
			// The value under "NSUserNotificationAction" is parsed as an integer link id. The
			// lambda captures this notification, so that is the one removed from the delivered
			// list.
			notificationObserver = NSNotificationCenter.DefaultCenter.AddObserver (new NSString ("NSUserNotificationDefaultActionNotification"), (NSNotification n) => {
				if (n.UserInfo.ContainsKey (new NSString ("NSUserNotificationAction"))) {
					SSApp.AppState.NotificationManager.ClickNotificationLink (Int32.Parse (n.UserInfo [new NSString ("NSUserNotificationAction")].ToString ()));
				}
				this.LoadWindow ();

				NSUserNotificationCenter.DefaultUserNotificationCenter.RemoveDeliveredNotification (notification);
			});

			// The previous handler is unsubscribed before the new one is assigned, keeping a
			// single DidActivateNotification subscriber; removing a null delegate on first use
			// does nothing.
			NSUserNotificationCenter.DefaultUserNotificationCenter.DidActivateNotification -= notificationActivated;
			notificationActivated = (sender, args) => {
				var c = (NSUserNotificationCenter)sender;
				var n = args.Notification;
				// Replies and both kinds of button click report the stored ID. Any other
				// activation type returns without opening the window unless it has a
				// ResponsePlaceholder, which is passed on together with that ID.
				switch (n.ActivationType) {
				case NSUserNotificationActivationType.Replied:
				case NSUserNotificationActivationType.AdditionalActionClicked:
				case NSUserNotificationActivationType.ActionButtonClicked:
					if (n.UserInfo.ContainsKey (new NSString ("ID"))) {
						SSApp.AppState.NotificationManager.ClickNotificationLink (Int32.Parse (n.UserInfo [new NSString ("ID")].ToString()));
					}
					break;
				default:
					if (n.ResponsePlaceholder == null) {
						return;
					}
					NotificationManager.ReplyNotification (n.ResponsePlaceholder, Int32.Parse (n.UserInfo [new NSString ("ID")].ToString()));
					break;
				}

				LoadWindow ();
				c.RemoveDeliveredNotification (n);
			};
			NSUserNotificationCenter.DefaultUserNotificationCenter.DidActivateNotification += notificationActivated;

			// Returning true makes notifications show even while the app is frontmost.
			NSUserNotificationCenter.DefaultUserNotificationCenter.ShouldPresentNotification = (NSUserNotificationCenter c, NSUserNotification n) => {
				return true;
			};
				
			InvokeOnMainThread (() => NSUserNotificationCenter.DefaultUserNotificationCenter.DeliverNotification (notification));
		}

		public void LoadWindow()
		{
			if (MainClass.InstalledHelper) {
				ShowMain ();
			} else {
				ShowHelperPrompt ();
			}
		}


		/// <summary>
		/// A dock click with no visible window reopens through LoadWindow; returning true lets
		/// AppKit carry out its usual reopen handling too.
		/// </summary>
		public override bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows)
		{
			if (!hasVisibleWindows) {
				LoadWindow ();
			}
			return true;
		}

		public override NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender)
		{
			Utilizr.Logging.Log.Info("ApplicationShouldTerminate");
			// Teardown runs before the reply, and Now lets termination go ahead without deferral.
			SSApp.PrepareToDestroy ();
			return NSApplicationTerminateReply.Now;
		}

		public void showHelp (NSObject sender)
		{
			SSApp.AppState.WebsiteLinks.LoginToWebsite (SharedDesktop.Website.SS_URL.HELP);
		}
	}
}
