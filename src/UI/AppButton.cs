using System;
using AppKit;
using Foundation;
using Style;
using Util;

namespace UI
{
	/// <summary>
	/// Flat button with a white title on a rounded, coloured background. HighlightColor shows
	/// while the mouse is over it and BackgroundActiveColor while it is pressed; either falls back
	/// to BackgroundColor when unset.
	/// </summary>
	[Register ("AppButton")]
	public class AppButton : NSButton
	{
		Color _backgroundColor = Color.FromNSColor (ColorHelper.GREEN_COLOR);
		Color _backgroundActiveColor;
		Color _highlightColor;
		bool _hover;
		bool _pressed;

		public AppButton (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public AppButton (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public AppButton (string title)
		{
			Initialize ();
			Title = title;
		}

		void Initialize ()
		{
			WantsLayer = true;
			Bordered = false;
			FocusRingType = NSFocusRingType.None;
			UpdateBackground ();
		}

		public nfloat CornerRadius {
			get { return Layer.CornerRadius; }
			set { Layer.CornerRadius = value; }
		}

		public Color BackgroundColor {
			get { return _backgroundColor; }
			set {
				_backgroundColor = value;
				UpdateBackground ();
			}
		}

		public Color BackgroundActiveColor {
			get { return _backgroundActiveColor; }
			set {
				_backgroundActiveColor = value;
				UpdateBackground ();
			}
		}

		public Color HighlightColor {
			get { return _highlightColor; }
			set {
				_highlightColor = value;
				UpdateBackground ();
			}
		}

		/// <summary>
		/// Shown over the whole button; applied when the window next resets its cursor rects.
		/// </summary>
		public NSCursor Cursor { get; set; }

		/// <summary>
		/// Drawn white in the current Font, so set Title again after changing the font.
		/// </summary>
		public override string Title {
			get { return base.Title; }
			set {
				base.Title = value;
				AttributedTitle = ButtonHelper.ButtonTitleWithString (value ?? string.Empty, NSColor.White, Font);
			}
		}

		void UpdateBackground ()
		{
			var color = (_pressed ? _backgroundActiveColor : null) ?? (_hover ? _highlightColor : null) ?? _backgroundColor;
			Layer.BackgroundColor = color?.ToCGColor ();
		}

		public override void MouseDown (NSEvent theEvent)
		{
			_pressed = true;
			UpdateBackground ();
			// The button's own tracking runs here until the mouse is released.
			base.MouseDown (theEvent);
			_pressed = false;
			UpdateBackground ();
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			_hover = true;
			UpdateBackground ();
		}

		public override void MouseExited (NSEvent theEvent)
		{
			_hover = false;
			UpdateBackground ();
		}

		public override void UpdateTrackingAreas ()
		{
			foreach (var area in TrackingAreas ())
				RemoveTrackingArea (area);
			AddTrackingArea (new NSTrackingArea (Bounds, NSTrackingAreaOptions.ActiveAlways | NSTrackingAreaOptions.MouseEnteredAndExited, this, null));
		}

		public override void ResetCursorRects ()
		{
			if (Cursor != null)
				AddCursorRect (Bounds, Cursor);
		}
	}
}
