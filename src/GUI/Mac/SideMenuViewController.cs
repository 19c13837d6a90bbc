/*
 * The side menu of the Mac main window builds one view model per scan tool and per category
 * overview, wires their busy state, progress and issue counts into the shared Menu singleton, and
 * turns menu selections into content pages shown through MainWindowController. Each view model is
 * created on the first read of its property and then reused, so the menu, the overviews and the
 * smart scan all share the same instances. AwakeFromNib does the wiring once the nib outlets are
 * connected. Account events refresh the upgrade banner, scan PropertyChanged events update loading
 * flags and badges, Menu.Selected builds the page, and the MenuListAdapter sends table clicks back
 * into Menu. Any child view a view model asks to push goes through HandlePushChildView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using View;
using Util;
using GetText;
using static GetText.L;
using CyleRia.User;
using SharedDesktop;
using SharedDesktop.Website;
using Engine.Mac;
using ViewController;
using Model;
using Model.WebSecurity;
using Foundation;
using Utilizr;
using Utilizr.Logging;
using Style;
using System.ComponentModel;
using Model.DiskCleaner;
using Model.AV;
using SharedDesktop.Brand;
using Model.Boost;
using CoreGraphics;
using Extensions;

namespace GUI.Mac
{
	/// <summary>
	/// Exposed to Objective-C under this name so the SideMenuView nib can instantiate it and
	/// connect the scrollView and tableView outlets.
	/// </summary>
	[Register("SideMenuViewController")]
	public class SideMenuViewController : AppKit.NSViewController, INSTextFieldDelegate, IViewControllerDisplayer, INotifyPropertyChanged
	{
		/// <summary>
		/// Backing fields for the lazily created view models below; each stays null until its
		/// property is first read.
		/// </summary>
		AVQuickScanViewModel _quickScanViewModel;
		AVSystemScanViewModel _systemScanViewModel;
		StartupItemsViewModel _startupViewModel;
		UninstallItemsViewModel _uninstallViewModel;
		DuplicatesViewModel _duplicatesViewModel;
		ShredderViewModel _junkShredderViewModel;
		QuarantineViewModel _quarantineViewModel;
		WhitelistViewModel _whitelistViewModel;
		FirewallViewModel _fireWallViewModel;
		SmartScanViewModel _smartScanViewModel;
		/// <summary>
		/// There are two antivirus overviews: the full one covers both quick and system scans for
		/// the menu page, and the quick-scan-only one is the antivirus part of the smart scan.
		/// </summary>
		CompoundScanViewModel _antivirusOverviewViewModel;
		CompoundScanViewModel _antivirusQuickscanOverviewViewModel;
		CompoundScanViewModel _systemBoostOverviewViewModel;
		CompoundScanViewModel _diskCleanerOverviewViewModel;
		CompoundScanViewModel _webSecurityOverviewViewModel;

		/// <summary>
		/// Created only in PrepareBanner, so it is null until the end of AwakeFromNib;
		/// UpdateBannerStatus checks for that.
		/// </summary>
		NSView UpgradeButtonContainer;
		ActionButton UpgradeButton;

		/// <summary>
		/// Assigned in AwakeFromNib and bound to tableView there; the subitem helpers use it to
		/// insert and remove rows.
		/// </summary>
		public MenuListAdapter Adapter;

		NSScrollView _scrollView;
		NSTableView _tableView;

		public event PropertyChangedEventHandler PropertyChanged;

		#region Constructors

		// Called when created from unmanaged code
		public SideMenuViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SideMenuViewController(NSCoder coder) : base(coder)
		{
		}

		// Call to load from the XIB/NIB file
		public SideMenuViewController() : base("SideMenuView", NSBundle.MainBundle)
		{
		}

		public AVQuickScanViewModel QuickScanViewModel
		{
			get
			{
				// The callback handed to each scan view model sends any view it wants to push into
				// HandlePushChildView, which shows it in the main window.
				return _quickScanViewModel ?? (_quickScanViewModel = new AVQuickScanViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public AVSystemScanViewModel SystemScanViewModel
		{
			get
			{
				return _systemScanViewModel ?? (_systemScanViewModel = new AVSystemScanViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public StartupItemsViewModel StartupViewModel
		{
			get
			{
				return _startupViewModel ?? (_startupViewModel = new StartupItemsViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public UninstallItemsViewModel UninstallViewModel
		{
			get
			{
				return _uninstallViewModel ?? (_uninstallViewModel = new UninstallItemsViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public DuplicatesViewModel DuplicatesViewModel
		{
			get
			{
				return _duplicatesViewModel ?? (_duplicatesViewModel = new DuplicatesViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public ShredderViewModel JunkShredderViewModel
		{
			get
			{
				return _junkShredderViewModel ?? (_junkShredderViewModel = new ShredderViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public QuarantineViewModel QuarantineViewModel
		{
			get
			{
				// Quarantine and whitelist models get no push callback; the Antivirus branch of
				// Menu.Selected shows them through a ResultListViewController.
				return _quarantineViewModel ?? (_quarantineViewModel = new QuarantineViewModel());
			}
		}

		public WhitelistViewModel WhitelistViewModel
		{
			get
			{
				return _whitelistViewModel ?? (_whitelistViewModel = new WhitelistViewModel());
			}
		}

		public FirewallViewModel FireWallViewModel
		{
			get
			{
				return _fireWallViewModel ?? (_fireWallViewModel = new FirewallViewModel((v, m) => HandlePushChildView(v, m)));
			}
		}

		public SmartScanViewModel SmartScanViewModel
		{
			get
			{
				if (_smartScanViewModel == null)
				{
					// Reading the four overview properties here also creates them and the scan
					// models they wrap if they do not exist yet, so the smart scan and the menu
					// pages share one set of scan instances.
					_smartScanViewModel = new SmartScanViewModel((v, m) => HandlePushChildView(v, m), new CompoundScanViewModel[] {
						AntivirusQuickscanOverviewViewModel,
						SystemBoostOverviewViewModel,
						DiskCleanerOverviewViewModel,
						WebSecurityOverviewViewModel
					});

					_smartScanViewModel.CompoundScanCompleted += (object sender, CompoundScanViewModel e) =>
					{
						Log.Info("scan comp: " + e.GetType().Name);
						// The smart scan holds only the quick-scan overview, so when that part
						// finishes, the full antivirus overview shown in the menu is marked as not
						// busy here as well.
						if (AntivirusQuickscanOverviewViewModel == e)
						{
							AntivirusOverviewViewModel.IsBusy = false;
						}

						// Issue counts are taken from the full antivirus overview and the other
						// three overviews, then saved asynchronously in UIState so they can be
						// read back later without running a scan.
						Utilizr.Loadable<SharedDesktop.UI.UIState>.Instance.CachedAntivirusIssues = AntivirusOverviewViewModel.Items.Count;
						Utilizr.Loadable<SharedDesktop.UI.UIState>.Instance.CachedDiskCleanerIssues = DiskCleanerOverviewViewModel.Items.Count;
						Utilizr.Loadable<SharedDesktop.UI.UIState>.Instance.CachedSystemBoostIssues = SystemBoostOverviewViewModel.Items.Count;
						Utilizr.Loadable<SharedDesktop.UI.UIState>.Instance.CachedWebSecurityIssues = WebSecurityOverviewViewModel.Items.Count;
						Utilizr.Loadable<SharedDesktop.UI.UIState>.SaveInstanceAsync();
					};
				}
				return _smartScanViewModel;
			}
		}

		public CompoundScanViewModel AntivirusOverviewViewModel
		{
			get
			{
				if (_antivirusOverviewViewModel == null)
				{
					// Uses the same QuickScanViewModel instance as the quick-scan-only overview,
					// so a quick scan run from either place shows up in both.
					_antivirusOverviewViewModel = new AVOverviewViewModel((v, m) => HandlePushChildView(v, m), new ScanItemViewModel[]{
						QuickScanViewModel,
						SystemScanViewModel,
					});
				}

				return _antivirusOverviewViewModel;
			}
		}

		public CompoundScanViewModel AntivirusQuickscanOverviewViewModel
		{
			get
			{
				if (_antivirusQuickscanOverviewViewModel == null)
				{
					_antivirusQuickscanOverviewViewModel = new AVOverviewViewModel((v, m) => HandlePushChildView(v, m), new ScanItemViewModel[]{
						QuickScanViewModel,
					});
				}

				return _antivirusQuickscanOverviewViewModel;
			}
		}

		public CompoundScanViewModel SystemBoostOverviewViewModel
		{
			get
			{
				if (_systemBoostOverviewViewModel == null)
				{
					_systemBoostOverviewViewModel = new BoostOverviewViewModel((v, m) => HandlePushChildView(v, m), new ScanItemViewModel[]{
						StartupViewModel,
						UninstallViewModel,
					});
				}

				return _systemBoostOverviewViewModel;
			}
		}

		public CompoundScanViewModel DiskCleanerOverviewViewModel
		{
			get
			{
				if (_diskCleanerOverviewViewModel == null)
				{
					_diskCleanerOverviewViewModel = new DiskOverviewViewModel((v, m) => HandlePushChildView(v, m), new ScanItemViewModel[]{
						DuplicatesViewModel,
						JunkShredderViewModel,
					});
				}

				return _diskCleanerOverviewViewModel;
			}
		}

		public CompoundScanViewModel WebSecurityOverviewViewModel
		{
			get
			{
				if (_webSecurityOverviewViewModel == null)
				{
					_webSecurityOverviewViewModel = new WebSecurityOverviewViewModel((v, m) => HandlePushChildView(v, m), new ScanItemViewModel[]{
						FireWallViewModel,
					});
				}

				return _webSecurityOverviewViewModel;
			}
		}

		#endregion

		/// <summary>
		/// Builds a 63 pt bar pinned to the bottom of the view, with a 1 pt half-transparent black
		/// line along its top edge and a centered 190×38 upgrade button. It ends with
		/// UpdateBannerStatus because account events may have fired before the container existed.
		/// </summary>
		void PrepareBanner()
		{
			this.UpgradeButtonContainer = new NSView()
			{
				WantsLayer = true,
			};
			this.UpgradeButtonContainer.Layer.BackgroundColor = ColorHelper.DARK_GREY_TEXT_COLOR.CGColor;

			this.View.AddSubview(this.UpgradeButtonContainer);
			this.UpgradeButtonContainer.BuildConstraint()
									   .H().FillParent()
									   .V().Height(63f)
									   .BottomSpace(0f)
									   .Build();

			var line = new NSView()
			{
				WantsLayer = true,
			};
			line.Layer.BackgroundColor = NSColor.Black.ColorWithAlphaComponent(0.5f).CGColor;
			this.UpgradeButtonContainer.AddSubview(line);
			line.BuildConstraint()
				.H().FillParent()
				.V().Height(1f).TopSpace(0f)
				.Build();

			var size = new CGSize(190, 38);
			this.UpgradeButton = new ActionButton(new ContentButtonViewModel()
			{
				BackgroundColor = Color.FromNSColor(ColorHelper.BLUE_COLOR),
				Clicked = () =>
				{
					// The click opens the upgrade page through the website login flow.
					SSApp.AppState.WebsiteLinks.LoginToWebsite(SS_URL.UPGRADE);
				},
				ShowDisclosure = true,
				Title = _("Instant Activation"),
			});
			this.UpgradeButtonContainer.AddSubview(this.UpgradeButton);
			UpgradeButton.BuildConstraint()
						  .H().Width(size.Width).Center()
						  .V().Height(size.Height).Center()
						  .Build();

			this.UpdateBannerStatus();
		}

		/// <summary>
		/// Re-checks the banner visibility each time layout is prepared, because the account state
		/// may have changed while this view was not shown.
		/// </summary>
		public void PrepareLayout()
		{
			this.UpdateBannerStatus();
		}

		public void PrepareToRemoveLayout()
		{
		}

		/// <summary>
		/// The banner is hidden only for an account that is logged in and not on trial; it stays
		/// visible when logged out or on trial. Before PrepareBanner has run, this method does
		/// nothing.
		/// </summary>
		void UpdateBannerStatus()
		{
			if (this.UpgradeButtonContainer == null)
			{
				return;
			}

			this.UpgradeButtonContainer.Hidden = SSApp.AppState.IsLoggedIn && !Loadable<Account>.Instance.IsTrial;
		}

		/// <summary>
		/// Each push is wrapped in a fresh ContentPageViewController, which replaces the current
		/// content of the main window.
		/// </summary>
		void HandlePushChildView(IViewControllerDisplayer v, BaseContentPageViewModel m)
		{
			var pageView = new ContentPageViewController();
			pageView.SetContent(v, m);
			MainWindowController.Instance.DisplayContentView(pageView);
		}

		/// <summary>
		/// While one antivirus scan runs, the other is disabled and shows why. A scan that already
		/// has results is left alone so its results stay reachable. Completion re-enables the other
		/// scan only under the same no-results condition.
		/// </summary>
		void SetupAVScanMutualExclusivity()
		{
			QuickScanViewModel.ScanStarted += (object sender, EventArgs e) =>
			{
				if (!SystemScanViewModel.HasResults)
				{
					SystemScanViewModel.Disabled = true;
					SystemScanViewModel.CircularProgress.SubSubtitle = _("Quick Scan in progress");
				}
			};
			QuickScanViewModel.ScanCompleted += (object sender, EventArgs e) =>
			{
				if (!SystemScanViewModel.HasResults)
				{
					SystemScanViewModel.Disabled = false;
					SystemScanViewModel.CircularProgress.SubSubtitle = "";
				}
			};

			SystemScanViewModel.ScanStarted += (object sender, EventArgs e) =>
			{
				if (!QuickScanViewModel.HasResults)
				{
					QuickScanViewModel.Disabled = true;
					QuickScanViewModel.CircularProgress.SubSubtitle = _("System Scan in progress");
				}
			};
			SystemScanViewModel.ScanCompleted += (object sender, EventArgs e) =>
			{
				if (!QuickScanViewModel.HasResults)
				{
					QuickScanViewModel.Disabled = false;
					QuickScanViewModel.CircularProgress.SubSubtitle = "";
				}
			};
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			// Each handler routes UpdateBannerStatus through InvokeOnMainThread, so the Hidden
			// change happens on the main thread whichever thread raises the event.
			SSApp.AppState.AccountDataUpdated += (object sender, EventArgs e) =>
			{
				InvokeOnMainThread(() => this.UpdateBannerStatus());
			};
			SSApp.AppState.LoggedIn += (object sender, EventArgs e) =>
			{
				InvokeOnMainThread(() => this.UpdateBannerStatus());
			};
			SSApp.AppState.LoggedOut += (object sender, LogoutEventArgs e) =>
			{
				InvokeOnMainThread(() => this.UpdateBannerStatus());
			};

			// This is a deferred query, run again on every IsBusy change. First throws if no
			// sub-item has the scan's SubMenuType, so every scan model needs a matching sub-item.
			IEnumerable<SubMenuItem> allMenuSubItems = Menu.Instance.Items.SelectMany(a => a.SubItems);
			foreach (ScanItemViewModel item in this.ScanViewModels)
			{
				// Each closure captures its own item, so a busy change on one scan updates only
				// that scan's menu row.
				item.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
				{
					if (e.PropertyName == "IsBusy")
					{
						allMenuSubItems.First(a => a.MenuType == item.SubMenuType).IsLoading = item.IsBusy;
					}
				};
			}

			// Mirrors each overview's IsBusy onto its top-level menu item; First requires a menu
			// item for every overview's MenuType.
			foreach (CompoundScanViewModel item in this.CompoundScanModels)
			{
				item.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
				{
					if (e.PropertyName == "IsBusy")
					{
						Menu.Instance.Items.First(a => a.Type == item.MenuType).IsLoading = item.IsBusy;
					}
				};
			}

			SetupAVScanMutualExclusivity();

			// The hex colour from Config is applied to the root layer, the scroll view and the
			// table so the whole menu shares one background.
			var sideMenuBgColor = Style.Color.ParseHex(Loadable<Config>.Instance.SideMenuBackground);
			this.View.Layer.BackgroundColor = sideMenuBgColor.ToCGColor();
			this.scrollView.BackgroundColor = sideMenuBgColor.ToNSColor();
			this.tableView.BackgroundColor = sideMenuBgColor.ToNSColor();

			var menu = Menu.Instance;

			// Order matters: collapse the old subitems if asked, build and show the page, push
			// smart scan results for the dashboard, then expand the subitems of the newly selected
			// group.
			menu.Selected += (object sender, MenuSelectedEventArgs e) =>
			{
				if (e.ManuallyAddRemoveSubitems)
				{
					if (e.RemoveFrom.HasValue)
					{
						this.RemoveSubitems(e.RemoveFrom.Value);
					}
				}

				var pageView = new ContentPageViewController();

				switch (e.TopLevelType)
				{
					case MenuType.Dashboard:
						{
							pageView.SetContent(new GenericViewController(this.SmartScanViewModel), this.SmartScanViewModel);
						}
						break;

					case MenuType.Antivirus:
						{
							if (!e.SubType.HasValue)
							{
								pageView.SetContent(new GenericViewController(this.AntivirusOverviewViewModel), this.AntivirusOverviewViewModel);
							}
							else if (e.SubType.Value == MenuSubType.QuickScan)
							{
								AVQuickScanViewModel viewModel = this.QuickScanViewModel;
								// A scan that has finished with results skips its start page and
								// goes straight to its results view. The same pattern is used for
								// every scan sub-item below.
								if (viewModel.IsComplete && viewModel.HasResults)
								{
									viewModel.PushResultsView();
									// Leaving with no page skips DisplayContentView, so the results
									// view from PushResultsView is the only page shown; the
									// AddSubitems step below still runs.
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(viewModel), viewModel);
								}
							}
							else if (e.SubType.Value == MenuSubType.SystemScan)
							{
								AVSystemScanViewModel viewModel = this.SystemScanViewModel;
								if (viewModel.IsComplete && viewModel.HasResults)
								{
									viewModel.PushResultsView();
									// The break leaves only the switch; the steps after it still
									// run with no page to display.
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(viewModel), viewModel);
								}
							}
							else if (e.SubType.Value == MenuSubType.Quarantine)
							{
								var viewModel = this.QuarantineViewModel;
								// Quarantine and whitelist have no scan start page, so they always
								// open directly as a result list.
								var vc = new ResultListViewController();
								vc.SetViewModel(viewModel);
								pageView.SetContent(vc, viewModel);
							}
							else if (e.SubType.Value == MenuSubType.Whitelist)
							{
								var viewModel = this.WhitelistViewModel;
								var vc = new ResultListViewController();
								vc.SetViewModel(viewModel);
								pageView.SetContent(vc, viewModel);
							}
						}
						break;

					case MenuType.SystemBoost:
						{
							if (!e.SubType.HasValue)
							{
								pageView.SetContent(new GenericViewController(this.SystemBoostOverviewViewModel), this.SystemBoostOverviewViewModel);
							}
							else if (e.SubType.Value == MenuSubType.StartupPrograms)
							{
								var viewModel = this.StartupViewModel;
								if (viewModel.IsComplete && viewModel.HasResults)
								{
									viewModel.PushResultsView();
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(viewModel), viewModel);
								}
							}
							else if (e.SubType.Value == MenuSubType.UninstallApplications)
							{
								var viewModel = this.UninstallViewModel;
								if (viewModel.IsComplete && viewModel.HasResults)
								{
									viewModel.PushResultsView();
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(viewModel), viewModel);
								}
							}
						}
						break;

					case MenuType.DiskCleaner:
						{
							if (!e.SubType.HasValue)
							{
								pageView.SetContent(new GenericViewController(this.DiskCleanerOverviewViewModel), this.DiskCleanerOverviewViewModel);
							}
							else if (e.SubType.Value == MenuSubType.Duplicates)
							{
								var viewModel = this.DuplicatesViewModel;
								if (viewModel.IsComplete && viewModel.HasResults)
								{
									viewModel.PushResultsView();
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(viewModel), viewModel);
								}
							}
							else if (e.SubType.Value == MenuSubType.JunkShredder)
							{
								var vm = this.JunkShredderViewModel;
								if (vm.IsComplete && vm.HasResults)
								{
									vm.PushResultsView();
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(vm), vm);
								}
							}
						}
						break;

					case MenuType.WebSecurity:
						{
							if (!e.SubType.HasValue)
							{
								pageView.SetContent(new GenericViewController(this.WebSecurityOverviewViewModel), this.WebSecurityOverviewViewModel);
							}
							else if (e.SubType.Value == MenuSubType.Firewall)
							{
								var viewModel = this.FireWallViewModel;
								if (viewModel.IsComplete && viewModel.HasResults)
								{
									viewModel.PushResultsView();
									pageView = null;
									break;
								}
								else
								{
									pageView.SetContent(new GenericViewController(viewModel), viewModel);
								}
							}
						}
						break;
				}

				if (pageView != null)
				{
					MainWindowController.Instance.DisplayContentView(pageView);
				}

				// Every dashboard selection also asks the smart scan to push its results view,
				// after the dashboard page itself has been displayed.
				if (e.TopLevelType == MenuType.Dashboard)
				{
					SmartScanViewModel.PushResultsView();
				}

				if (e.ManuallyAddRemoveSubitems)
				{
					this.AddSubitems(e.TopLevelType);
				}
			};

			// The adapter is given the smart scan model; it must be bound to the table before the
			// first Select below so that subitem insertion has rows to work with.
			this.Adapter = new MenuListAdapter(SmartScanViewModel);

			// A top-level click first collapses whichever group is expanded, then selects the new
			// group and inserts its subitems.
			this.Adapter.ItemPicked += (object sender, MenuItem e) =>
			{
				RemoveSubitems();

				menu.Select(e.Type, false);
				AddSubitems(e.Type);
			};
			// A sub-item click activates it and then selects it under its parent group through
			// Menu.UnsafeSelect.
			this.Adapter.SubItemPicked += (object sender, SubMenuItem e) =>
			{
				menu.Activate(e);

				menu.UnsafeSelect(e.MenuType, e.ParentType);
			};
			this.Adapter.BindTable(this.tableView);
			// The dashboard is the first page shown; the banner and badges are set up afterwards.
			menu.Select(MenuType.Dashboard);

			PrepareBanner();
			SetupMenuBadges();
		}

		/// <summary>
		/// Single throws unless exactly one top-level item is expanded, so this overload needs that
		/// invariant to hold on every top-level click.
		/// </summary>
		void RemoveSubitems()
		{
			var selectedParent = Menu.Instance.Items.Single(p => p.Expanded);
			this.Adapter.RemoveSubitems(this.tableView, selectedParent);
		}

		void RemoveSubitems(MenuType menu)
		{
			// Unlike the parameterless overload, a menu type that matches no item is ignored;
			// SingleOrDefault still throws if several items share the type.
			var selectedParent = Menu.Instance.Items.SingleOrDefault(p => p.Type == menu);
			if (selectedParent == null)
			{
				return;
			}

			this.Adapter.RemoveSubitems(this.tableView, selectedParent);
		}

		void AddSubitems(MenuType menu)
		{
			// Single throws if the menu type has no top-level item or has more than one.
			var selectedParent = Menu.Instance.Items.Single(p => p.Type == menu);
			this.Adapter.InsertSubitems(this.tableView, selectedParent);
		}

		public void RefreshAllMainThread()
		{
			InvokeOnMainThread(() =>
			{
			});
		}

		/// <summary>
		/// Every handler reacts only to BadgeCount, Progress and IsScanning changes and rebuilds
		/// the whole badge of its category from all of that category's scans.
		/// </summary>
		void SetupMenuBadges()
		{
			QuickScanViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.Antivirus);

					// While the smart scan runs, only the quick scan is part of it, so the
					// antivirus badge shows the quick scan alone rather than averaging in an idle
					// system scan.
					if (SmartScanViewModel.IsScanning)
					{
						menu.Badge = GenerateBadgeString(QuickScanViewModel);
					}
					else
					{
						menu.Badge = GenerateBadgeString(QuickScanViewModel, SystemScanViewModel);
					}
				}
			};
			// The system scan badge always combines both antivirus scans, even while the smart
			// scan is running.
			SystemScanViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.Antivirus);
					menu.Badge = GenerateBadgeString(QuickScanViewModel, SystemScanViewModel);
				}
			};

			StartupViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.SystemBoost);
					menu.Badge = GenerateBadgeString(StartupViewModel, UninstallViewModel);
				}
			};
			UninstallViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.SystemBoost);
					menu.Badge = GenerateBadgeString(StartupViewModel, UninstallViewModel);
				}
			};

			JunkShredderViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.DiskCleaner);
					menu.Badge = GenerateBadgeString(JunkShredderViewModel, DuplicatesViewModel);
				}
			};
			DuplicatesViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.DiskCleaner);
					menu.Badge = GenerateBadgeString(JunkShredderViewModel, DuplicatesViewModel);
				}
			};

			FireWallViewModel.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
			{
				if (e.PropertyName == "BadgeCount" || e.PropertyName == "Progress" || e.PropertyName == "IsScanning")
				{
					var menu = Menu.Instance.Items.First(a => a.Type == MenuType.WebSecurity);
					menu.Badge = GenerateBadgeString(FireWallViewModel);
				}
			};
		}

		/// <summary>
		/// This flag looks only at the trial status; UpdateBannerStatus also takes login state into
		/// account.
		/// </summary>
		public bool ShowUpgradeBanner
		{
			get
			{
				return Loadable<CyleRia.User.Account>.Instance.IsTrial;
			}
		}

		/// <summary>
		/// While any scan is running and not complete, the badge shows weighted progress: each
		/// model's Progress is scaled by its share of the summed GroupWeight. For example, shares
		/// of 0.25 and 0.75 with progress 0.5 and 0.1 give 0.2, which P0 formats as a whole
		/// percent.
		/// </summary>
		static string GenerateBadgeString(params ScanItemViewModel[] models)
		{
			if (models.Any(a => a.IsScanning && !a.IsComplete))
			{
				var groupWeight = models.Sum(a => a.GroupWeight);
				var progress = models.Sum(a => a.Progress * (a.GroupWeight / groupWeight));
				return string.Format("{0:P0}", progress);
			}

			// If any model signals its count with an exclamation mark, the badge is " ! " when the
			// summed count is above zero and null, meaning no badge, otherwise.
			if (models.Any(p => p.BadgeCountUsesExclamation))
			{
				return models.Sum(p => p.BadgeCount ?? 0) > 0 ? " ! " : null;
			}

			// Null counts add as zero, but a number is shown only if at least one model has a
			// count; for example, null and 3 give "3" formatted with group separators.
			if (models.Any(a => a.BadgeCount != null))
			{
				return string.Format("{0:N0}", models.Sum(a => a.BadgeCount ?? 0));
			}

			return null;
		}

		/// <summary>
		/// A new array is built on each read, but it holds the shared lazily created instances, so
		/// subscribing to its elements affects the real models.
		/// </summary>
		public Model.Boost.ScanItemViewModel[] ScanViewModels
		{
			get
			{
				return new Model.Boost.ScanItemViewModel[]{
					this.QuickScanViewModel,
					this.SystemScanViewModel,
					this.StartupViewModel,
					this.UninstallViewModel,
					this.DuplicatesViewModel,
					this.JunkShredderViewModel,
					this.FireWallViewModel,
				};
			}
		}

		/// <summary>
		/// The quick-scan-only overview is not included, so its IsBusy is never mirrored onto a
		/// menu item.
		/// </summary>
		public Model.CompoundScanViewModel[] CompoundScanModels
		{
			get
			{
				return new Model.CompoundScanViewModel[] {
					this.AntivirusOverviewViewModel,
					this.DiskCleanerOverviewViewModel,
					this.SystemBoostOverviewViewModel,
					this.WebSecurityOverviewViewModel
				};
			}
		}

		/// <summary>
		/// The setter raises PropertyChanged only when the reference actually changes, so assigning
		/// the same view again does nothing.
		/// </summary>
		[Outlet]
		NSScrollView scrollView
		{
			get
			{
				return _scrollView;
			}
			set
			{
				if (_scrollView == value)
				{
					return;
				}
				_scrollView = value;
				OnPropertyChanged("scrollView");
			}
		}

		[Outlet]
		NSTableView tableView
		{
			get
			{
				return _tableView;
			}
			set
			{
				if (_tableView == value)
				{
					return;
				}
				_tableView = value;
				OnPropertyChanged("tableView");
			}
		}

		/// <summary>
		/// Each outlet is disposed and then set to null through its setter, which raises
		/// PropertyChanged for that outlet.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (scrollView != null)
			{
				scrollView.Dispose();
				scrollView = null;
			}

			if (tableView != null)
			{
				tableView.Dispose();
				tableView = null;
			}
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot turn the call into a null dereference.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
