/*
 * Draws a bar centred vertically in its bounds, with a full-width track view under a fill view,
 * both re-framed by UpdateBar on each Percent change and each layout pass.
 */
using System;
using AppKit;
using CoreGraphics;
using Util;

namespace SeverityBar
{
	/// <summary>
	/// Rounded bar filled to Percent (0 to 100) of its width, in the colour of that severity
	/// level, e.g. 70 fills 70% in amber.
	/// </summary>
	public class SeverityBar : NSView
	{
		const float BarHeight = 8;

		NSView _track;
		NSView _fill;
		float _percent;

		public SeverityBar ()
		{
			WantsLayer = true;

			_track = new NSView { WantsLayer = true };
			_track.Layer.BackgroundColor = ColorHelper.DIVIDER_COLOR.CGColor;
			_track.Layer.CornerRadius = BarHeight / 2;
			AddSubview (_track);

			_fill = new NSView { WantsLayer = true };
			_fill.Layer.CornerRadius = BarHeight / 2;
			// The fill is added after the track, so it draws on top of it.
			AddSubview (_fill);

			UpdateBar ();
		}

		public float Percent {
			get { return _percent; }
			set {
				_percent = value;
				UpdateBar ();
			}
		}

		public override void Layout ()
		{
			base.Layout ();
			UpdateBar ();
		}

		void UpdateBar ()
		{
			// For example, a 20-high view places the 8-high bar at y = 6.
			var y = (Bounds.Height - BarHeight) / 2;
			_track.Frame = new CGRect (0, y, Bounds.Width, BarHeight);
			// For example, a 200-wide bar at Percent 25 gets a 50-wide fill.
			_fill.Frame = new CGRect (0, y, Bounds.Width * _percent / 100, BarHeight);
			_fill.Layer.BackgroundColor = (_percent / 100).ToState ().Color ().CGColor;
		}
	}
}
