/*
 * An NSView registered under the name the nib uses, so the controller's View can be cast to it;
 * both native constructors call an empty Initialize hook.
 */
using System;
using View;
using AppKit;
using Foundation;
using Util;
using Utilizr;
using SharedDesktop.Brand;
using GetText;
using CyleRia.User;
using Utilizr.Rest;

namespace GUI.Mac
{
	[Register ("PaymentConfirmationView")]
	public class PaymentConfirmationView: NSView
	{
		public PaymentConfirmationView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		[Export ("initWithCoder:")]
		public PaymentConfirmationView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		void Initialize ()
		{
		}
	}
}
