/*
 * A text field cell that draws its text centred vertically in the cell frame when the text fits,
 * and uses the standard title rect when it does not.
 */
using System;


using AppKit;
using CoreGraphics;

using Foundation;
using ObjCRuntime;

namespace View {
	[Register ("VerticallyCenteredTextFieldCell")]
	public class VerticallyCenteredTextFieldCell : NSTextFieldCell {
		public VerticallyCenteredTextFieldCell ()
		{
		}

		public VerticallyCenteredTextFieldCell (NSCoder coder) : base (coder)
		{
		}

		public VerticallyCenteredTextFieldCell (IntPtr handle) : base (handle)
		{
		}

		public VerticallyCenteredTextFieldCell (String aString) : base (aString)
		{
		}

		public VerticallyCenteredTextFieldCell (NSImage image) : base (image)
		{
		}

		public override void DrawInteriorWithFrame (CGRect cellFrame, NSView inView)
		{
			NSStringDrawingContext context = new NSStringDrawingContext ();
			// Draws into the centred rect, truncating the last visible line when the text
			// overflows.
			AttributedStringValue.DrawWithRect(TitleRectForBounds (cellFrame), NSStringDrawingOptions.UsesLineFragmentOrigin | NSStringDrawingOptions.TruncatesLastVisibleLine, context);
		}

		public override CGRect TitleRectForBounds (CGRect theRect)
		{
			var titleRect = base.TitleRectForBounds (theRect);
			// Measures the height the text needs at the width of the standard title rect.
			var bound = AttributedStringValue.BoundingRectWithSize (titleRect.Size, NSStringDrawingOptions.UsesLineFragmentOrigin | NSStringDrawingOptions.TruncatesLastVisibleLine);
			if (bound.Size.Height < titleRect.Size.Height) {
				// For example, a cell at y 0 with height 30 and text 14 high gives y = 0 + (30 -
				// 14) / 2 = 8; x and width come from the base title rect.
				bound.Location = new CGPoint (titleRect.Location.X, theRect.Location.Y + (theRect.Size.Height - bound.Size.Height) / 2);
				bound.Size = new CGSize (titleRect.Size.Width, bound.Size.Height);
			} else {
				return titleRect;
			}
			// The centred rect is passed through the base method again, so the cell's own title
			// insets still apply.
			return base.TitleRectForBounds (bound);
		}
	}
}
