using Foundation;

namespace GUI.Mac
{
	partial class LoginViewController
	{
		[Outlet]
		TextBox emailAddress { get; set; }

		[Outlet]
		LinkButton forgottenPassword { get; set; }

		[Outlet]
		TextBox password { get; set; }

		[Outlet]
		View.ActionButton signIn { get; set; }

		[Outlet]
		LinkButton signUp { get; set; }

		[Outlet]
		AppKit.NSTextField titleLine1 { get; set; }

		[Outlet]
		AppKit.NSTextField titleLine2 { get; set; }
		
		void ReleaseDesignerOutlets ()
		{
			if (emailAddress != null) {
				emailAddress.Dispose ();
				emailAddress = null;
			}

			if (forgottenPassword != null) {
				forgottenPassword.Dispose ();
				forgottenPassword = null;
			}

			if (password != null) {
				password.Dispose ();
				password = null;
			}

			if (signIn != null) {
				signIn.Dispose ();
				signIn = null;
			}

			if (signUp != null) {
				signUp.Dispose ();
				signUp = null;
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
