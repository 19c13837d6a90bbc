// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public class NSResponder : NSObject
	{
		public NSResponder () { }
		public NSResponder (NSCoder coder) { }
		protected NSResponder (NSObjectFlag t) : base (t) { }
		protected internal NSResponder (IntPtr handle) : base (handle) { }

		public virtual bool BecomeFirstResponder () => true;
		public virtual bool ResignFirstResponder () => true;
		public virtual void MouseDown (NSEvent theEvent) { }
		public virtual void MouseUp (NSEvent theEvent) { }
		public virtual void MouseDragged (NSEvent theEvent) { }
		public virtual void MouseEntered (NSEvent theEvent) { }
		public virtual void MouseExited (NSEvent theEvent) { }
		public virtual void RightMouseDown (NSEvent theEvent) { }
		public virtual void ScrollWheel (NSEvent theEvent) { }
	}

	public class NSView : NSResponder
	{
		CGRect frame;
		CGRect? bounds;
		readonly List<NSView> subviews = new List<NSView> ();
		readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint> ();
		readonly List<NSTrackingArea> trackingAreas = new List<NSTrackingArea> ();
		bool wantsLayer;
		CALayer layer;
		NSWindow window;

		public NSView () { }
		public NSView (CGRect frameRect) { frame = frameRect; }
		[Export ("initWithCoder:")]
		public NSView (NSCoder coder) { WantsLayer = true; }
		protected NSView (NSObjectFlag t) : base (t) { }
		protected internal NSView (IntPtr handle) : base (handle) { }

		public static NSString FrameChangedNotification { get; } = new NSString ("NSViewFrameDidChangeNotification");

		public virtual CGRect Frame {
			get => frame;
			set {
				var resized = frame.Size != value.Size;
				frame = value;
				if (bounds.HasValue)
					bounds = new CGRect (bounds.Value.Location, value.Size);
				if (layer != null)
					layer.Frame = value;
				if (resized) {
					NeedsLayout = true;
					if (PostsFrameChangedNotifications)
						NSNotificationCenter.DefaultCenter.PostNotificationName (FrameChangedNotification.ToString (), this);
				}
			}
		}
		public virtual CGRect Bounds {
			get => bounds ?? new CGRect (CGPoint.Empty, frame.Size);
			set => bounds = value;
		}
		public virtual void SetFrameSize (CGSize newSize) => Frame = new CGRect (frame.Location, newSize);
		/// <summary>
		/// The whole Bounds is returned, while AppKit clips it to what enclosing scroll views and
		/// the window actually show.
		/// </summary>
		public virtual CGRect VisibleRect () => Bounds;
		public virtual bool IsFlipped => false;

		public virtual NSView Superview { get; private set; }
		public virtual NSView [] Subviews => subviews.ToArray ();
		public virtual NSWindow Window {
			get => window ?? Superview?.Window;
			internal set => window = value;
		}
		public virtual NSScrollView EnclosingScrollView {
			get {
				for (var v = Superview; v != null; v = v.Superview)
					if (v is NSScrollView s)
						return s;
				return null;
			}
		}

		public virtual void AddSubview (NSView aView)
		{
			AddSubview (aView, NSWindowOrderingMode.Above, null);
		}

		public virtual void AddSubview (NSView aView, NSWindowOrderingMode place, NSView otherView)
		{
			if (aView == null)
				return;
			var oldWindow = aView.Window;
			aView.Superview?.Detach (aView);
			var i = otherView == null ? -1 : subviews.IndexOf (otherView);
			if (i < 0)
				i = place == NSWindowOrderingMode.Below ? 0 : subviews.Count;
			else if (place == NSWindowOrderingMode.Above)
				i++;
			var newWindow = Window;
			if (oldWindow != newWindow)
				aView.TellTree (v => v.ViewWillMoveToWindow (newWindow));
			subviews.Insert (i, aView);
			aView.Superview = this;
			if (oldWindow != newWindow)
				aView.TellTree (v => v.ViewDidMoveToWindow ());
			NeedsLayout = true;
		}

		// AppKit tells a moved view and all of its subviews about the change of window.
		void TellTree (Action<NSView> message)
		{
			message (this);
			foreach (var v in subviews.ToArray ())
				v.TellTree (message);
		}

		// Like AppKit, removing a view drops the constraints of its former ancestors that refer to it.
		void Detach (NSView view)
		{
			WillRemoveSubview (view);
			subviews.Remove (view);
			view.Superview = null;
			for (var v = this; v != null; v = v.Superview)
				foreach (var c in v.constraints.Where (c => c.Involves (view)).ToList ())
					v.RemoveConstraint (c);
		}

		public virtual void RemoveFromSuperview ()
		{
			if (Superview == null)
				return;
			var hadWindow = Window != null;
			if (hadWindow)
				TellTree (v => v.ViewWillMoveToWindow (null));
			Superview.Detach (this);
			if (hadWindow)
				TellTree (v => v.ViewDidMoveToWindow ());
		}

		public virtual void WillRemoveSubview (NSView subview) { }
		public virtual void ViewWillMoveToWindow (NSWindow newWindow) { }
		public virtual void ViewDidMoveToWindow () { }

		public virtual bool Hidden { get; set; }
		public virtual nfloat AlphaValue { get; set; } = 1;
		public virtual string Identifier { get; set; }
		public virtual NSView NextKeyView { get; set; }
		public virtual NSFocusRingType FocusRingType { get; set; }
		public virtual NSViewResizingMask AutoresizingMask { get; set; }
		public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
		public virtual NSView Animator => this;
		public virtual CoreImage.CIFilter [] ContentFilters { get; set; }
		public virtual bool LayerUsesCoreImageFilters { get; set; }
		public virtual bool PostsFrameChangedNotifications { get; set; }

		public virtual bool WantsLayer {
			get => wantsLayer;
			set {
				wantsLayer = value;
				if (value && layer == null)
					Layer = MakeBackingLayer ();
			}
		}
		public virtual CALayer Layer {
			get => layer;
			set {
				layer = value;
				if (layer != null)
					layer.Frame = frame;
			}
		}
		public virtual CALayer MakeBackingLayer () => new CALayer ();

		public virtual bool NeedsDisplay { get; set; }
		public virtual bool NeedsLayout { get; set; }
		public virtual void DrawRect (CGRect dirtyRect) { }
		public virtual void Layout () { }
		/// <summary>
		/// Only calls Layout, top-down, where NeedsLayout is set; no constraint is solved and no
		/// frame changes, unlike an AppKit layout pass.
		/// </summary>
		public virtual void LayoutSubtreeIfNeeded ()
		{
			if (NeedsLayout) {
				NeedsLayout = false;
				Layout ();
			}
			foreach (var v in subviews.ToArray ())
				v.LayoutSubtreeIfNeeded ();
		}
		public virtual void AwakeFromNib () { }

		public virtual CGSize IntrinsicContentSize => new CGSize (-1, -1);

		public virtual NSLayoutConstraint [] Constraints => constraints.ToArray ();
		public virtual void AddConstraint (NSLayoutConstraint constraint)
		{
			if (constraint == null || constraints.Contains (constraint))
				return;
			constraint.Owner?.RemoveConstraint (constraint);
			constraint.Owner = this;
			constraints.Add (constraint);
			NeedsLayout = true;
		}
		public virtual void AddConstraints (NSLayoutConstraint [] constraints)
		{
			foreach (var c in constraints)
				AddConstraint (c);
		}
		public virtual void RemoveConstraint (NSLayoutConstraint constraint)
		{
			if (constraints.Remove (constraint))
				constraint.Owner = null;
		}
		public virtual void RemoveConstraints (NSLayoutConstraint [] constraints)
		{
			foreach (var c in constraints)
				RemoveConstraint (c);
		}

		readonly Dictionary<NSLayoutConstraintOrientation, float> hugging = new Dictionary<NSLayoutConstraintOrientation, float> ();
		public virtual void SetContentHuggingPriorityForOrientation (float priority, NSLayoutConstraintOrientation orientation) => hugging [orientation] = priority;

		public virtual NSTrackingArea [] TrackingAreas () => trackingAreas.ToArray ();
		/// <summary>
		/// Tracking areas are only kept here; nothing ever calls MouseEntered or MouseExited, as
		/// AppKit would.
		/// </summary>
		public virtual void AddTrackingArea (NSTrackingArea trackingArea) => trackingAreas.Add (trackingArea);
		public virtual void RemoveTrackingArea (NSTrackingArea trackingArea) => trackingAreas.Remove (trackingArea);
		public virtual void UpdateTrackingAreas () { }

		readonly List<(CGRect, NSCursor)> cursorRects = new List<(CGRect, NSCursor)> ();
		public virtual void ResetCursorRects () { }
		/// <summary>
		/// Kept but never used, so the cursor never changes over the rectangle as it would in
		/// AppKit.
		/// </summary>
		public virtual void AddCursorRect (CGRect aRect, NSCursor cursor) => cursorRects.Add ((aRect, cursor));

		/// <summary>
		/// Adds up frame origins along the superview chain, so bounds origins and flipped views are
		/// ignored, which AppKit takes into account; a null view gives window coordinates. Example:
		/// a view at (10, 20) inside one at (100, 50) maps (1, 1) to (111, 71).
		/// </summary>
		public virtual CGPoint ConvertPointToView (CGPoint aPoint, NSView aView)
		{
			var from = InWindow (this);
			var to = aView == null ? CGPoint.Empty : InWindow (aView);
			return new CGPoint (aPoint.X + from.X - to.X, aPoint.Y + from.Y - to.Y);
		}
		public virtual CGRect ConvertRectToView (CGRect aRect, NSView aView) => new CGRect (ConvertPointToView (aRect.Location, aView), aRect.Size);

		static CGPoint InWindow (NSView v)
		{
			nfloat x = 0, y = 0;
			for (; v != null; v = v.Superview) {
				x += v.frame.X;
				y += v.frame.Y;
			}
			return new CGPoint (x, y);
		}
	}

	public class NSTrackingArea : NSObject
	{
		public NSTrackingArea (CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo) { }
	}
}
