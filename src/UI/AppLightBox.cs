using System;
using AppKit;
using Foundation;
using Extensions;
using CoreGraphics;

namespace UI
{
	/// <summary>
	/// Dimmed overlay showing one content view in its centre. It is hidden while it has no content
	/// and blocks clicks to the views behind it while shown.
	/// </summary>
	[Register ("AppLightBox")]
	public class AppLightBox : TouchBlockView
	{
		NSView _content;

		public AppLightBox (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public AppLightBox (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.Black.ColorWithAlphaComponent (0.5f).CGColor;
			Hidden = true;
		}

		/// <summary>
		/// When true the content is centred with constraints at its current size; otherwise its
		/// frame is centred once and follows resizes through its autoresizing mask.
		/// </summary>
		public bool AutoLayout { get; set; }

		public void SetContent (NSView content)
		{
			CloseCurrentContent ();

			_content = content;
			var size = content.Frame.Size;
			AddSubview (content);
			if (AutoLayout) {
				content.BuildConstraint ().H ().Width (size.Width).Center ().V ().Height (size.Height).Center ().Build ();
			} else {
				content.Frame = new CGRect ((Bounds.Width - size.Width) / 2, (Bounds.Height - size.Height) / 2, size.Width, size.Height);
				content.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.MaxYMargin;
			}
			Hidden = false;
		}

		public void CloseCurrentContent ()
		{
			if (_content != null) {
				_content.RemoveFromSuperview ();
				_content = null;
			}
			Hidden = true;
		}
	}
}
