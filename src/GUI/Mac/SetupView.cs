/*
 * A plain view class registered for the setup interface; both native constructors call an empty
 * initializer.
 */
using System;
using AppKit;
using Foundation;
using View;
using static Engine.Mac.SSApp;
using CoreGraphics;
using Model;
using Utilizr;
using Utilizr.Logging;

namespace GUI.Mac
{
	[Register("SetupView")]
	public class SetupView : NSView
	{
		public SetupView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public SetupView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
