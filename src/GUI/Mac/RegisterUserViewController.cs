/*
 * Controls the account registration form. AwakeFromNib builds the localized texts and the terms
 * line with links. It also sets validators and tab order, and wires Return and button clicks to
 * Register. Register validates the fields, then creates the account asynchronously. Meanwhile the
 * loggingIn flag disables the form and changes the button title. Success raises RegisterCompleted;
 * failure shows an alert. The login link only raises the Login event.
 */
using System;
using System.Linq;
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
    [Register("RegisterUserViewController")]
	public class RegisterUserViewController : NSViewController
	{
		/// <summary>
		/// Backing field of loggingIn; it blocks a second Register call while one is validating or
		/// waiting on the server.
		/// </summary>
		private bool _loggingIn = false;

		#region Constructors

		// Called when created from unmanaged code
		public RegisterUserViewController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RegisterUserViewController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public RegisterUserViewController () : base ("RegisterUserView", NSBundle.MainBundle)
		{
		}
		#endregion

		//strongly typed view accessor
		public new RegisterUserView View {
			get {
				return (RegisterUserView)base.View;
			}
		}

		/// <summary>
		/// The setter acts only when the value changes. The UI update is sent to the main thread
		/// because the account-creation callback also clears this flag.
		/// </summary>
		bool loggingIn {
			get { return _loggingIn; }
			set {
				if (_loggingIn != value) {
					_loggingIn = value;
					InvokeOnMainThread (() => {
						
						EnableForm (!value);
						if (value) {
							registerUser.Model.Title = GetText.L._ ("Please wait...");
						} else {
							registerUser.Model.Title = GetText.L._ ("Start Fixing Now");
						}
					});
				}
			}
		}

		public event EventHandler RegisterCompleted;
		public event EventHandler Login;

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialise ();
		}

		/// <summary>
		/// Passes first-responder status to the full name box, so the form opens with that field
		/// focused.
		/// </summary>
		public override bool BecomeFirstResponder ()
		{
			return fullname.BecomeFirstResponder ();
		}

		void Initialise ()
		{
			/// HEADER
			var largeTitle = GetText.L._ ("Create your FREE {0} Account", Utilizr.Loadable<SharedDesktop.Brand.Config>.Instance.BrandDisplayName);

			// Finds the brand name in the translated title. From there to the end of the string it
			// is formatted specially; with the brand at index 17 of a 30-character title, the
			// range is 17 to 29.
			int indexOf = largeTitle.IndexOf (Utilizr.Loadable<SharedDesktop.Brand.Config>.Instance.BrandDisplayName, StringComparison.Ordinal);
			titleLine1.AttributedStringValue = Util.NSStringUtil.FormatTitleString (largeTitle, titleLine1.Font, indexOf, largeTitle.Length - indexOf);

			titleLine2.StringValue = "& Register Your Free Copy!";

			fullname.PlaceholderText = GetText.L._ ("Full Name");
			emailAddress.PlaceholderText = GetText.L._ ("Email Address");
			password.PlaceholderText = GetText.L._ ("Password");

			// On Yosemite or later each field's Activated event submits; older systems use
			// ReturnAction instead. Either way, Return in any of the three boxes calls Register.
			if (Util.VersionHelper.IsYosemiteOrHigher ()) {
				fullname.Activated += (s, e) => Register ();
				emailAddress.Activated += (s, e) => Register ();
				password.Activated += (sender, e) => Register ();
			} else {
				fullname.ReturnAction += (s, e) => Register ();
				emailAddress.ReturnAction += (s, e) => Register ();
				password.ReturnAction += (sender, e) => Register ();
			}

			login.StringValue = GetText.L._ ("Login");

			// linkNormal colours the link phrases; linkHover colours the login link and the
			// register button background.
			NSColor linkNormal = Util.NSColorExtensions.FromHex (NSColor.Clear, "#29c3f6");
			NSColor linkHover = Util.NSColorExtensions.FromHex (NSColor.Clear, "#219cc5");

			var eula = GetText.L._ ("EULA");
			var terms = GetText.L._ ("Terms");
			var policy = GetText.L._ ("Policy Policies");
			var agreementText = GetText.L._ ("By creating an account you agree to our {0}, {1} and {2}", eula, terms, policy);

			var mutableString = new NSMutableAttributedString (agreementText);
			mutableString.BeginEditing ();

			mutableString.AddAttribute (NSStringAttributeKey.ParagraphStyle, new NSMutableParagraphStyle {
				Alignment = NSTextAlignment.Center
			}, new NSRange (0, terms.Length - 1));

			//EULA
			indexOf = agreementText.IndexOf (eula, StringComparison.Ordinal);
			var eulaLength = eula.Length;
			// Each of the three phrases gets a link attribute and the normal link colour. The
			// range starts where the phrase first appears in the formatted sentence and runs its
			// length.
			mutableString.AddAttribute (NSStringAttributeKey.Link, new NSUrl (AppState.WebsiteLinks.Terms), new NSRange (indexOf, eulaLength));
			mutableString.AddAttribute (NSStringAttributeKey.ForegroundColor, linkNormal, new NSRange (indexOf, eulaLength));

			//Terms
			indexOf = agreementText.IndexOf (terms, StringComparison.Ordinal);
			mutableString.AddAttribute (NSStringAttributeKey.Link, new NSUrl (AppState.WebsiteLinks.Terms), new NSRange (indexOf, terms.Length));
			mutableString.AddAttribute (NSStringAttributeKey.ForegroundColor, linkNormal, new NSRange (indexOf, terms.Length));

			//Policies
			indexOf = agreementText.IndexOf (policy);
			mutableString.AddAttribute (NSStringAttributeKey.Link, new NSUrl (AppState.WebsiteLinks.PrivacyPolicy), new NSRange (indexOf, policy.Length));
			mutableString.AddAttribute (NSStringAttributeKey.ForegroundColor, linkNormal, new NSRange (indexOf, policy.Length));

			mutableString.EndEditing ();

			// An NSTextField only makes link attributes clickable when it is selectable and allows
			// editing of text attributes.
			termsAndPolicies.Selectable = true;
			termsAndPolicies.AllowsEditingTextAttributes = true;
			termsAndPolicies.AttributedStringValue = mutableString;

			password.IsSecure = true;
			login.TextColor = linkHover;

			// The button title set here is swapped by loggingIn while a request is pending.
			ContentButtonViewModel model = new ContentButtonViewModel ();
			model.Title = GetText.L._ ("Start Fixing Now");
			model.BackgroundColor = Style.Color.FromNSColor (linkHover);
			model.ShowDisclosure = false;
			registerUser.Model = model;

			registerUser.Clicked += (object sender, EventArgs e) => Register ();
			login.Clicked += (object sender, EventArgs e) => {
				Login?.Invoke (sender, e);
			};

			// Name and password must be at least 3 characters; the email box uses the library's
			// email validator.
			fullname.InputValidater =   Utilizr.Validation.Validater.CreateNameValidater(minLength: 3);
			emailAddress.InputValidater = Utilizr.Validation.Validater.CreateEmailValidater();
			password.InputValidater = Utilizr.Validation.Validater.CreatePasswordValidater (minLength: 3);

			SetTabStops();
		}

		/// <summary>
		/// Tab moves through full name, email and password, then wraps back to full name.
		/// </summary>
		private void SetTabStops()
		{
			fullname.NextKeyView = emailAddress.TextView;
			emailAddress.NextKeyView = password.TextView;
			password.NextKeyView = fullname.TextView;
		}

		void EnableForm (bool enabled)
		{
			fullname.Enabled = enabled;
			emailAddress.Enabled = enabled;
			password.Enabled = enabled;
			registerUser.Enabled = enabled;
			login.Enabled = enabled;
		}

		/// <summary>
		/// Re-entry is refused while a request is pending. The fields are checked in order, and the
		/// first invalid one clears the flag and returns without sending anything. The server
		/// result is handled in the callback.
		/// </summary>
		void Register ()
		{
			if (loggingIn) {
				return;
			}
			// Set before validation so the form is disabled at once; each failing check below
			// clears it again to re-enable the form.
			loggingIn = true;


			var fullnameResult = fullname.InputValidater.Validate (fullname.Text);
			if (!fullnameResult.IsValid)
			{
				loggingIn = false;
				return;
			}

			var emailAddressResult = emailAddress.InputValidater.Validate (emailAddress.Text);
			if (!emailAddressResult.IsValid)
			{
				loggingIn = false;
				return;
			}

			var passwordResult = password.InputValidater.Validate (password.Text);
			if (!passwordResult.IsValid)
			{
				loggingIn = false;
				return;
			}

			AppState.CreateAccountAsync (fullname.Text, emailAddress.Text, password.Text, (ar) => {
				Log.Info (AppState.APIClient.ServiceUrl);
				// Cleared before the result is checked, so the form is re-enabled on both success
				// and failure.
				loggingIn = false;
				try {
					// If this throws, RegisterCompleted and the website login are skipped. The
					// exception message is then shown in a modal alert on the main thread.
					AppState.EndCreateAccount (ar);
					// Raised on the callback's thread, with null event arguments.
					RegisterCompleted?.Invoke (this, null);
					AppState.WebsiteLinks.LoginToWebsite (SharedDesktop.Website.SS_URL.POST_SIGNUP);
				} catch (Exception exc) {
					Log.Exception ("REGISTER", exc);
					InvokeOnMainThread (() => {
						Log.Info ("REGSITER", "showing alert");
						NSAlert al = new NSAlert ();
						al.MessageText = exc.Message;
						al.AddButton (GetText.L._ ("OK"));
						al.RunModal ();
					});

				}
			});
		}

		[Outlet]
		TextBox emailAddress { get; set; }

		[Outlet]
		TextBox fullname { get; set; }

		[Outlet]
		LinkButton login { get; set; }

		[Outlet]
		TextBox password { get; set; }

		[Outlet]
		ActionButton registerUser { get; set; }

		[Outlet]
		LinkTextField termsAndPolicies { get; set; }

		[Outlet]
		NSTextField titleLine1 { get; set; }

		[Outlet]
		NSTextField titleLine2 { get; set; }

		/// <summary>
		/// Disposes each outlet that is still set and then nulls it.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (emailAddress != null) {
				emailAddress.Dispose ();
				emailAddress = null;
			}

			if (fullname != null) {
				fullname.Dispose ();
				fullname = null;
			}

			if (login != null) {
				login.Dispose ();
				login = null;
			}

			if (password != null) {
				password.Dispose ();
				password = null;
			}

			if (registerUser != null) {
				registerUser.Dispose ();
				registerUser = null;
			}

			if (termsAndPolicies != null) {
				termsAndPolicies.Dispose ();
				termsAndPolicies = null;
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
