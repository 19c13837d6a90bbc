/*
 * A horizontal bar with rounded ends: a light-grey background view under a green bar view whose
 * width follows Progress.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;

namespace View {
	[Register ("ProgressBarView")]
	public class ProgressBarView : NSView{
		private NSView BackgroundView;
		private NSView BarView;

		private float _progress;

		public ProgressBarView (IntPtr handle) : base (handle){
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public ProgressBarView (NSCoder coder) : base (coder){
			Initialize ();
		}

		void Initialize(){
			WantsLayer = true;

			BackgroundView = new NSView () {
				WantsLayer = true
			};
			BackgroundView.Frame = Bounds;
			BackgroundView.Layer.BackgroundColor = NSColor.LightGray.CGColor;
			BackgroundView.Layer.CornerRadius = Frame.Height / 2;
			AddSubview (BackgroundView);

			BarView = new NSView () {
				WantsLayer = true
			};
			BarView.Frame = Bounds;
			BarView.Layer.BackgroundColor = Util.ColorHelper.GREEN_COLOR.CGColor;
			BarView.Layer.CornerRadius = Layer.Bounds.Height / 2;
			AddSubview (BarView);

			// Must run after BarView is created, since the setter resizes it; the bar starts at
			// zero width.
			Progress = 0;
		}

		public float Progress{
			get {return _progress;}
			set{
				_progress = value;
				// Progress is a fraction of the full width; for example, 0.25 on a 200-point-wide
				// view gives a 50-point bar, and 1 fills the view.
				BarView.Frame = new CGRect (0, 0, Bounds.Width * _progress, Bounds.Height);
			}
		}
	}
}
