/*
 * A plain view class registered for the setup interface; both native constructors call an empty
 * initializer.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;

namespace GUI.Mac
{
	[Register("InstallSDKView")]
	public class InstallSDKView : NSView
	{
		public InstallSDKView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public InstallSDKView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
