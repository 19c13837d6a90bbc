/*
 * A view that spins a loading image. Initialize adds the image view and makes it fill this view.
 * It re-centres the image's anchor point whenever the image's frame changes. The Animating
 * property adds or removes an endless rotation stored under a single layer key. Only the frame
 * constructor and AwakeFromNib run Initialize.
 */
using System;
using AppKit;
using Foundation;
using CoreAnimation;
using CoreGraphics;
using Extensions;

namespace View
{
	[Register("AppLoadingIndicator")]
	public class AppLoadingIndicator : NSView
	{
		NSImageView Image;
		NSObject FrameSizeChangeObserver;
		/// <summary>
		/// Layer key under which the rotation is stored and looked up.
		/// </summary>
		private const string AnimKey = "spinning";

		public AppLoadingIndicator (NSCoder coder) : base (coder)
		{
		}

		public AppLoadingIndicator (IntPtr handle) : base (handle)
		{
		}

		public AppLoadingIndicator (CGRect frameRect) : base (frameRect)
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
			Image = new NSImageView {
				Image = NSImage.ImageNamed ("button_loading"),
				WantsLayer = true,
			};
			AddSubview (Image);
			Image.BuildConstraint ().FillParentAndBuild ();
			Image.PostsFrameChangedNotifications = true;
			// Each frame change calls FixAnchorPoint with the centre point (0.5, 0.5), so the
			// rotation keeps turning about the middle after a resize.
			FrameSizeChangeObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSView.FrameChangedNotification, obj => {
				Image.FixAnchorPoint(new CGPoint(0.5f, 0.5f));
			}, Image);
		}

		protected override void Dispose (bool disposing)
		{
			// The notification centre observer is removed before base disposal.
			NSNotificationCenter.DefaultCenter.RemoveObserver (FrameSizeChangeObserver);
			base.Dispose (disposing);
		}

		public bool Animating {
			// True exactly while the image layer holds an animation under AnimKey.
			get { return (Image.Layer.AnimationForKey (AnimKey) != null); }
			set {
				if (value) {
					// The check avoids adding a second rotation when one is already running.
					if (!Animating) {
						Image.FixAnchorPoint (new CGPoint (0.5f, 0.5f));

						CABasicAnimation rotationAnimation = new CABasicAnimation ();
						rotationAnimation.KeyPath = "transform.rotation.z";
						rotationAnimation.Duration = 1.0;
						rotationAnimation.TimingFunction = CAMediaTimingFunction.FromName (CAMediaTimingFunction.Linear);
						rotationAnimation.From = NSNumber.FromFloat (0.0f);
						// The rotation goes from 0 to 2π radians in 1 second at linear timing, so
						// one full turn per second. It repeats int.MaxValue times and is not
						// removed when done.
						rotationAnimation.To = NSNumber.FromDouble (2 * Math.PI);
						rotationAnimation.RepeatCount = int.MaxValue;
						rotationAnimation.RemovedOnCompletion = false;

						Image.Layer.AddAnimation (rotationAnimation, AnimKey);
					}
				} else {
					if (Animating) {
						Image.Layer.RemoveAnimation (AnimKey);
					}
				}
			}
		}
	}
}
