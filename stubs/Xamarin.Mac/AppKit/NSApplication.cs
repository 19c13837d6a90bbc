// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
// Main does the main nib's job (creates the [Register("AppDelegate")] class and a main menu), calls
// DidFinishLaunching and runs ObjCRuntime.MainLoop on the calling thread until Terminate.
using System;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public interface INSApplicationDelegate { }

	public class NSApplicationDelegate : NSObject, INSApplicationDelegate
	{
		public NSApplicationDelegate () { }
		protected NSApplicationDelegate (NSObjectFlag t) : base (t) { }
		protected internal NSApplicationDelegate (IntPtr handle) : base (handle) { }

		public virtual void DidFinishLaunching (NSNotification notification) { }
		public virtual NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender) => NSApplicationTerminateReply.Now;
		public virtual void WillTerminate (NSNotification notification) { }
		public virtual bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows) => true;
	}

	public class NSApplication : NSResponder
	{
		static readonly object gate = new object ();
		static NSApplication shared;

		static NSApplication ()
		{
			NativeStandIn.Hook ();
		}

		NSApplication () { }

		public static void Init ()
		{
			lock (gate)
				shared ??= new NSApplication ();
		}

		public static NSApplication SharedApplication {
			get {
				Init ();
				return shared;
			}
		}

		public static void Main (string [] args)
		{
			var app = SharedApplication;
			if (app.Delegate == null) {
				var type = NibLoader.FindRegistered ("AppDelegate", typeof (NSObject));
				if (type != null)
					app.Delegate = (INSApplicationDelegate) NibLoader.Instantiate (type);
			}
			app.MainMenu ??= DefaultMainMenu ();
			MainLoop.Post (() => (app.Delegate as NSApplicationDelegate)?.DidFinishLaunching (NSNotification.FromName ("NSApplicationDidFinishLaunchingNotification", app)));
			MainLoop.Run ();
		}

		// The main nib's menu: the application menu, titled with the program's name.
		static NSMenu DefaultMainMenu ()
		{
			var appMenu = new NSMenu ("GUI.Mac");
			appMenu.AddItem (new NSMenuItem ("About GUI.Mac", (s, e) => SharedApplication.OrderFrontStandardAboutPanel (null)));
			appMenu.AddItem (NSMenuItem.SeparatorItem);
			appMenu.AddItem (new NSMenuItem ("Quit GUI.Mac", (s, e) => SharedApplication.Terminate (SharedApplication)));
			var main = new NSMenu ("Main Menu");
			main.AddItem (new NSMenuItem ("GUI.Mac") { Submenu = appMenu });
			return main;
		}

		public virtual INSApplicationDelegate Delegate { get; set; }
		public virtual NSMenu MainMenu { get; set; }
		public virtual bool Active { get; private set; }

		public virtual void ActivateIgnoringOtherApps (bool flag) => Active = true;

		[Export ("orderFrontStandardAboutPanel:")]
		public virtual void OrderFrontStandardAboutPanel (NSObject sender) { }

		// Asks ApplicationShouldTerminate, tells WillTerminate, then stops the main loop (Main returns).
		public virtual void Terminate (NSObject sender)
		{
			var d = Delegate as NSApplicationDelegate;
			if (d != null && d.ApplicationShouldTerminate (this) != NSApplicationTerminateReply.Now)
				return;
			d?.WillTerminate (NSNotification.FromName ("NSApplicationWillTerminateNotification", this));
			MainLoop.Stop ();
		}
	}
}
