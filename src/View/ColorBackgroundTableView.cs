/*
 * A table view whose background pass paints its BackgroundColor over the clip rect after the
 * default background drawing.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace View {
	[Register ("ColorBackgroundTableView")]
	public class ColorBackgroundTableView : NSTableView {

		public ColorBackgroundTableView(IntPtr p) : base (p) {
		}

		public override void DrawBackground (CGRect clipRect)
		{
			base.DrawBackground (clipRect);
			BackgroundColor.Set ();
			NSGraphics.RectFill (clipRect);
		}
	}
}
