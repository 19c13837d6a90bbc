/*
 * Drives the settings panel: it styles the nib's labels, binds each checkbox to a
 * SettingsViewModel property and resets all control states whenever the view model reports a
 * change. The change-password panel is built on demand. The action button toggles between
 * SetupPassword, which inserts password, confirm and save rows into the stack view below
 * changePasswordContainer, and RemovePassword, which takes them out. ChangePassword validates both
 * fields, locks the inputs and calls the app state's asynchronous password change, restoring the
 * controls on the main thread when it completes.
 */
using System;

namespace ViewController
{
	using System.ComponentModel;
	using System.Linq;
	using AppKit;
	using Extensions;
	using Foundation;
	using GUI.Mac;
	using Util;
	using GetText;
	using Model;
	using SharedDesktop;
	using CyleRia.User;
	using Style;
	using Utilizr;
	using Utilizr.Validation;
	using View;

	[Register("SettingsViewController")]
	public class SettingsViewController : NSViewController, IViewControllerDisplayer
	{
		/// <summary>
		/// True from the moment a password change is sent until its callback runs. It blocks a
		/// second submission and keeps the panel from closing in between.
		/// </summary>
		private bool IsUpdatingPassword { get; set; }
		public Validater NewPasswordValidater { get; set; }
		public Validater ConfirmNewPasswordValidater { get; set; }
		/// <summary>
		/// The password panel's controls are null while the panel is closed; TogglePassword tests
		/// passwordField for null to tell the two states apart.
		/// </summary>
		private TextBox passwordField; 
		private TextBox confirmPasswordField;
		private NSView passwordBg;
		private NSView confirmPasswordBg;
		private NSView saveButtonContainer;
		private UI.AppButton savePasswordButton;
		private NSProgressIndicator passwordProgress;

		#region Init

		/// <summary>
		/// Every constructor leaves initializing to AwakeFromNib, when the outlets are connected,
		/// so Initialize runs once for each path.
		/// </summary>
		public SettingsViewController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public SettingsViewController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the controller from the SettingsView nib in the main bundle; AwakeFromNib then
		/// does the setup.
		/// </summary>
		public SettingsViewController () : base ("SettingsView", NSBundle.MainBundle)
		{
        }
		
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			Initialize ();
		}
		
		private void Initialize()
		{
			NewPasswordValidater = Validater.CreatePasswordValidater(6);

			// Reads passwordField.Text each time it validates, not when it is created, so it
			// compares against whatever the first field holds at that moment. A rule failure and a
			// mismatch can both be reported, because the mismatch message is appended to the base
			// result.
			ConfirmNewPasswordValidater = new Validater(input => {
				var baseValidater = Validater.CreatePasswordValidater(6);
				var baseValidation = baseValidater.Validate(input);
				if (input != passwordField.Text)
				{
					baseValidation.IsValid = false;
					baseValidation.Messages.Add(L._("The new password and confirm password do not match"));
				}
				return baseValidation;
			});

			StartupTitle.Font = NSFont.BoldSystemFontOfSize(12);
			StartupTitle.TextColor = Color.ParseHex ("#333333").ToNSColor();

			NotificationsTitl.Font = NSFont.BoldSystemFontOfSize(12);
			NotificationsTitl.TextColor = Color.ParseHex ("#333333").ToNSColor();

			changePasswordTitle.Font = NSFont.BoldSystemFontOfSize(12);
			changePasswordTitle.TextColor = Color.ParseHex ("#333333").ToNSColor();

			emailLabel.Font = NSFont.SystemFontOfSize(12);
			emailLabel.TextColor = Color.ParseHex ("#333333").ToNSColor();

			planLabel.Font 	 = NSFont.SystemFontOfSize(12);
			planLabel.TextColor = Color.ParseHex ("#333333").ToNSColor();

			// The view model is created and subscribed before LoadViewModel reads it. After that,
			// any setter's PropertyChanged makes RefreshViewModel re-read every property.
			ViewModel = new SettingsViewModel();
			ViewModel.PropertyChanged += HandlePropertyChangedEventHandler;
			
			// The close button is hidden, but its handler is still attached and clears
			// MainWindowController's ShowSettings if the button is shown.
			crossButton.Hidden = true;
			crossButton.Activated += delegate
			{ 
				MainWindowController.Instance.ShowSettings = false;
			};

			changePasswordButton.Activated += delegate
			{
				TogglePassword();
			};

			var model = new ContentButtonViewModel();
			model.Title = L._("Logout");
			model.BackgroundColor = Style.Color.FromNSColor (ColorHelper.GREEN_COLOR);
			logout.Model = model;

			logout.Clicked += delegate
			{
				Engine.Mac.SSApp.AppState.LogOut (true, null); 
			};
			// realtimeCheck and vpnCheck both end up hidden, yet LoadViewModel still binds them
			// and RefreshViewModel still sets their states.
			realtimeCheck.Hidden = true;
			LoadViewModel ();
			vpnCheck.Hidden = true;
		}
		#endregion

		public void PrepareLayout ()
		{
		}

		public void PrepareToRemoveLayout ()
		{
		}

		public new SettingsView View 
		{
			get { return (SettingsView)base.View; }
		}

		#region Event Handlers

		void HandlePropertyChangedEventHandler (object sender, PropertyChangedEventArgs e)
		{
			this.RefreshViewModel ();
		}
		#endregion

		#region ViewModel related

		private SettingsViewModel ViewModel { get; set; }

		/// <summary>
		/// Attaches handlers with +=, so it must run only once per controller; running it again
		/// would make each click set the view model several times.
		/// </summary>
		private void LoadViewModel ()
		{
			StartupTitle.StringValue = ViewModel.StartupTitle;
			NotificationsTitl.StringValue = ViewModel.NotificationsTitle;
			changePasswordTitle.StringValue = ViewModel.PasswordTitle;
			changePasswordButton.Title = ViewModel.PasswordActionTitle;

			// Each checkbox maps On to true and any other state to false; the view model's
			// equality guard then decides whether anything is saved.
			startupCheck.Activated += delegate
			{
				ViewModel.RunStartup = startupCheck.State == NSCellStateValue.On;
			};
			startupCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.RunStartupTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));
			showCheck.Activated += delegate
			{
				ViewModel.ShowStartup = showCheck.State == NSCellStateValue.On;
			};
			showCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.ShowStartupTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));

			realtimeCheck.Activated += delegate
			{
				ViewModel.RealtimeEnabled = realtimeCheck.State == NSCellStateValue.On;
			};
			realtimeCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.AutoRealtimeTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));

			proctectionCheck.Activated += delegate
			{
				ViewModel.ShowProtectionNotifications = proctectionCheck.State == NSCellStateValue.On;
			};
			proctectionCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.ProtectionTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));

			systemBoostCheck.Activated += delegate
			{
				ViewModel.ShowBoostNotifications = systemBoostCheck.State == NSCellStateValue.On;
			};
			systemBoostCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.SystemTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));

			fileManagerCheck.Activated += delegate
			{
				ViewModel.ShowBoostNotifications = fileManagerCheck.State == NSCellStateValue.On;
			};
			fileManagerCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.FileManagerTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));

			vpnCheck.Activated += delegate
			{
				ViewModel.ShowVPNNotifications = vpnCheck.State == NSCellStateValue.On;
			};
			vpnCheck.AttributedTitle = ButtonHelper.ButtonTitleWithString (ViewModel.VPNTitle, Color.ParseHex ("#333333").ToNSColor (), NSFont.SystemFontOfSize (12));

			// Sets the initial checkbox states after the handlers are attached. Assigning State in
			// code does not send the button's action, so refreshing does not loop back into the
			// setters.
			RefreshViewModel ();
		}

		private void RefreshViewModel ()
		{
            // Joins a bold title span and a normal value span at the label's own point size; for
            // example, "Email: " in bold is followed by "N/A" when no address is known.
            emailLabel.AttributedStringValue =
                new AttributedString(
                new AttributedSpan(ViewModel.EmailTitle, AttributedSpan.SpanStyle.Bold, (float) emailLabel.Font.PointSize),
                new AttributedSpan(ViewModel.EmailValue, AttributedSpan.SpanStyle.Normal, (float)emailLabel.Font.PointSize)
                ).ToAttributedString (emailLabel.Font);

			planLabel.AttributedStringValue =
				new AttributedString (
				new AttributedSpan (ViewModel.PlanTitle, AttributedSpan.SpanStyle.Bold, (float) planLabel.Font.PointSize),
				new AttributedSpan (ViewModel.PlanValue, AttributedSpan.SpanStyle.Normal, (float)planLabel.Font.PointSize)
			).ToAttributedString (planLabel.Font);

			// Each state is read back from the view model, which reads the stored settings, so
			// after any setter runs every box shows the saved value.
			startupCheck.State = ViewModel.RunStartup ? NSCellStateValue.On : NSCellStateValue.Off;
			showCheck.State = ViewModel.ShowStartup ? NSCellStateValue.On : NSCellStateValue.Off;
			realtimeCheck.State = ViewModel.RealtimeEnabled ? NSCellStateValue.On : NSCellStateValue.Off;
			proctectionCheck.State = ViewModel.ShowProtectionNotifications ? NSCellStateValue.On : NSCellStateValue.Off;
			systemBoostCheck.State = ViewModel.ShowBoostNotifications ? NSCellStateValue.On : NSCellStateValue.Off;
			fileManagerCheck.State = ViewModel.ShowBoostNotifications ? NSCellStateValue.On : NSCellStateValue.Off;
			vpnCheck.State = ViewModel.ShowVPNNotifications ? NSCellStateValue.On : NSCellStateValue.Off;
		}
		#endregion
		

		private void SetupPassword ()
		{
			// The list of top-gravity views is taken before any insertion. changePasswordContainer
			// sits before the new rows, so its index stays valid, and +1, +2 and +3 put the rows
			// in order just below it. With the container at index 4 the rows go to 5, 6 and 7; if
			// it is absent, IndexOf returns -1 and they go to 0, 1 and 2.
			var indexes = stackView.ViewsInGravity(NSStackViewGravity.Top).ToList();
			float fieldInset = 0;
			float height = 36;
			this.passwordBg = new NSView { WantsLayer = true };
			stackView.InsertView (passwordBg, (nuint)(indexes.IndexOf(changePasswordContainer) + 1), NSStackViewGravity.Top);
			passwordBg.BuildConstraint().H().LeadingSpace(0, null).TrailingSpace(20, null).V().Height(height).Build();

			this.passwordField = new TextBox (ViewModel.PasswordPlaceholder, true);
			passwordField.InputValidater = NewPasswordValidater;
			// This is read after InsertView, so the background already has a superview when it is
			// handed to the TextBox as its validation destination.
			passwordField.ValidationDestinationView = passwordBg.Superview;
			passwordBg.AddSubview (passwordField);
			passwordField.BuildConstraint().H().FillParent(fieldInset).V().FillParent(fieldInset).Build();

			this.confirmPasswordBg = new NSView { WantsLayer = true };
			stackView.InsertView (confirmPasswordBg, (nuint)(indexes.IndexOf(changePasswordContainer) + 2), NSStackViewGravity.Top);
			confirmPasswordBg.BuildConstraint().H().LeadingSpace(0, null).TrailingSpace(20, null).V().Height(height).Build();

			confirmPasswordField = new TextBox (ViewModel.PasswordPlaceholderConfirm, true);
			confirmPasswordField.InputValidater = ConfirmNewPasswordValidater;
			confirmPasswordField.ValidationDestinationView = confirmPasswordBg.Superview;
			confirmPasswordBg.AddSubview (confirmPasswordField);
			confirmPasswordField.BuildConstraint().H().FillParent(fieldInset).V().FillParent(fieldInset).Build();

			// Links the two fields both ways, so Tab cycles between them.
			passwordField.NextKeyView = confirmPasswordField;
			confirmPasswordField.NextKeyView = passwordField;


			// Return in the confirm field submits the change: on Yosemite and later through
			// Activated, and on earlier systems through the TextBox's ReturnAction event.
			if (VersionHelper.IsYosemiteOrHigher ()) {
				confirmPasswordField.Activated += delegate {
					ChangePassword();
				};
			} else {
				confirmPasswordField.ReturnAction += delegate {
					ChangePassword();
				};
			}


			//saveButtonContainer
			saveButtonContainer = new NSView();
			stackView.InsertView (saveButtonContainer, (nuint)(indexes.IndexOf(changePasswordContainer) + 3), NSStackViewGravity.Top);
			saveButtonContainer.BuildConstraint().H().LeadingSpace(0, null).TrailingSpace(20, null).V().Height(32).Build();

			savePasswordButton = new UI.AppButton (ViewModel.PasswordSaveTitle);
			savePasswordButton.CornerRadius = 5;
			savePasswordButton.Activated += delegate {
				ChangePassword();
			};
			saveButtonContainer.AddSubview (savePasswordButton);
			savePasswordButton.BuildConstraint().H().Width(150).TrailingSpace(0, null).V().Height(32).Build();

			passwordProgress = new NSProgressIndicator { Style = NSProgressIndicatorStyle.Spinning };
			saveButtonContainer.AddSubview (passwordProgress);
			passwordProgress.Hidden = true;
			passwordProgress.BuildConstraint().H().Width(16).TrailingSpace(15,savePasswordButton).V().Height(16).Center(null).Build();
			
			// The action button now reads Cancel, so pressing it again closes the panel through
			// TogglePassword.
			changePasswordButton.Title = ViewModel.PasswordCancelTitle;
		}

		private void TogglePassword()
		{
			// While a change is pending, pressing the button leaves the panel open. Otherwise an
			// open panel is closed and a closed one is built.
			if (passwordField != null) 
			{
				if (IsUpdatingPassword)
					return;
				RemovePassword ();
			} 
			else 
			{
				SetupPassword ();
			}
		}

		/// <summary>
		/// Must only run while the panel is open, since it uses the row views without null checks.
		/// Nulling them makes TogglePassword treat the panel as closed, and the text fields,
		/// spinner and save button leave along with their parent rows.
		/// </summary>
		private void RemovePassword()
		{
			passwordBg.RemoveFromSuperview();
			passwordBg = null;
			passwordField = null;

			confirmPasswordBg.RemoveFromSuperview();
			confirmPasswordBg = null;
			confirmPasswordField = null;

			changePasswordButton.Title = ViewModel.PasswordActionTitle;

			saveButtonContainer.RemoveFromSuperview ();
			saveButtonContainer = null;
			savePasswordButton = null;
			passwordProgress = null;
		}

		public void ChangePassword()
		{
			// Assumes the panel is open, since both fields are read without null checks.
			if (IsUpdatingPassword)
				return;
			var password = passwordField.Text;
			var confirmPassword = confirmPasswordField.Text;
			// Both fields are validated again here; invalid input returns before any state
			// changes, so nothing is locked or sent.
			var result = passwordField.InputValidater.Validate (password);
			if (!result.IsValid) {
				return;
			}
			result = confirmPasswordField.InputValidater.Validate (confirmPassword);
			if (!result.IsValid) {
				return;
			}
			// Locks the inputs and dims the save button to 30% opacity. The save button itself
			// stays enabled, and the IsUpdatingPassword check at the top turns further clicks into
			// no-ops.
			changePasswordButton.Enabled = false;
			confirmPasswordField.Enabled = false;
			passwordField.Enabled = false;

			IsUpdatingPassword = true;
			passwordProgress.StartAnimation (this);
			savePasswordButton.AlphaValue = 0.3F;
			Engine.Mac.SSApp.AppState.ChangePasswordAsync (password, delegate (IAsyncResult o) {
				// The UI changes in the completion callback are made on the main thread through
				// InvokeOnMainThread.
				InvokeOnMainThread (delegate {
					// Controls are restored before EndChangePasswordAsync is called, so they are
					// unlocked whether it returns or throws. On success the fields are cleared and
					// the panel closes; on an exception the panel stays open with its text.
					changePasswordButton.Enabled = true;
					confirmPasswordField.Enabled = true;
					passwordField.Enabled = true;
					passwordProgress.StopAnimation (this);
					IsUpdatingPassword = false;
					savePasswordButton.AlphaValue = 1;
					try {
						Engine.Mac.SSApp.AppState.EndChangePasswordAsync (o);
						passwordField.Text = string.Empty;
						confirmPasswordField.Text = string.Empty;
						RemovePassword();
					} catch (Exception) {
					}
				});
			});
		}

		/// <summary>
		/// Re-enables the panel's inputs and shows the message in a modal alert with a single OK
		/// button; like ChangePassword, it assumes the panel is open.
		/// </summary>
		private void ReportValidationError (string message)
		{
			changePasswordButton.Enabled = true;
			confirmPasswordField.Enabled = true;
			passwordField.Enabled = true;
			NSAlert alert = new NSAlert 
			{
				MessageText = message
			};
			alert.AddButton (L._ ("OK"));
			alert.RunModal ();
		}

		#region Outlets

		[Outlet]
		private NSButton changePasswordButton { get; set; }

		[Outlet]
		private NSView changePasswordContainer { get; set; }

		[Outlet]
		private NSTextField changePasswordTitle { get; set; }

		[Outlet]
		private NSButton crossButton { get; set; }

		[Outlet]
		private NSTextField emailLabel { get; set; }

		[Outlet]
		private NSButton fileManagerCheck { get; set; }

		[Outlet]
		private ActionButton logout { get; set; }

		[Outlet]
		private NSTextField NotificationsTitl { get; set; }

		[Outlet]
		private NSTextField planLabel { get; set; }

		[Outlet]
		private NSButton proctectionCheck { get; set; }

		[Outlet]
		private NSButton realtimeCheck { get; set; }

		[Outlet]
		private NSButton showCheck { get; set; }

		[Outlet]
		private NSStackView stackView { get; set; }

		[Outlet]
		private NSButton startupCheck { get; set; }

		[Outlet]
		private NSTextField StartupTitle { get; set; }

		[Outlet]
		private NSButton systemBoostCheck { get; set; }

		[Outlet]
		private NSButton vpnCheck { get; set; }

		/// <summary>
		/// Disposes every outlet that is set and nulls it, so a second call finds nothing to
		/// release.
		/// </summary>
		private void ReleaseDesignerOutlets ()
		{
			if (changePasswordButton != null) {
				changePasswordButton.Dispose ();
				changePasswordButton = null;
			}

			if (changePasswordContainer != null) {
				changePasswordContainer.Dispose ();
				changePasswordContainer = null;
			}

			if (changePasswordTitle != null) {
				changePasswordTitle.Dispose ();
				changePasswordTitle = null;
			}

			if (crossButton != null) {
				crossButton.Dispose ();
				crossButton = null;
			}

			if (emailLabel != null) {
				emailLabel.Dispose ();
				emailLabel = null;
			}

			if (fileManagerCheck != null) {
				fileManagerCheck.Dispose ();
				fileManagerCheck = null;
			}

			if (logout != null) {
				logout.Dispose ();
				logout = null;
			}

			if (NotificationsTitl != null) {
				NotificationsTitl.Dispose ();
				NotificationsTitl = null;
			}

			if (planLabel != null) {
				planLabel.Dispose ();
				planLabel = null;
			}

			if (proctectionCheck != null) {
				proctectionCheck.Dispose ();
				proctectionCheck = null;
			}

			if (realtimeCheck != null) {
				realtimeCheck.Dispose ();
				realtimeCheck = null;
			}

			if (showCheck != null) {
				showCheck.Dispose ();
				showCheck = null;
			}

			if (stackView != null) {
				stackView.Dispose ();
				stackView = null;
			}

			if (startupCheck != null) {
				startupCheck.Dispose ();
				startupCheck = null;
			}

			if (StartupTitle != null) {
				StartupTitle.Dispose ();
				StartupTitle = null;
			}

			if (systemBoostCheck != null) {
				systemBoostCheck.Dispose ();
				systemBoostCheck = null;
			}

			if (vpnCheck != null) {
				vpnCheck.Dispose ();
				vpnCheck = null;
			}
		}
		#endregion
	}
}
