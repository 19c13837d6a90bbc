/*
 * An overlay scroller that draws only a translucent white rounded knob with no slot, and brightens
 * the knob while the mouse is over the scroller.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

  namespace View {
	[Register ("NoBackgroundScroller")]
	public class NoBackgroundScroller : NSScroller
	{
		/// <summary>
		/// White at 20% alpha normally and 40% while hovered.
		/// </summary>
		static NSColor BaseColor = NSColor.FromDeviceWhite (1, 0.20f);
		static NSColor HighlightedColor = NSColor.FromDeviceWhite(1, 0.40f);

		NSColor Color = BaseColor;
		public NoBackgroundScroller (IntPtr handle) : base (handle)
		{
		   Initialize ();
		}

	    [Export ("initWithCoder:")]
	    public NoBackgroundScroller (NSCoder coder) : base(coder){
	        Initialize ();
	    }

	    private void Initialize(){
			// InVisibleRect makes the area follow the visible rect, so the Bounds at construction
			// do not matter. Events arrive only while the app is active.
			var trackingArea = new NSTrackingArea (this.Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect, this, null);
			this.AddTrackingArea (trackingArea);
			KnobStyle = NSScrollerKnobStyle.Light;
			ScrollerStyle = NSScrollerStyle.Overlay;
	    }

		public override void ViewWillMoveToWindow (NSWindow newWindow)
		{
			base.ViewWillMoveToWindow (newWindow);
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			base.MouseEntered (theEvent);
			// Swaps the fill color and requests a redraw so DrawKnob uses it.
			Color = HighlightedColor;
			NeedsDisplay = true;
		}

		public override void MouseExited (NSEvent theEvent)
		{
			base.MouseExited (theEvent);
			Color = BaseColor;
			NeedsDisplay = true;
		}

	    public override void DrawKnob ()
	    {
	        // Insets by 4 on each horizontal side, so a 15-point-wide knob becomes 7 wide with a
	        // 3.5 corner radius, giving fully round ends.
	        var rect = RectForPart (NSScrollerPart.Knob).Inset (4, 0);
	        var bezier = new NSBezierPath ();
	        bezier.AppendPathWithRoundedRect (rect, rect.Width / 2, rect.Width / 2);
	        Color.SetFill ();
	        bezier.Fill ();

	    }

	    /// <summary>
	    /// Left empty so no track is drawn behind the knob.
	    /// </summary>
	    public override void DrawKnobSlot (CGRect slotRect, bool highlight)
	    {
	    }
	}
}
