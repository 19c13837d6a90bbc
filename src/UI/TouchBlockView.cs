using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace UI
{
	/// <summary>
	/// Overlay that keeps every click and scroll for itself, so nothing behind it can be used
	/// while it is shown.
	/// </summary>
	[Register ("TouchBlockView")]
	public class TouchBlockView : NSView
	{
		public TouchBlockView (CGRect frame) : base (frame)
		{
		}

		public TouchBlockView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public TouchBlockView (NSCoder coder) : base (coder)
		{
		}

		public override void MouseDown (NSEvent theEvent)
		{
		}

		public override void MouseUp (NSEvent theEvent)
		{
		}

		public override void RightMouseDown (NSEvent theEvent)
		{
		}

		public override void ScrollWheel (NSEvent theEvent)
		{
		}
	}
}
