/*
 * Draws a ring progress indicator: a full circle in EmptyColor, then an arc in LineColor whose
 * length is Value full turns. Every setter marks the view for redisplay.
 */
#region

using System;
using AppKit;
using CoreGraphics;
using Foundation;

#endregion

namespace View
{
	[Register ("CircularProgressView")]
	public class CircularProgressView : NSView
	{
		double _value;

		NSColor _emptyColor = NSColor.LightGray;

		public NSColor EmptyColor
		{
			get { return _emptyColor; }
			set { 
				_emptyColor = value;
				NeedsDisplay = true;
			}
		}

		NSColor _lineColor = NSColor.Red;

		public NSColor LineColor
		{
			get { return _lineColor; }
			set { 
				_lineColor = value;
				NeedsDisplay = true;
			}
		}

		public double Value
		{
			get { return _value; }
			set {
				_value = value;
				NeedsDisplay = true;
			}
		}

		public CircularProgressView ()
		{
		}

		public override void DrawRect (CGRect dirtyRect)
		{
			base.DrawRect (dirtyRect);

			// Stroke width and radius follow the width only: for a width of 90, lineWidth is 5 and
			// radius is 42.5. The stroke then spans 40 to 45 from the centre and stays inside the
			// bounds.
			var lineWidth = Bounds.Width / 18;
			var radius = Bounds.Width / 2 - lineWidth / 2;
			var context = NSGraphicsContext.CurrentContext.GraphicsPort;
			context.AddEllipseInRect (new CGRect (Bounds.Width / 2 - radius, Bounds.Height / 2 - radius, 2 * radius, 2 * radius));
			EmptyColor.SetStroke ();
			context.SetLineWidth (lineWidth);
			context.StrokePath ();


			nfloat start = (nfloat)(Math.PI / 2);

			LineColor.SetStroke ();
			// The arc starts at π/2 and ends Value turns away; with Value 0.25 it ends at angle 0,
			// a quarter of the ring.
			context.AddArc ((nfloat)(Bounds.Width / 2.0), (nfloat)(Bounds.Height / 2.0), radius, start, start - (nfloat)(Value * (Math.PI*2)), true);

			context.StrokePath ();
		}
	}
}
