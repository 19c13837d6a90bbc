/*
 * Supplies the settings screen's controller with localized labels, the account's email and plan,
 * and boolean preferences backed by a shared settings object. Each boolean setter ignores a value
 * equal to the current one. Otherwise it stores the value, saves the settings and raises
 * PropertyChanged with the property's name; the controller answers that by re-reading every
 * property. Values come from the Loadable instances on every access and are not kept in the view
 * model.
 */
namespace Model
{
	using GetText;
	using SharedDesktop;
	using SharedDesktop.Brand;
	using CyleRia.User;
	using Utilizr;

	public class SettingsViewModel : ViewModel
	{
		public SettingsViewModel()
		{
		}

		public string Title
		{
			get
			{
				return L._("Settings");
			}
		}
		public string EmailTitle
		{
			get
			{
				return L._("Email: ");
			}
		}
		/// <summary>
		/// A missing address falls back to the literal "N/A", which is not passed through L._ and
		/// so is not translated.
		/// </summary>
		public string EmailValue
		{
			get
			{
				var details = Loadable<Details>.Instance;
				return details.EmailAddress ?? "N/A";
			}
		}
		public string PlanTitle
		{
			get
			{
				return L._("Subscription: ");
			}
		}
		public string PlanValue
		{
			get
			{
				var account = Loadable<Account>.Instance;
				return account.PlanName ?? "N/A";
			}
		}

		public string StartupTitle
		{
			get
			{
				return L._("Startup");
			}
		}
		public string RunStartupTitle
		{
			get
			{
				// The brand's display name fills the {0} placeholder after translation, so
				// translators keep the placeholder in place of the name.
				return L._("Run {0} on startup", Loadable<Config>.Instance.BrandDisplayName);
			}
		}

		public string ShowStartupTitle
		{
			get
			{
				return L._("Show {0} on startup", Loadable<Config>.Instance.BrandDisplayName);
			}
		}
		public string AutoRealtimeTitle
		{
			get
			{
				return L._("Automatically activate real-time protection");
			}
		}
		/// <summary>
		/// Besides saving, this setter also pushes the flag to LoginLaunchHelper.StartAtLogin, so
		/// that helper follows the stored startup choice.
		/// </summary>
		public bool RunStartup
		{
			get
			{
				var settings = Loadable<SharedDesktop.Settings>.Instance;
				return settings.RunAtStartup;
			}
			set
			{
				// Equals on two bools compares their values, so setting the current state again
				// skips the save and the PropertyChanged event.
				if (Equals(RunStartup, value))
				{
					return;
				}

				var settings = Loadable<SharedDesktop.Settings>.Instance;
				settings.RunAtStartup = value;
				// Reads the flag back from the settings instance just written, so the helper gets
				// the stored value, and it is set before Save runs.
				Util.LoginLaunchHelper.StartAtLogin = Loadable<SharedDesktop.Settings>.Instance.RunAtStartup;
				settings.Save ();
				// The name is a literal string, so renaming the property means updating this
				// argument as well.
				OnPropertyChanged("RunStartup");
			}
		}

		public bool ShowStartup
		{
			get
			{
				var settings = Loadable<SharedDesktop.Settings>.Instance;
				return settings.ShowAtStartup;
			}
			set
			{
				if (Equals(ShowStartup, value))
				{
					return;
				}

				var settings = Loadable<SharedDesktop.Settings>.Instance;
				settings.ShowAtStartup = value;
				settings.Save ();
				OnPropertyChanged("ShowStartup");
			}
		}

		/// <summary>
		/// The remaining boolean settings repeat the same guard, save and notify pattern, each
		/// mapped to one field of the shared settings object.
		/// </summary>
		public bool RealtimeEnabled
		{
			get
			{
				var settings = Loadable<SharedDesktop.Settings>.Instance;
				return settings.AutostartRealtimeScanner;
			}
			set
			{
				if (Equals(RealtimeEnabled, value))
				{
					return;
				}

				var settings = Loadable<SharedDesktop.Settings>.Instance;
				settings.AutostartRealtimeScanner = value;
				settings.Save ();
				OnPropertyChanged("RealtimeEnabled");
			}
		}

		public bool ShowProtectionNotifications
		{
			get
			{
				var settings = Loadable<SharedDesktop.Settings>.Instance;
				return settings.ShowAntivirusMessages;
			}
			set
			{
				if (Equals(ShowProtectionNotifications, value))
				{
					return;
				}

				var settings = Loadable<SharedDesktop.Settings>.Instance;
				settings.ShowAntivirusMessages = value;
				settings.Save ();
				OnPropertyChanged("ShowProtectionNotifications");
			}
		}
		public bool ShowBoostNotifications
		{
			get
			{
				var settings = Loadable<SharedDesktop.Settings>.Instance;
				return settings.ShowSystemBoostMessages;
			}
			set
			{
				if (Equals(ShowBoostNotifications, value))
				{
					return;
				}

				var settings = Loadable<SharedDesktop.Settings>.Instance;
				settings.ShowSystemBoostMessages = value;
				settings.Save ();
				OnPropertyChanged("ShowBoostNotifications");
			}
		}
		public bool ShowVPNNotifications
		{
			get
			{
				var settings = Loadable<SharedDesktop.Settings>.Instance;
				return settings.ShowVpnMessages;
            }
            set
            {
                if (Equals(ShowVPNNotifications, value))
                {
                    return;
                }

                var settings = Loadable<SharedDesktop.Settings>.Instance;
                settings.ShowVpnMessages = value;
                settings.Save ();
                OnPropertyChanged("ShowVPNNotifications");
            }
        }
		public string NotificationsTitle
		{
			get
			{
				return L._("Notifications");
			}
		}
		public string ProtectionTitle
		{
			get
			{
				return L._("Show protection scan alerts");
			}
		}
		public string SystemTitle
		{
			get
			{
				return L._("Show system boost alerts");
			}
		}
		public string FileManagerTitle
		{
			get
			{
				return L._("Show file manager alerts");
			}
		}
		public string VPNTitle
		{
			get
			{
				return L._("Show VPN Connection status");
			}
		}
		public string PasswordTitle
		{
			get
			{
				return L._("Change Password");
			}
		}
		public string PasswordActionTitle
		{
			get
			{
				return L._("Change");
			}
		}
		public string PasswordCancelTitle
		{
			get
			{
				return L._("Cancel");
			}
		}
		public string PasswordSaveTitle
		{
			get
			{
				return L._("Save");
			}
		}
		/// <summary>
		/// Placeholder texts for the two password fields that the controller creates when the
		/// change-password panel opens.
		/// </summary>
		public string PasswordPlaceholder
		{
			get
			{
				return L._("Password");
			}
		}
		public string PasswordPlaceholderConfirm
		{
			get
			{
				return L._("Confirm");
			}
		}
	}
}
