using System;
using AppKit;
using Foundation;

namespace View
{
	/// <summary>
	/// Progress indicator that restarts its animation when a window is restored from the Dock, if
	/// it was animating before.
	/// </summary>
	[Register("SSProgressIndicator")]
	public class SSProgressIndicator : NSProgressIndicator
	{
		/// <summary>
		/// Token for the deminiaturize observer; disposing it stops the callback.
		/// </summary>
		NSObject DidDeminit;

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
			DidDeminit = NSWindow.Notifications.ObserveDidDeminiaturize ((s, e) => {
				// Restores animation only when it was last started and not explicitly stopped by
				// another sender.
				if (_internalState) {
					StartAnimation(this);
				}
			});
		}

		bool _internalState;

		public override void StartAnimation (Foundation.NSObject sender)
		{
			base.StartAnimation (sender);
			_internalState = true;
		}

		public override void StopAnimation (Foundation.NSObject sender)
		{
			base.StopAnimation (sender);
			// A stop sent with this indicator as the sender leaves the flag set, so a later
			// restore still restarts the animation; any other sender clears it.
			if (sender != this) {
				_internalState = false;
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && DidDeminit != null) {
				DidDeminit.Dispose ();
				DidDeminit = null;
			}

			base.Dispose (disposing);
		}
	}
}
