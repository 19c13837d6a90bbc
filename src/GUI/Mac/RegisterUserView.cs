/*
 * A plain view class registered for the registration interface; both native constructors call an
 * empty initializer.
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
	[Register("RegisterUserView")]
	public class RegisterUserView : NSView
	{
		public RegisterUserView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public RegisterUserView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
