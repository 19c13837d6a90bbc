using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Engine.Mac;
using ixvaZo;
using Model;
using Model.AV;
using Model.Boost;
using ObjCRuntime;
using Util;
using View;
using ViewController;
using Xunit;
using static GUI.Mac.Tests.TestApp;

namespace GUI.Mac.Tests
{
	// A Mac home folder always holds the quick scan's folders; .NET names the desktop folder only
	// when it exists, so they are made before anything reads them.
	static class MacHomeFolders
	{
		[ModuleInitializer]
		internal static void Init ()
		{
			foreach (var folder in new [] { "Desktop", "Documents", "Downloads" })
				Directory.CreateDirectory (Path.Combine (TestHome.Dir, folder));
		}
	}

	public class AntivirusTests
	{
		static readonly TimeSpan Timeout = TimeSpan.FromSeconds (60);

		// A file under $HOME/folder that holds a signature of the SDK's signatures.txt, alone or
		// with other content around it.
		static string PlantThreat (string folder, bool onlySignature = false)
		{
			var dir = Directory.CreateDirectory (Path.Combine (TestHome.Dir, folder, "av-" + Guid.NewGuid ().ToString ("N"))).FullName;
			var file = Path.Combine (dir, "threat.bin");
			var signature = ApiServer.Server.Signatures [0];
			File.WriteAllText (file, onlySignature ? signature : "head " + signature + " tail");
			return file;
		}

		static void Click (ContentButtonViewModel button)
		{
			Assert.False (button.Disabled);
			button.Clicked ();
		}

		static void Poll (Func<bool> condition)
		{
			Assert.True (SpinWait.SpinUntil (condition, Timeout));
		}

		// The user clicks the page's single button (Start Scan) and the scan runs to its end.
		static void RunScan (ScanItemViewModel page)
		{
			using (var done = new ManualResetEventSlim ()) {
				EventHandler completed = (s, e) => done.Set ();
				page.ScanCompleted += completed;
				try {
					Click (page.Buttons.Single ());
					Assert.True (done.Wait (Timeout));
				} finally {
					page.ScanCompleted -= completed;
				}
			}
		}

		// Ticks the row's checkbox as a click on its cell does.
		static void Tick<T> (BaseTypedListResultViewModel<T> page, T item) where T : BaseListItem
		{
			var cell = (CheckCell) page.HandleGetView ("Check", item, new NSTableView ());
			cell.CheckBox.PerformClick (null);
			Assert.True (item.Checked);
		}

		static IList<T> Rows<T> (BaseTypedListResultViewModel<T> page) where T : BaseListItem
		{
			return ((StyledListHelper<T>) page.ListHelper).Data;
		}

		// A results page's paywall reads the scan pages of the main window's side menu, so the
		// main window must be open. It is opened logged out, on the sign-up page, so that it starts
		// no Smart Scan of its own; call this before signing up.
		static void OpenMainWindow ()
		{
			if (MainWindowController.Instance != null)
				return;
			SignUp ();
			SSApp.AppState.LogOut (true);
			Assert.NotNull (new MainWindowController ().Window);
		}

		// Stands in for the main window's content area: a pushed page is built the way
		// SideMenuViewController.HandlePushChildView builds it, and its model is handed to shown.
		static void CaptureDisplay (SectionViewModel page, Action<BaseContentPageViewModel> shown)
		{
			page.PushChild = (v, m) => {
				new ContentPageViewController ().SetContent (v, m);
				shown (m);
			};
		}

		// Runs an antivirus scan page and opens its results as the page's Fix Issues button does.
		static AVResultViewModel ScanResults (AVScanViewModel page)
		{
			BaseContentPageViewModel pushed = null;
			CaptureDisplay (page, m => pushed = m);
			RunScan (page);
			Assert.True (page.IsComplete);
			Click (page.Buttons.Single ());
			return Assert.IsType<AVResultViewModel> (pushed);
		}

		// The folders the system scan starts from are swapped for the given ones; the old ones are
		// returned. It starts from "/", which no test may scan, so tests put a folder of their own in.
		static string [] SwapSystemScanLocations (string [] folders)
		{
			var field = typeof (Antivirus).GetField ("_systemScanLocations", BindingFlags.Instance | BindingFlags.NonPublic);
			var old = (string []) field.GetValue (Antivirus.Instance);
			field.SetValue (Antivirus.Instance, folders);
			return old;
		}

		static void DeleteDir (string file)
		{
			Directory.Delete (Path.GetDirectoryName (file), true);
		}

		// Job 4: the setup page downloads the SDK zip from the API stand-in, unpacks it into
		// LibsDirectory/avira and loads the engine, then reports setup complete.
		[Fact]
		public void SetupPageInstallsSdk ()
		{
			string aside = null;
			if (AviraSDK.IsSDKInstalled) {
				aside = AviraSDK.SDKPath + "-" + Guid.NewGuid ().ToString ("N");
				Directory.Move (AviraSDK.SDKPath, aside);
			}
			try {
				Assert.False (AviraSDK.IsSDKInstalled);
				InstallSdk ();
				Assert.True (AviraSDK.IsSDKInstalled);
				Assert.Equal (ApiServer.Server.Signatures, File.ReadAllLines (Path.Combine (AviraSDK.SDKPath, "signatures.txt")));
				// The install is marked done right after SetupCompleted is raised.
				Assert.True (AviraSDK.InstallingSDK.WaitOne (10000));
			} finally {
				if (aside != null) {
					Directory.Delete (AviraSDK.SDKPath, true);
					Directory.Move (aside, AviraSDK.SDKPath);
				}
			}
		}

		// Job 10: Quick Scan covers Desktop, Documents and Downloads; its results page lists each
		// file that holds a signature and not the clean one beside it.
		[Fact]
		public void QuickScanListsThreatsInUserFolders ()
		{
			EnsureSdk ();
			OpenMainWindow ();
			SignUp ();
			var threats = new [] { PlantThreat ("Desktop"), PlantThreat ("Documents"), PlantThreat ("Downloads") };
			var clean = Path.Combine (Path.GetDirectoryName (threats [0]), "clean.txt");
			File.WriteAllText (clean, "nothing here");
			try {
				var results = ScanResults (new SideMenuViewController ().QuickScanViewModel);

				var found = Rows (results).Select (r => r.Item).Where (r => r.FilePath.StartsWith (TestHome.Dir, StringComparison.Ordinal)).ToList ();
				foreach (var threat in threats) {
					var hit = Assert.Single (found, r => r.FilePath == threat);
					Assert.Equal (ApiServer.Server.Signatures [0], hit.MalwareName);
				}
				Assert.DoesNotContain (found, r => r.FilePath == clean);
			} finally {
				foreach (var threat in threats)
					DeleteDir (threat);
			}
		}

		// Job 11: System Scan starts from "/" (checked, not scanned); from a test folder in its
		// place it runs through the system scanner and lists the threat.
		[Fact]
		public void SystemScanListsThreats ()
		{
			EnsureSdk ();
			OpenMainWindow ();
			SignUp ();
			var threat = PlantThreat ("system-scan");
			var root = SwapSystemScanLocations (new [] { Path.GetDirectoryName (threat) });
			try {
				Assert.Equal (new [] { "/" }, root);
				var page = new SideMenuViewController ().SystemScanViewModel;
				var results = ScanResults (page);
				Assert.Equal (1, page.ResultsCount);
				Assert.Equal (threat, Assert.Single (Rows (results)).Item.FilePath);
			} finally {
				SwapSystemScanLocations (root);
				DeleteDir (threat);
			}
		}

		// Job 12: a trial account gets the paywall and nothing is fixed; after the upgrade the
		// Quarantine button quarantines a file that is nothing but a threat, repairs one that holds
		// a threat among other content, and Allow whitelists a third.
		[Fact]
		public void AvResultsPaywallThenQuarantineRepairAndAllow ()
		{
			EnsureSdk ();
			OpenMainWindow ();
			var email = SignUp ();
			var whole = PlantThreat ("Desktop", true);
			var mixed = PlantThreat ("Documents");
			var allowed = PlantThreat ("Downloads");
			try {
				var results = ScanResults (new SideMenuViewController ().QuickScanViewModel);
				var rows = Rows (results);
				Tick (results, rows.Single (r => r.Item.FilePath == whole));
				Tick (results, rows.Single (r => r.Item.FilePath == mixed));
				var paywall = false;
				results.ShowPaywallView += (s, e) => paywall = true;
				Click (results.Button);
				Assert.True (paywall);
				Assert.Same (results.UpgradeButton, Assert.Single (results.Buttons));
				Assert.True (File.Exists (whole));

				Upgrade (email);
				// The paywall's dismiss hands the buttons back.
				results.OnHidePaywall ();
				// The fix runs off this thread and ends by selecting the page's menu entry again,
				// after its last look at the rows.
				using (var done = new ManualResetEventSlim ()) {
					EventHandler<MenuSelectedEventArgs> selected = (s, e) => { if (e.SubType == results.ParentViewModel.SubMenuType) done.Set (); };
					Menu.Instance.Selected += selected;
					try {
						Click (results.Button);
						Assert.True (done.Wait (Timeout));
					} finally {
						Menu.Instance.Selected -= selected;
					}
				}
				Assert.False (File.Exists (whole));
				Assert.Contains (Quarantine.Instance.Items, i => i.Item.OriginalPath == whole);
				Assert.Equal ("head  tail", File.ReadAllText (mixed));
				Assert.DoesNotContain (rows, r => r.Item.FilePath == whole || r.Item.FilePath == mixed);

				Tick (results, rows.Single (r => r.Item.FilePath == allowed));
				Click (results.AllowButton);
				Assert.Contains (allowed, WhiteList.Instance.Items);
				Assert.DoesNotContain (rows, r => r.Item.FilePath == allowed);
				Assert.True (File.Exists (allowed));
			} finally {
				var quarantined = Quarantine.Instance.Items.Where (i => i.Item.OriginalPath == whole).ToArray ();
				if (quarantined.Length > 0)
					Quarantine.Instance.PurgeItems (null, quarantined).Wait ();
				WhiteList.Instance.Items.Remove (allowed);
				WhiteList.SaveInstance ();
				foreach (var file in new [] { whole, mixed, allowed })
					DeleteDir (file);
				SignUp ();
			}
		}

		// Job 13: on the Quarantine page a trial account gets the paywall instead of a restore; a
		// paid account restores one item to where it was and destroys another.
		[Fact]
		public async Task QuarantinePageRestoresAndDestroys ()
		{
			OpenMainWindow ();
			var email = SignUp ();
			var restored = PlantThreat ("Desktop", true);
			var destroyed = PlantThreat ("Desktop", true);
			try {
				var found = new [] { restored, destroyed }.Select (f => new ScanFileResult { FilePath = f, MalwareName = "Test.Malware", MalwareType = "malware", AdditionalInfo = "test" }).ToArray ();
				Assert.Equal (2, (await Quarantine.Instance.QuarantineItems (null, found)).Count);

				var page = new SideMenuViewController ().QuarantineViewModel;
				var rows = Rows (page);
				Tick (page, rows.Single (r => r.Item.OriginalPath == restored));
				Click (page.Button);
				Assert.Same (page.UpgradeButton, Assert.Single (page.Buttons));
				Assert.False (File.Exists (restored));

				Upgrade (email);
				// The paywall's dismiss hands the buttons back.
				page.OnHidePaywall ();
				Click (page.Button);
				Poll (() => !page.IsBusy);
				Assert.Equal (ApiServer.Server.Signatures [0], File.ReadAllText (restored));
				Assert.DoesNotContain (rows, r => r.Item.OriginalPath == restored);

				Tick (page, rows.Single (r => r.Item.OriginalPath == destroyed));
				Click (page.DeleteButton);
				Poll (() => !page.IsBusy);
				Assert.DoesNotContain (rows, r => r.Item.OriginalPath == destroyed);
				Assert.DoesNotContain (Quarantine.Instance.Items, i => i.Item.OriginalPath == destroyed);
				Assert.False (File.Exists (destroyed));
			} finally {
				DeleteDir (restored);
				DeleteDir (destroyed);
				SignUp ();
			}
		}

		// Every progress report of a quarantine move, the last one too, reaches the main thread.
		[Fact]
		public async Task QuarantineReportsProgressOnMainThread ()
		{
			var file = PlantThreat ("Desktop", true);
			var main = new Thread (MainLoop.Run) { IsBackground = true };
			main.Start ();
			var reports = new List<bool> ();
			try {
				Assert.True (SpinWait.SpinUntil (() => MainLoop.IsRunning, 5000));
				var found = new ScanFileResult { FilePath = file, MalwareName = "Test.Malware", MalwareType = "malware", AdditionalInfo = "test" };
				Assert.Single (await Quarantine.Instance.QuarantineItems (p => reports.Add (MainLoop.IsMainThread), found));
			} finally {
				MainLoop.Stop ();
				main.Join ();
				await Quarantine.Instance.PurgeItems (null, Quarantine.Instance.Items.Where (i => i.Item.OriginalPath == file).ToArray ());
				DeleteDir (file);
			}
			Assert.Equal (new [] { true, true }, reports);
		}

		// An allowed (whitelisted) file is left out of a later scan's results and count.
		[Fact]
		public void AllowedFileIsLeftOutOfScanResults ()
		{
			EnsureSdk ();
			OpenMainWindow ();
			SignUp ();
			var allowed = PlantThreat ("Desktop");
			var other = PlantThreat ("Desktop");
			WhiteList.Instance.Items.Add (allowed);
			WhiteList.SaveInstance ();
			try {
				var page = new SideMenuViewController ().QuickScanViewModel;
				var rows = Rows (ScanResults (page));
				Assert.Contains (rows, r => r.Item.FilePath == other);
				Assert.DoesNotContain (rows, r => r.Item.FilePath == allowed);
				Assert.Equal (rows.Count, page.ResultsCount);
			} finally {
				WhiteList.Instance.Items.Remove (allowed);
				WhiteList.SaveInstance ();
				DeleteDir (allowed);
				DeleteDir (other);
			}
		}

		// Job 14: the Whitelist page removes a ticked entry and saves the list.
		[Fact]
		public void WhitelistPageRemovesEntry ()
		{
			var path = Path.Combine (TestHome.Dir, "allowed-" + Guid.NewGuid ().ToString ("N") + ".bin");
			WhiteList.Instance.Items.Add (path);
			WhiteList.SaveInstance ();
			try {
				var page = new SideMenuViewController ().WhitelistViewModel;
				Tick (page, Rows (page).Single (r => r.FilePath == path));
				Click (page.Button);
				Poll (() => !page.IsBusy);
				Assert.DoesNotContain (path, WhiteList.Instance.Items);
				Assert.DoesNotContain (Rows (page), r => r.FilePath == path);
				Assert.DoesNotContain (path, File.ReadAllText (Path.Combine (Utilizr.Info.AppInfo.DataDirectory, "whitelist.jdat")));
			} finally {
				WhiteList.Instance.Items.Remove (path);
				WhiteList.SaveInstance ();
			}
		}

		// Job 9: the Antivirus overview's Start Scan runs the quick scan, then the system scan,
		// and sums both in its results.
		[Fact]
		public void AntivirusOverviewScansBothInTurn ()
		{
			EnsureSdk ();
			SignUp ();
			var threat = PlantThreat ("Desktop");
			var root = SwapSystemScanLocations (new [] { Path.GetDirectoryName (threat) });
			try {
				var side = new SideMenuViewController ();
				var overview = side.AntivirusOverviewViewModel;
				var order = new List<string> ();
				using (var done = new ManualResetEventSlim ()) {
					EventHandler quick = (s, e) => order.Add ("quick");
					EventHandler system = (s, e) => { order.Add ("system"); done.Set (); };
					side.QuickScanViewModel.ScanCompleted += quick;
					side.SystemScanViewModel.ScanCompleted += system;
					try {
						Click (overview.Buttons.Single ());
						Assert.True (done.Wait (Timeout));
					} finally {
						side.QuickScanViewModel.ScanCompleted -= quick;
						side.SystemScanViewModel.ScanCompleted -= system;
					}
				}

				Assert.Equal (new [] { "quick", "system" }, order);
				Assert.True (overview.IsComplete);
				Assert.True (overview.HasResults);
				Assert.Equal (new [] { "Quick Scan", "System Scan" }, overview.ResultsSummary.Data.Select (r => r.Title));
				Assert.Equal (1, side.SystemScanViewModel.ResultsCount);
			} finally {
				SwapSystemScanLocations (root);
				DeleteDir (threat);
			}
		}

		// Job 9: once the quick scan has found a threat, the overview's circle stays in the issues
		// colour while the clean system scan runs and when it ends.
		[Fact]
		public void AntivirusOverviewKeepsIssuesOfEarlierScan ()
		{
			EnsureSdk ();
			SignUp ();
			var threat = PlantThreat ("Desktop");
			var clean = Directory.CreateDirectory (Path.Combine (TestHome.Dir, "clean-" + Guid.NewGuid ().ToString ("N"))).FullName;
			var root = SwapSystemScanLocations (new [] { clean });
			try {
				var side = new SideMenuViewController ();
				var overview = side.AntivirusOverviewViewModel;
				// From the quick scan's end on, the circle's colour is taken at each of its changes.
				var colours = new List<NSColor> ();
				side.QuickScanViewModel.ScanCompleted += (s, e) => overview.OverviewProgressItem.PropertyChanged += (o, p) => colours.Add (overview.OverviewProgressItem.ProgressColor);
				using (var done = new ManualResetEventSlim ()) {
					side.SystemScanViewModel.ScanCompleted += (s, e) => done.Set ();
					Click (overview.Buttons.Single ());
					Assert.True (done.Wait (Timeout));
				}
				Assert.Equal (0, side.SystemScanViewModel.ResultsCount);
				Assert.All (colours, c => Assert.Same (ColorHelper.RED_COLOR, c));
			} finally {
				SwapSystemScanLocations (root);
				DeleteDir (threat);
				Directory.Delete (clean);
			}
		}

		// Job 8: Smart Scan runs the antivirus quick scan, Boost, Disk and Web Security in turn; a
		// trial account with threats found gets the results page, with one row per section and
		// the Fix Issues button.
		[Fact]
		public void SmartScanGivesTrialResultsPage ()
		{
			EnsureSdk ();
			OpenMainWindow ();
			SignUp ();
			var threat = PlantThreat ("Desktop");
			try {
				var side = new SideMenuViewController ();
				var smart = side.SmartScanViewModel;
				BaseContentPageViewModel pushed = null;
				CaptureDisplay (smart, m => pushed = m);
				var sections = new List<CompoundScanViewModel> ();
				smart.CompoundScanCompleted += (s, e) => sections.Add (e);
				// The dashboard opened from the side menu while the scan runs: its section circles,
				// whose navigation is off until the scan ends, don't fade under the mouse.
				nfloat? hovered = null;
				smart.CompoundScanCompleted += (s, e) => {
					if (hovered != null)
						return;
					var page = new GenericViewController (smart);
					new ContentPageViewController ().SetContent (page, smart);
					var circle = Descendants (page.View).OfType<ProgressItemView> ().First ();
					circle.MouseEntered (new NSEvent ());
					hovered = circle.AlphaValue;
				};
				// The scan ends by selecting the dashboard.
				using (var done = new ManualResetEventSlim ()) {
					EventHandler<MenuSelectedEventArgs> selected = (s, e) => done.Set ();
					Menu.Instance.Selected += selected;
					try {
						Click (smart.Buttons.Single ());
						Assert.True (done.Wait (Timeout));
					} finally {
						Menu.Instance.Selected -= selected;
					}
				}

				Assert.Equal (new [] { side.AntivirusQuickscanOverviewViewModel, side.SystemBoostOverviewViewModel, side.DiskCleanerOverviewViewModel, side.WebSecurityOverviewViewModel }, sections);
				Assert.Equal (1, hovered);
				Assert.True (smart.HasResults);
				Click (smart.Buttons.Single ());
				var results = Assert.IsType<SmartScanResultsViewModel> (pushed);
				Assert.Equal (4, results.SeverityData.Data.Count);
				Assert.Equal ("Fix Issues", Assert.Single (results.Buttons).Title);
			} finally {
				DeleteDir (threat);
			}
		}

		// Job 8: a logout during the Smart Scan's last section aborts it for good: the run is not
		// marked complete when that section ends, and the page offers a new scan.
		[Fact]
		public void SmartScanAbortedInLastSectionStaysAborted ()
		{
			EnsureSdk ();
			OpenMainWindow ();
			SignUp ();
			var side = new SideMenuViewController ();
			var smart = side.SmartScanViewModel;
			using (var ended = new ManualResetEventSlim ()) {
				smart.CompoundScanCompleted += (s, e) => { if (e == side.WebSecurityOverviewViewModel) ended.Set (); };
				Click (smart.Buttons.Single ());
				Poll (() => side.FireWallViewModel.IsScanning);
				try {
					SSApp.AppState.LogOut (true);
					Assert.True (ended.Wait (Timeout));
					Assert.False (SpinWait.SpinUntil (() => smart.IsComplete, 1000));
					Assert.Equal ("Start Scan", smart.Buttons.Single ().Title);
				} finally {
					SignUp ();
				}
			}
		}
	}
}
