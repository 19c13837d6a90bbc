/*
 * Base view model for content pages, holding the title, subtitle, tip, button list and progress
 * state that a page view binds to, plus licence gating. Setters raise PropertyChanged only on a
 * real change, synchronously on the caller's thread, while button-list changes and estimator
 * progress are marshalled to the main thread. Progress flows from the protected ProgressEstimator
 * through ProgressPercent to the ProgressPercentUpdated event. PerformLicenceRestrictedAction
 * checks the shared Account state and, for trial accounts, calls ShowPaywall, which swaps the
 * buttons for the upgrade button and raises ShowPaywallView when a subclass supplies a non-null
 * PaywallVM.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using AppKit;
using CoreFoundation;
using Foundation;
using Style;
using Utilizr;
using Utilizr.Util;
using Engine.Mac;
using CyleRia.User;
using Utilizr.Extensions;

namespace Model
{
	public abstract class BaseContentPageViewModel : ViewModel
	{
		public event EventHandler ProgressPercentUpdated;
		public event EventHandler ShowPaywallView;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ContentButtonViewModel _upgradeButton;

		public ContentButtonViewModel UpgradeButton
		{
			get { return _upgradeButton; }
			set
			{
				if (_upgradeButton == value)
					return;

				_upgradeButton = value;
				OnPropertyChanged(nameof(UpgradeButton));
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _title;

		public string Title
		{
			get { return _title; }
			set
			{
				// Ordinal comparison means a value that differs only in letter case still counts
				// as a change and raises a notification.
				if (string.Equals(_title, value, StringComparison.Ordinal))
					return;

				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _subtitle;

		public string Subtitle
		{
			get { return _subtitle; }
			set
			{
				if (string.Equals(_subtitle, value, StringComparison.Ordinal))
					return;

				_subtitle = value;
				OnPropertyChanged(nameof(Subtitle));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _showTip = false;

		public bool ShowTip
		{
			get { return _showTip; }
			set
			{
				if (_showTip.Equals(value))
					return;

				_showTip = value;
				OnPropertyChanged(nameof(ShowTip));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _tipMessage;

		public string TipMessage
		{
			get { return _tipMessage; }
			set
			{
				if (string.Equals(_tipMessage, value, StringComparison.Ordinal))
					return;

				_tipMessage = value;
				OnPropertyChanged(nameof(TipMessage));
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _tipIcon = "speech_bubble";

		public string TipIcon
		{
			get { return _tipIcon; }
			set
			{
				if (string.Equals(_tipIcon, value, StringComparison.Ordinal))
					return;

				_tipIcon = value;
				OnPropertyChanged(nameof(TipIcon));
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObservableCollection<ContentButtonViewModel> _buttons;

		public ObservableCollection<ContentButtonViewModel> Buttons
		{
			get { return _buttons; }
			// The setter is private, so only this class can replace the collection; callers edit
			// its contents, which keeps the CollectionChanged hook from the constructor attached.
			private set
			{
				if (_buttons == value)
					return;

				_buttons = value;
				OnPropertyChanged(nameof(Buttons));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _buttonPanelBackgroundColor = "#FFFFFF";

		public string ButtonPanelBackgroundColor
		{
			get { return _buttonPanelBackgroundColor;}
			set
			{
				if (string.Equals(_buttonPanelBackgroundColor, value, StringComparison.Ordinal))
					return;

				_buttonPanelBackgroundColor = value;
				OnPropertyChanged(nameof(ButtonPanelBackgroundColor));
			}
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private NSViewController _lightBoxViewController;

		public NSViewController LightBoxViewController
		{
			get { return _lightBoxViewController; }
			set
			{
				if (_lightBoxViewController == value)
					return;

				_lightBoxViewController = value;
				OnPropertyChanged(nameof(LightBoxViewController));
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isBusy;

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (_isBusy.Equals(value))
					return;

				_isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		public virtual bool BusyShouldBlock => false;

		protected virtual void OnShowPaywallView()
		{
			ShowPaywallView?.Invoke(this, null);
		}

		public BaseContentPageViewModel()
		{
			_progressEstimator = new ProgressEstimator();
			// Progress is applied on the main thread, so the ProgressPercent notification and
			// ProgressPercentUpdated fire there whatever thread the estimator reports on.
			_progressEstimator.PercentChanged += (s, e) => InvokeOnMainThread(() => ProgressPercent = _progressEstimator.Percent);
			
			Buttons = new ObservableCollection<ContentButtonViewModel>();
			// Passing an array selects the params overload, which raises the notification on the
			// main thread rather than on the caller's thread.
			Buttons.CollectionChanged += (sender, e) => OnPropertyChanged(new[] { nameof(Buttons) });

			// The upgrade button is built once here and reused by ShowPaywall each time the
			// paywall is shown.
			this.UpgradeButton = new ContentButtonViewModel
			{
				Title = GetText.L._("Instant Activation"),
				BackgroundColor = Color.FromNSColor(Util.ColorHelper.BLUE_COLOR),
				ShowDisclosure = true,
				Clicked = () => SSApp.AppState.WebsiteLinks.LoginToWebsite(SharedDesktop.Website.SS_URL.UPGRADE)
			};
		}

		private double _progressPercent;

		protected readonly ProgressEstimator _progressEstimator;

		public double ProgressPercent
		{
			get { return _progressPercent; }
			set
			{
				// Exact double equality: any change, however small, notifies and raises
				// ProgressPercentUpdated.
				if (_progressPercent.Equals(value))
					return;

				_progressPercent = value;
				OnPropertyChanged(nameof(ProgressPercent));
				this.OnProgressPercentUpdated();
			}
		}

		protected virtual void OnProgressPercentUpdated()
		{
			ProgressPercentUpdated?.Invoke(this, new EventArgs());
		}

		public abstract ViewController.PaywallViewModel PaywallVM { get; }

		public void ShowPaywall()
		{
			// With no paywall view model the call does nothing, leaving the current buttons in
			// place.
			if (this.PaywallVM != null)
			{
				// Clearing then adding raises two CollectionChanged notifications, each passed to
				// the main thread.
				this.Buttons.Clear();
				this.Buttons.Add(UpgradeButton);
				OnShowPaywallView();
			}
		}

		public virtual void OnHidePaywall()
		{
		}
		
		/// <summary>
		/// Performs an action if the application license permits.
		/// 
		/// * If the license is permitted, the allowed action will be invoked and the method will return true.
		/// * On trial, the paywall will be shown (if requested), the denied action invoked and false returned.
		/// * If the license is expired or the device is not licensed, the denied action will be invoked and false returned.
		/// 
		/// </summary>
		public bool PerformLicenceRestrictedAction(
			Action allowedAction = null,
			Action deniedAction = null,
			bool showPaywallOnDenied = true
			)
		{
			// Deferred so the paywall flag is consulted only in the trial branch.
			Action showPaywall = () =>
			{
				if (!showPaywallOnDenied)
					return;

				this.ShowPaywall();
			};

			// Expiry is checked first, so an expired trial account is denied without the paywall:
			// IsExpired true and IsTrial true returns false here and never reaches the trial
			// branch.
			if (Account.Instance.IsExpired)
			{
				deniedAction?.Invoke();
				return false;
			}

			// A licensed device or a trial passes; a non-trial account on an unlicensed device is
			// denied, again without the paywall.
			if (!Account.Instance.IsTrial && !Account.Instance.DeviceIsLicenced)
			{
				deniedAction?.Invoke();
				return false;
			}

			// Trial accounts never run the allowed action; the paywall is shown before the denied
			// action runs.
			if (Account.Instance.IsTrial)
			{
				showPaywall();
				deniedAction?.Invoke();
				return false;
			}

			//do whatever action we may have due to having valid access
			allowedAction?.Invoke();
			return true;
		}
	}
}
