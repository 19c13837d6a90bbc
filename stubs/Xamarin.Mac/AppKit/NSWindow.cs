// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
// Window and view controllers given a nib name load it through NibLoader: lazily, on the first Window/View.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSWindow : NSResponder
	{
		NSView contentView;
		readonly Dictionary<NSWindowButton, NSButton> buttons = new Dictionary<NSWindowButton, NSButton> ();

		public NSWindow () : this ((NSCoder) null) { }
		[Export ("initWithCoder:")]
		public NSWindow (NSCoder coder) : base (coder)
		{
			Frame = new CGRect (0, 0, 1000, 650);
			StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable;
			ContentView = new NSView { WantsLayer = true };
		}
		protected NSWindow (NSObjectFlag t) : base (t) { }
		protected internal NSWindow (IntPtr handle) : this ((NSCoder) null) { }

		public static class Notifications
		{
			/// <summary>
			/// Both return a fresh object and never call the handler, while AppKit registers it for
			/// the notification.
			/// </summary>
			public static NSObject ObserveDidChangeBackingProperties (EventHandler<NSNotificationEventArgs> handler) => new NSObject ();
			public static NSObject ObserveDidDeminiaturize (EventHandler<NSNotificationEventArgs> handler) => new NSObject ();
		}

		public event EventHandler DidMiniaturize;
		public event EventHandler WillClose;
		public event EventHandler DidBecomeKey;

		public virtual NSView ContentView {
			get => contentView;
			set {
				if (contentView != null)
					contentView.Window = null;
				contentView = value;
				if (value != null) {
					value.Window = this;
					value.Frame = new CGRect (CGPoint.Empty, Frame.Size);
				}
			}
		}
		public virtual string Title { get; set; } = string.Empty;
		/// <summary>
		/// Setting the frame leaves the content view's size unchanged here, whereas AppKit resizes
		/// the content view with the window.
		/// </summary>
		public virtual CGRect Frame { get; set; }
		public virtual NSWindowStyle StyleMask { get; set; }
		public virtual NSWindowTitleVisibility TitleVisibility { get; set; }
		public virtual bool TitlebarAppearsTransparent { get; set; }
		public virtual bool MovableByWindowBackground { get; set; }
		public virtual bool ReleasedWhenClosed { get; set; } = true;
		public virtual bool IsVisible { get; private set; }
		public virtual bool IsKeyWindow { get; private set; }
		public virtual NSResponder FirstResponder { get; private set; }

		public virtual NSButton StandardWindowButton (NSWindowButton b)
		{
			if (!buttons.TryGetValue (b, out var button))
				buttons [b] = button = new NSButton ();
			return button;
		}

		/// <summary>
		/// Other windows keep IsKeyWindow here, whereas in AppKit only one window is key at a time.
		/// </summary>
		public virtual void MakeKeyAndOrderFront (NSObject sender)
		{
			IsVisible = true;
			if (!IsKeyWindow) {
				IsKeyWindow = true;
				DidBecomeKey?.Invoke (this, EventArgs.Empty);
			}
		}

		public virtual void Close ()
		{
			WillClose?.Invoke (this, EventArgs.Empty);
			IsVisible = false;
			IsKeyWindow = false;
		}

		public virtual bool MakeFirstResponder (NSResponder aResponder)
		{
			if (FirstResponder != null && !FirstResponder.ResignFirstResponder ())
				return false;
			// The new responder is stored before it is asked, so it stays FirstResponder even when
			// BecomeFirstResponder refuses; AppKit makes the window itself first responder then.
			FirstResponder = aResponder;
			return aResponder?.BecomeFirstResponder () ?? true;
		}
		public virtual void InvalidateCursorRectsForView (NSView aView) { }
		public virtual void AwakeFromNib () { }
	}

	public class NSWindowController : NSResponder
	{
		NSWindow window;
		bool loaded;

		public NSWindowController () { }
		public NSWindowController (string windowNibName) { WindowNibName = windowNibName; }
		public NSWindowController (NSWindow window) { Window = window; }
		[Export ("initWithCoder:")]
		public NSWindowController (NSCoder coder) : base (coder) { }
		protected NSWindowController (NSObjectFlag t) : base (t) { }
		protected internal NSWindowController (IntPtr handle) : base (handle) { }

		public virtual string WindowNibName { get; }

		public virtual NSWindow Window {
			get {
				if (window == null && !loaded && WindowNibName != null) {
					loaded = true;
					WindowWillLoad ();
					LoadWindow ();
					WindowDidLoad ();
				}
				return window;
			}
			set => window = value;
		}

		public virtual void LoadWindow () => NibLoader.LoadWindow (this, WindowNibName, w => window = w);
		public virtual void WindowWillLoad () { }
		public virtual void WindowDidLoad () { }
		public virtual void AwakeFromNib () { }
		public virtual void Close () => window?.Close ();
	}

	public class NSViewController : NSResponder
	{
		NSView view;
		bool loading;

		public NSViewController () { }
		public NSViewController (string nibNameOrNull, NSBundle nibBundleOrNull) { NibName = nibNameOrNull; }
		[Export ("initWithCoder:")]
		public NSViewController (NSCoder coder) : base (coder) { }
		protected NSViewController (NSObjectFlag t) : base (t) { }
		protected internal NSViewController (IntPtr handle) : base (handle) { }

		public virtual string NibName { get; }

		public virtual NSView View {
			get {
				if (view == null && !loading) {
					loading = true;
					LoadView ();
					loading = false;
					if (view != null)
						ViewDidLoad ();
				}
				return view;
			}
			set => view = value;
		}

		public virtual void LoadView ()
		{
			if (NibName != null)
				NibLoader.LoadView (this, NibName, v => view = v);
			else
				view = NibLoader.CreateRootView (this, null);
		}

		public virtual void ViewDidLoad () { }
		public virtual void AwakeFromNib () { }
	}
}
