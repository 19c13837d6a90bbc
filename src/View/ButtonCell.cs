/*
 * Table cell holding one borderless, layer-backed NSButton with a light grey outline. The button
 * is centered vertically at 20 points high and inset 15 points from the trailing edge, and every
 * constructor builds it.
 */
using System;

using AppKit;
using CoreAnimation;
using CoreGraphics;
using Extensions;

namespace View
{
	public class ButtonCell : ItemCell
	{
		public ButtonCell(IntPtr handle) : base(handle)
		{
			Initialize ();
		}
		
		/// <Docs>Default Constructor</Docs>
		public ButtonCell() : base(false)
		{
			Initialize();
		}
		
		/// <Docs>Encoded Constructor</Docs>
		[Foundation.Export ("initWithCoder:")]
		public ButtonCell(Foundation.NSCoder coder) : base(coder)
		{
			Initialize ();
		}

		void Initialize()
		{
			Button = new NSButton (){ 
                   WantsLayer = true,
                   Bordered = false
			};
			Button.Font = NSFont.SystemFontOfSize(11.5f);
			Button.Layer.BorderColor = NSColor.LightGray.CGColor;
			Button.Layer.BorderWidth = 1;
			Button.Layer.CornerRadius = Button.Bounds.Height/2;
			AddSubview (Button);

			Button.BuildConstraint().V().Center().Height(20).H ().LeadingSpace(0).TrailingSpace (15).Build () ;

		}
			
		public override void Layout ()
		{
			base.Layout ();

			// The bounds are not sized yet when Initialize runs, so the radius is recomputed after
			// layout; a 20-point height gives a radius of 10, which is a pill shape.
			Button.Layer.CornerRadius = Button.Frame.Height/2;
		}

		[Foundation.Outlet]
		public AppKit.NSButton Button { get ; set; }
	}
}
