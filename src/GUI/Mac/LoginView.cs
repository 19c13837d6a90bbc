/*
 * A view registered for the login interface. It holds outlets for a close button, email and
 * password boxes, sign-in and sign-up controls and two title lines. Its constructors only call an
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
	[Register("LoginView")]
	public class LoginView : NSView
	{
		public LoginView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public LoginView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		[Outlet]
		NSButton closeButton { get; set; }

		[Outlet]
		TextBox emailAddress { get; set; }

		[Outlet]
		TextBox password { get; set; }

		[Outlet]
		ActionButton signInButton { get; set; }

		[Outlet]
		NSTextField signUpButton { get; set; }

		[Outlet]
		NSTextField titleLine1 { get; set; }

		[Outlet]
		NSTextField titleLine2 { get; set; }

		/// <summary>
		/// Disposes each outlet that is still set and then nulls it, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (closeButton != null) {
				closeButton.Dispose ();
				closeButton = null;
			}

			if (emailAddress != null) {
				emailAddress.Dispose ();
				emailAddress = null;
			}

			if (password != null) {
				password.Dispose ();
				password = null;
			}

			if (signInButton != null) {
				signInButton.Dispose ();
				signInButton = null;
			}

			if (signUpButton != null) {
				signUpButton.Dispose ();
				signUpButton = null;
			}

			if (titleLine1 != null) {
				titleLine1.Dispose ();
				titleLine1 = null;
			}

			if (titleLine2 != null) {
				titleLine2.Dispose ();
				titleLine2 = null;
			}
		}
	}
}
