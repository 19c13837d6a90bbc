/*
 * An AppKit view registered with the Objective-C runtime under its class name, where both native
 * construction paths call an empty Initialize hook.
 */
using System;
using AppKit;
using Foundation;
using Util;
using View;
using ViewController;

namespace GUI.Mac
{
	[Register ("SmartScanResultView")]
	public class SmartScanResultView : NSView
	{
		public SmartScanResultView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public SmartScanResultView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
