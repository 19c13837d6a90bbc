/*
 * A progress indicator that remembers whether it was told to animate. When a window is restored
 * from the Dock, it restarts the animation if that flag is set. Stops that it issues to itself
 * leave the flag unchanged.
 */
using System;
using AppKit;
using Foundation;

namespace View
{
	[Register("SSProgressIndicator")]
	public class SSProgressIndicator : NSProgressIndicator
	{
		NSObject DeminiaturizeObserver;

		public SSProgressIndicator (NSCoder coder) : base (coder)
		{
		}

		public SSProgressIndicator (IntPtr handle) : base (handle)
		{
		}

		public SSProgressIndicator (CoreGraphics.CGRect frameRect) : base(frameRect)
		{
			Initialize ();
		}
			
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialize ();
		}

		void Initialize ()
		{
			// The handler is built without a window filter, so it runs on the deminiaturize
			// notification of windows in general.
			DeminiaturizeObserver = NSWindow.Notifications.ObserveDidDeminiaturize ((s, e) => {
				if (_animating) {
					StartAnimation(this);
				}
			});
		}

		bool _animating;

		public override void StartAnimation (Foundation.NSObject sender)
		{
			base.StartAnimation (sender);
			_animating = true;
		}

		public override void StopAnimation (Foundation.NSObject sender)
		{
			base.StopAnimation (sender);
			// A stop sent by the indicator itself keeps the flag set, so a later deminiaturize can
			// restart it; any other sender clears it.
			if (sender != this) {
				_animating = false;
			}
		}

		protected override void Dispose (bool disposing)
		{
			// The observer is disposed only on explicit disposal, and only once.
			if (disposing && DeminiaturizeObserver != null) {
				DeminiaturizeObserver.Dispose ();
				DeminiaturizeObserver = null;
			}

			base.Dispose (disposing);
		}
	}
}
