// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public interface INSMenuDelegate { }

	public class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem> ();

		public NSMenu () { }
		public NSMenu (string aTitle) { Title = aTitle; }

		public virtual string Title { get; set; } = string.Empty;
		public virtual bool AutoEnablesItems { get; set; } = true;
		public virtual NSObject Delegate { get; set; }
		public virtual NSMenuItem [] ItemArray () => items.ToArray ();
		public virtual void AddItem (NSMenuItem newItem) => items.Add (newItem);

		// A choice made in code, as a user's would be: raises the item's Activated.
		public virtual void PerformActionForItem (nint index)
		{
			var item = index >= 0 && index < items.Count ? items [(int) index] : null;
			if (item != null && item.Enabled)
				item.Perform ();
		}
	}

	public class NSMenuItem : NSObject
	{
		public NSMenuItem () { }
		public NSMenuItem (string title) { Title = title; }
		public NSMenuItem (string title, EventHandler handler) : this (title) { Activated += handler; }

		public static NSMenuItem SeparatorItem => new NSMenuItem ();

		public event EventHandler Activated;

		public virtual string Title { get; set; } = string.Empty;
		public virtual bool Hidden { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public virtual NSMenu Submenu { get; set; }
		public virtual bool HasSubmenu => Submenu != null;

		internal void Perform () => Activated?.Invoke (this, EventArgs.Empty);
	}

	public class NSStatusBar : NSObject
	{
		public static NSStatusBar SystemStatusBar { get; } = new NSStatusBar ();

		readonly List<NSStatusItem> items = new List<NSStatusItem> ();

		/// <summary>
		/// The requested length is ignored and the item is only kept in a list, while AppKit sizes
		/// the item in the menu bar from it.
		/// </summary>
		public virtual NSStatusItem CreateStatusItem (NSStatusItemLength length)
		{
			var item = new NSStatusItem ();
			lock (items)
				items.Add (item);
			return item;
		}

		public virtual void RemoveStatusItem (NSStatusItem item)
		{
			lock (items)
				items.Remove (item);
		}
	}

	public class NSStatusItem : NSObject
	{
		public virtual NSMenu Menu { get; set; }
		public virtual NSImage Image { get; set; }
		public virtual NSStatusBarButton Button { get; } = new NSStatusBarButton ();
	}

	public class NSStatusBarButton : NSButton
	{
	}

	// Runs no dialog: RunModal answers at once with the first button.
	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string> ();

		public virtual string MessageText { get; set; } = string.Empty;
		public virtual string InformativeText { get; set; } = string.Empty;

		public virtual NSButton AddButton (string title)
		{
			buttons.Add (title);
			return new NSButton { Title = title };
		}

		public virtual nint RunModal () => (nint) (long) NSAlertButtonReturn.First;
	}

	public class NSRunningApplication : NSObject
	{
		public virtual string BundleIdentifier { get; internal set; }
	}

	// Icons are blank images; opening a URL or file is recorded and answers true.
	public class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		readonly List<string> opened = new List<string> ();

		/// <summary>
		/// Lists one application with a null BundleIdentifier, unlike AppKit, which lists every
		/// running application.
		/// </summary>
		public virtual NSRunningApplication [] RunningApplications => new [] { new NSRunningApplication () };

		public virtual NSImage IconForFile (string fullPath) => new NSImage (new CGSize (32, 32));
		public virtual NSImage IconForFileType (string fileType) => new NSImage (new CGSize (32, 32));

		/// <summary>
		/// Only tells a folder, a folder ending in .app, an existing file and a missing path apart,
		/// and never sets outError, whereas AppKit gives the file's type identifier and fills
		/// outError on failure.
		/// </summary>
		public virtual string TypeOfFile (string absoluteFilePath, out NSError outError)
		{
			outError = null;
			if (Directory.Exists (absoluteFilePath))
				return absoluteFilePath.EndsWith (".app", StringComparison.Ordinal) ? "com.apple.application-bundle" : "public.folder";
			return File.Exists (absoluteFilePath) ? "public.data" : null;
		}

		public virtual bool SelectFile (string fullPath, string rootFullPath) => Record (fullPath);
		public virtual bool OpenUrl (NSUrl url) => Record (url?.ToString ());
		public virtual bool OpenFile (string fullPath) => Record (fullPath);

		bool Record (string what)
		{
			lock (opened)
				opened.Add (what);
			return true;
		}
	}

	public class NSAnimationContext : NSObject
	{
		public static NSAnimationContext CurrentContext { get; } = new NSAnimationContext ();
		public static void BeginGrouping () { }
		public static void EndGrouping () { }
		/// <summary>
		/// Runs the changes and then the completion handler at once on the calling thread; AppKit
		/// animates over Duration and calls the handler when the animation ends.
		/// </summary>
		public static void RunAnimation (Action<NSAnimationContext> changes, Action completionHandler)
		{
			changes (CurrentContext);
			completionHandler?.Invoke ();
		}

		public virtual double Duration { get; set; } = 0.25;
	}

	public class NSBox : NSView
	{
		public NSBox () { }
		[Export ("initWithCoder:")]
		public NSBox (NSCoder coder) : base (coder) { }
		protected internal NSBox (IntPtr handle) : base (handle) { }

		public virtual NSBoxType BoxType { get; set; }
	}

	public class NSStackView : NSView
	{
		readonly Dictionary<NSStackViewGravity, List<NSView>> gravities = new Dictionary<NSStackViewGravity, List<NSView>> ();

		public NSStackView () { }
		[Export ("initWithCoder:")]
		public NSStackView (NSCoder coder) : base (coder) { }
		protected internal NSStackView (IntPtr handle) : base (handle) { }

		List<NSView> Gravity (NSStackViewGravity g)
		{
			if (!gravities.TryGetValue (g, out var list))
				gravities [g] = list = new List<NSView> ();
			return list;
		}

		public virtual NSView [] ViewsInGravity (NSStackViewGravity gravity) => Gravity (gravity).ToArray ();

		public virtual void InsertView (NSView aView, nuint index, NSStackViewGravity gravity)
		{
			var list = Gravity (gravity);
			list.Remove (aView);
			list.Insert ((int) Math.Min ((ulong) index, (ulong) list.Count), aView);
			if (aView.Superview != this)
				AddSubview (aView);
		}

		public override void WillRemoveSubview (NSView subview)
		{
			foreach (var list in gravities.Values)
				list.Remove (subview);
		}
	}
}
