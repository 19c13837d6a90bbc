/*
 * Puts an icon in the macOS status bar with a menu for bringing the app forward, opening settings,
 * showing About, checking for updates, generating troubleshooting data and quitting. Enable
 * creates the status item once and builds the menu lazily through Refresh. Disable removes the
 * item but keeps the built menu, so a later Enable reuses it. The manager is the menu's delegate,
 * which lets it hide the troubleshooting entry unless Option is held as the menu opens.
 */
using System;
using AppKit;
using Foundation;
using GetText;
using Util;
using Utilizr.Conversion;

namespace Util
{
	public class StatusMenuManager : NSObject, INSMenuDelegate
	{
		NSStatusItem StatusItem;
		NSMenu Menu;
		NSMenuItem CheckForUpdatesMenuItem;
		NSMenuItem TroubleShootingDataMenuItem;

		public StatusMenuManager()
		{
		}

		public void MenuWillHighlightItem (NSMenu menu, NSMenuItem item)
		{
		}

		[Export("menuWillOpen:")]
		public void MenuWillOpen (NSMenu menu)
		{ 
			// Reads the modifier keys at the moment the menu opens, and shows the troubleshooting
			// item only when Option is down.
			var flags = NSEvent.CurrentModifierFlags;
			var optionDown = (flags & NSEventModifierMask.AlternateKeyMask) != 0;

			this.TroubleShootingDataMenuItem.Hidden = !optionDown;
		}

		public void Enable()
		{
			if (StatusItem == null) {
				StatusItem = NSStatusBar.SystemStatusBar.CreateStatusItem (NSStatusItemLength.Square);
				var iconImage = NSImage.ImageNamed ("status_bar_icon");
				// The system tints template images to match the menu bar's appearance.
				iconImage.Template = true;

				// From Yosemite on, the image goes on the status item's button; older systems set
				// it on the item itself.
				if (VersionHelper.IsYosemiteOrHigher ()) {
					StatusItem.Button.Image = iconImage;
				} else {
					StatusItem.Image = iconImage;
				}
			}
			Refresh ();
			StatusItem.Menu = Menu;
		}

		public void Disable()
		{
			if(StatusItem != null){
				NSStatusBar.SystemStatusBar.RemoveStatusItem(StatusItem);
				StatusItem = null;
			}
		}

		public void Refresh()
		{
			if(Menu == null){
				BuildMenu();
			}
		}

		private void BuildMenu()
		{
			Menu = new NSMenu();
			// With auto-enabling off, every item stays enabled regardless of responder-chain
			// validation.
			Menu.AutoEnablesItems = false;
			Menu.Delegate = this;

			Menu.AddItem(new NSMenuItem(GetText.L._("Bring to Front"), delegate(object sender, EventArgs e) {
				GUI.Mac.AppDelegate.Instance.BringToFront();
			}));
			Menu.AddItem(NSMenuItem.SeparatorItem);
			Menu.AddItem(new NSMenuItem(GetText.L._("{0} Settings", Utilizr.Loadable<SharedDesktop.Brand.Config>.Instance.BrandName), delegate(object sender, EventArgs e) {
				GUI.Mac.AppDelegate.Instance.ShowSettings();
			}));
			Menu.AddItem(new NSMenuItem(GetText.L._("About"), delegate(object sender, EventArgs e) {
				// Sends the standard about-panel action to the shared application.
				var selector = new ObjCRuntime.Selector("orderFrontStandardAboutPanel:");
				NSApplication.SharedApplication.PerformSelector(selector, this, 0);
			}));

			CheckForUpdatesMenuItem = new NSMenuItem(GetText.L._("Check For Updates.."), delegate(object sender, EventArgs args) {
				GUI.Mac.AppDelegate.Instance.BringToFront ();
				var result = Engine.Mac.SSApp.AppState.UpdateManager.CheckForUpdatesAsync (Utilizr.Loadable<SharedDesktop.Settings>.Instance.ReleaseStream, true, null);
				// The updater is shown whenever the call returns a non-null result.
				if (result != null) {
					GUI.Mac.MainWindowController.Instance.ShowUpdater();
				}
			});
			Menu.AddItem (CheckForUpdatesMenuItem);

			TroubleShootingDataMenuItem = new NSMenuItem (GetText.L._("Generate troubleshooting data.."), delegate(object sender, EventArgs args) {
				Utilizr.Logging.Log.Info("LOGS", "Zipping log files");
				Utilizr.Logging.Log.Info ("SUPPORT", "Application version is: {0}", Engine.Mac.SSApp.VERSION_STRING);
				Utilizr.Logging.Log.Info ("SUPPORT", "Operating system is: {0}", Utilizr.Info.Platform.OSVersion.ToString ());
				Utilizr.Logging.Log.Info ("SUPPORT", "Thread culture is: {0}", System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag);
				var destinationFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create);

				// The format places the brand name first and the Unix timestamp second, giving a
				// Desktop file name such as Brand_<seconds>.zip.
				destinationFolder = System.IO.Path.Combine (destinationFolder, String.Format ("{1}_{0}.zip", DateTime.UtcNow.ToUnixTimestamp (DateTimeKind.Utc), Utilizr.Loadable<SharedDesktop.Brand.Config>.Instance.BrandName));

				// Success and failure each post a notification, and a failure is also logged
				// instead of propagating.
				try {
					Utilizr.Info.AppInfo.ZipLogs (destinationFolder);
					Engine.Mac.SSApp.AppState.NotificationManager.ShowAdHocNotification(GetText.L._("Troubleshooting data has been saved to your desktop"));
				} catch (Exception ex) {
					Engine.Mac.SSApp.AppState.NotificationManager.ShowAdHocNotification (GetText.L._ ("Failed to generate troubleshooting data"));
					Utilizr.Logging.Log.Exception (ex, "LOGS");
				}
			});
			Menu.AddItem (this.TroubleShootingDataMenuItem);

			Menu.AddItem (new NSMenuItem (GetText.L._("Exit"), delegate(Object sender, EventArgs e) {
				NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication);
			}));
		}
	}
}
