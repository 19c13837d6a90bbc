/*
 * Drives the sign-in form. Once the nib is loaded, it localises the labels, attaches validators to
 * the email and password boxes, and routes Return and button clicks to Login. Login validates both
 * fields and then calls the app state's asynchronous login. Its callback finishes the call and
 * either raises LoginCompleted or shows the error in a modal alert. The private loggingIn flag
 * blocks re-entry while a request is pending, and on the main thread it disables the form and
 * swaps the button title. Sign-up and forgotten-password clicks are only forwarded to their
 * events.
 */
using System;
using AppKit;
using Foundation;
using Model;
using Util;
using Utilizr;
using Utilizr.Logging;
using Utilizr.Validation;
using Utilizr.Rest;
using SharedDesktop.Brand;
using GetText;
using CyleRia;

namespace GUI.Mac
{
	
	[Register("LoginViewController")]
	public partial class LoginViewController: NSViewController, INSTextFieldDelegate
	{
		public LoginViewController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public LoginViewController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// A call to `new LoginViewController()` binds to this overload rather than the
		/// optional-parameter one, so no email is prefilled.
		/// </summary>
		public LoginViewController() : base("LoginView", NSBundle.MainBundle)
		{
		}

		string _preFilledEmail;
		
		/// <summary>
		/// Loads the same nib; a non-null email is copied into the email box during Initialise.
		/// </summary>
		public LoginViewController (string email = null) : base("LoginView", NSBundle.MainBundle)
		{
			this._preFilledEmail = email;
		}
		new public LoginView View {
			get { return (LoginView)base.View; }
		}

		bool _loggingIn;

		/// <summary>
		/// Only a real change does any work, so setting the same value twice neither re-enables nor
		/// relabels the form. The UI changes are posted to the main thread because the login
		/// callback also sets this flag.
		/// </summary>
		bool loggingIn {
			get { return _loggingIn; }
			set { 
				if (_loggingIn != value) {
					_loggingIn = value;

					InvokeOnMainThread (() => {
						EnableForm(!value);

						if (value) {
							signIn.Model.Title = L._("Please wait...");
						} else {
							signIn.Model.Title = L._("Sign In");
						}
					});

				}
			} 
		}

		public event EventHandler LoginCompleted;
		
		public event EventHandler SignUp;

		public event EventHandler ForgottenPassword;

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			Initialise();
		}

		/// <summary>
		/// Passes focus straight to the email field instead of keeping it on the controller.
		/// </summary>
		public override bool BecomeFirstResponder()
		{
			return emailAddress.BecomeFirstResponder();
		}

		void Initialise()
		{
			string fullText = L._("Sign in to your {0} Account", Config.Instance.BrandDisplayName);
			var brandStart = fullText.IndexOf(Config.Instance.BrandDisplayName);
			// The styled range runs from the brand name to the end of the text: with brand
			// "Brand", "Sign in to your Brand Account" gives start 16 and length 13, covering
			// "Brand Account".
			titleLine1.AttributedStringValue = NSStringUtil.FormatTitleString(fullText, titleLine1.Font, brandStart, fullText.Length - brandStart);

			titleLine2.StringValue = "& Start Protecting Now!";

			emailAddress.PlaceholderText = L._("Email Address");
			password.PlaceholderText = L._("Password");

			// Older systems hook ReturnAction instead of Activated; either way, pressing Return in
			// either field calls Login.
			if (VersionHelper.IsYosemiteOrHigher ()) {
				emailAddress.Activated += (s, e) => Login();
				password.Activated += (sender, e) => Login();
			} else {
				emailAddress.ReturnAction += (s, e) => Login();
				password.ReturnAction += (sender, e) => Login();
			}

			forgottenPassword.StringValue = L._("Forgotten Password?");
			signIn.StringValue = L._ ("Sign In");
			signUp.StringValue = L._("Sign Up");

			var linkColour = NSColor.Clear.FromHex("#219cc5");

			password.IsSecure = true;

			signUp.TextColor = linkColour;
			forgottenPassword.TextColor = linkColour;

			// The button starts with the idle title; loggingIn later overwrites only Title.
			signIn.Model = new ContentButtonViewModel()
			{
				Title = L._ ("Sign In"),
				BackgroundColor = Style.Color.FromNSColor(linkColour),
				ShowDisclosure = false
			};
			signIn.Clicked += (sender, e) => Login();
			signUp.Clicked += (sender, e) => {
				if (this.SignUp != null) {
					this.SignUp(this, new EventArgs());
				}
			};

			forgottenPassword.Clicked += (sender, e) => {
				if (this.ForgottenPassword != null) {
					this.ForgottenPassword(sender, e);
				}
			};

			emailAddress.InputValidater = Validater.CreateEmailValidater();
			password.InputValidater = Validater.CreatePasswordValidater(3);

			if (_preFilledEmail != null) {
				emailAddress.Text = _preFilledEmail;
			}

			SetTabStops ();
		}

		void SetTabStops()
		{
			// Tabbing between the two fields cycles email to password and back, landing on each
			// box's inner text view.
			emailAddress.NextKeyView = password.TextView;
			password.NextKeyView = emailAddress.TextView;

		}

		void EnableForm(bool enabled)
		{
			emailAddress.Enabled = enabled;
			password.Enabled = enabled;
			signIn.Enabled = enabled;
			signUp.Enabled = enabled;
			forgottenPassword.Enabled = enabled;
        }

		void Login()
		{
			// Repeated Return presses or clicks during a pending request are ignored.
			if (loggingIn)
				return;

			// The flag is set before validating so the form is disabled at once; each failing
			// check must clear it again, or the form stays locked.
			loggingIn = true;

			var emailResult = emailAddress.InputValidater.Validate(emailAddress.Text);

    		if (!emailResult.IsValid)
    		{
    			loggingIn = false;
    			return;
            }

			var pwResult = password.InputValidater.Validate(password.Text);

            if (!pwResult.IsValid)
    		{
                loggingIn = false;
                return;
            }

			// The flag is cleared before EndLoginAsync, so the form is re-enabled whether the
			// login succeeds or throws.
			Engine.Mac.SSApp.AppState.LoginAsync(this.emailAddress.Text, this.password.Text, (ar) => {
				Log.Info(Engine.Mac.SSApp.AppState.APIClient.ServiceUrl);
				loggingIn = false;
				try
				{
					// EndLoginAsync reports a failed login as an exception. An exception thrown by
					// a LoginCompleted handler lands in the same catch and is shown the same way.
					Engine.Mac.SSApp.AppState.EndLoginAsync(ar);
					if (this.LoginCompleted != null)
					{
						this.LoginCompleted(this, null);
					}
				}
				catch (Exception e) {

					Log.Exception ("LOGIN", e);
		
				
					// The alert is built and run modally on the main thread, showing the exception
					// message with a single OK button.
					InvokeOnMainThread (() => {
						Log.Info ("LOGIN", "showing alert");
						var alert = new NSAlert {
							MessageText = e.Message
						};

						alert.AddButton(L._("OK"));

						alert.RunModal();
					});
				
				}
			});
		}
	}

}
