/*
 * NSView whose exported mouse-down, mouse-up and mouse-dragged handlers have empty bodies, so
 * those events stop here instead of passing to the next responder.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace ViewController
{
	[Register("SettingsView")]
	public class SettingsView : NSView
	{
		public SettingsView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public SettingsView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		private void Initialize()
		{

		}

		[Export("mouseDown:")]
		public void MouseDown(NSEvent theEvent)
		{

		}

		[Export("mouseUp:")]
		public void MouseUp(NSEvent theEvent)
		{

		}

		[Export("mouseDragged:")]
		public void MouseDragged(NSEvent theEvent)
		{

		}
	}
}
