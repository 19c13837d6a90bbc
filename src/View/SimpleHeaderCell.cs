/*
 * A table header cell that draws all of itself. It fills the cell with FillColor and draws a
 * one-point divider strip at the frame's Bottom edge, with another at Top if DrawTopLine is set.
 * It then draws the title in 12.5-point bold at the left edge, vertically centred. Highlight only
 * repeats the normal drawing, so a pressed header looks unchanged.
 */
using System;
using AppKit;
using CoreGraphics;
using Extensions;

namespace View
{
	public class SimpleHeaderCell : NSTableHeaderCell
	{
		public NSColor FillColor { get; set; } = NSColor.White;

		public SimpleHeaderCell()
		{
			DrawsBackground = false;
		}

		public SimpleHeaderCell(IntPtr handle) : base (handle)
		{
			DrawsBackground = false;
		}

		public bool DrawTopLine { get; set; }

		public override void DrawInteriorWithFrame(CGRect cellFrame, NSView inView) 
		{
			var stringAttributes = new NSStringAttributes {
				Font = NSFont.BoldSystemFontOfSize (12.5f),
			};

			var size = NSStringDrawing.StringSize (this.Title,stringAttributes);
			// The y value comes from the frame height alone. For example, a frame 24 high with
			// text 15 high gives y = 12 − 7.5 = 4.5.
			NSStringDrawing.DrawAtPoint (this.Title, new CGPoint (cellFrame.Left, cellFrame.Height / 2 - size.Height / 2), stringAttributes);
		}

		public override void Highlight(bool highlight, CGRect withFrame, NSView inView) 
		{	
			DrawWithFrame (withFrame, inView);
		}

		public override void DrawWithFrame(CGRect cellFrame, NSView inView) 
		{
			FillColor.SetFill ();
			NSGraphics.RectFill (cellFrame);

			Util.ColorHelper.DIVIDER_COLOR.SetFill ();
			NSGraphics.RectFill (new CGRect (cellFrame.Left, cellFrame.Bottom - 1, cellFrame.Width, 1));

			if (DrawTopLine)
				NSGraphics.RectFill (new CGRect (cellFrame.Left, cellFrame.Top, cellFrame.Width, 1));

			DrawInteriorWithFrame(cellFrame, inView);
		}
	}
}
