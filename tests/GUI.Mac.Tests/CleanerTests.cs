using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using CyleRia.User;
using Engine.Mac;
using Model;
using Model.Boost;
using Model.DiskCleaner;
using Model.WebSecurity;
using Util;
using Utilizr.Info;
using View;
using ViewController;
using Xunit;
using static GUI.Mac.Tests.TestApp;
using Pushed = System.Collections.Generic.List<(ViewController.ContentPageViewController page, Util.IViewControllerDisplayer view, Model.BaseContentPageViewModel model)>;

namespace GUI.Mac.Tests
{
	public class CleanerTests
	{
		// Cleaning stands behind the paywall: a fresh account is given a paid plan, fetched as the
		// app does on a "refreshAccount" push. A new trial account is signed in again afterwards.
		static void SignUpPaid ()
		{
			Upgrade (SignUp ());
			OpenMainWindow ();
		}

		static void SignUpTrial ()
		{
			SignUp ();
			FetchPlanUntil (() => Account.Instance.IsTrial);
		}

		// What SideMenuViewController.HandlePushChildView does with a pushed page, short of showing
		// it in the main window.
		static PushChildView Push (Pushed pushed)
		{
			return (v, m) => {
				var page = new ContentPageViewController ();
				page.SetContent (v, m);
				pushed.Add ((page, v, m));
			};
		}

		static void Click (NSView view, string title)
		{
			Descendants (view).OfType<ActionButton> ().Last (b => b.Title == title).PerformClick (null);
		}

		// Clicks the page's button as its ActionButton does (a disabled one ignores clicks). The
		// button row is rebuilt off this thread while a scan or fix runs, so it is polled.
		static void Click (BaseContentPageViewModel vm, string title)
		{
			ContentButtonViewModel button = null;
			Assert.True (SpinWait.SpinUntil (() => {
				try {
					button = vm.Buttons.LastOrDefault (b => b.Title == title && !b.Disabled);
				} catch (InvalidOperationException) {
				}
				return button != null;
			}, 10000), title);
			button.Clicked ();
		}

		// The section page's "Start Scan" runs the scan; once it has results, "Fix Issues" pushes
		// the results page.
		static (ContentPageViewController page, IViewControllerDisplayer view, BaseContentPageViewModel model) ScanAndOpenResults (ScanItemViewModel vm, Pushed pushed)
		{
			// Another test's smart scan may still be running this scanner.
			Assert.True (SpinWait.SpinUntil (() => !vm.Scanner.IsScanning, 60000));
			Click (vm, "Start Scan");
			Assert.True (SpinWait.SpinUntil (() => vm.BadgeCount != null, 30000));
			Click (vm, "Fix Issues");
			return pushed.Single ();
		}

		// A table that hands out its last cell again, as AppKit hands a cell scrolled out of view to
		// another row.
		sealed class ReusingTable : NSTableView
		{
			public NSView Cell;

			public override NSView MakeView (string identifier, Foundation.NSObject owner) => Cell;
		}

		static IEnumerable<ItemCell> Cells (NSTableView table)
		{
			return Enumerable.Range (0, (int) table.RowCount).SelectMany (r => Enumerable.Range (0, (int) table.ColumnCount).Select (c => table.GetView (c, r, false))).OfType<ItemCell> ();
		}

		static IEnumerable<CheckCell> CheckCells (NSTableView table)
		{
			return Cells (table).OfType<CheckCell> ();
		}

		// Results pages read the side menu's scans (PaywallViewModel), so the main window is made as
		// the program's start makes it, once; later calls reuse it (or one another test made).
		static void OpenMainWindow ()
		{
			if (MainWindowController.Instance == null) {
				// Installed first as the window does after login when it is missing, so that the
				// window opens straight on the dashboard.
				EnsureSdk ();
				Launch ();
			}
			// The dashboard's smart scan (trial accounts without results) runs the same scanners.
			Assert.True (SpinWait.SpinUntil (() => !MainWindowController.Instance.SideMenu.SmartScanViewModel.IsScanning, 120000));
		}

		static IEnumerable<GenericConfirmListItem<DuplicateResultItem>> ConfirmList (NSViewController confirm)
		{
			return Descendants (confirm.View).OfType<SimpleCell> ().Select (c => (GenericConfirmListItem<DuplicateResultItem>) c.Item);
		}

		static void Restore (string file, string original)
		{
			if (original == null)
				File.Delete (file);
			else
				File.WriteAllText (file, original);
		}

		static string Old (string file, string text)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (file));
			File.WriteAllText (file, text);
			File.SetLastWriteTimeUtc (file, DateTime.UtcNow.AddDays (-30));
			return file;
		}

		// The scan lists the user's login items as enabled and the ones the program keeps as
		// disabled; saving a disabled app bundle and an enabled item moves each to the other list,
		// and the next scan shows them so.
		[Fact]
		public void StartupSaveChangesLoginItems ()
		{
			var id = Guid.NewGuid ().ToString ("N");
			var on = Directory.CreateDirectory (Path.Combine (TestHome.Dir, "Applications", "StartupOn" + id + ".app")).FullName;
			var off = Path.Combine (TestHome.Dir, "startup-off-" + id);
			File.WriteAllText (Path.Combine (on, "main"), "on");
			File.WriteAllText (off, "off");
			var userItems = Path.Combine (Directory.CreateDirectory (Path.Combine (TestHome.Dir, "Library", "Preferences")).FullName, "loginitems.txt");
			var programItems = Path.Combine (AppInfo.DataDirectory, "loginitems.txt");
			var userOriginal = File.Exists (userItems) ? File.ReadAllText (userItems) : null;
			var programOriginal = File.Exists (programItems) ? File.ReadAllText (programItems) : null;
			File.AppendAllText (userItems, "\n" + on + "\n");
			File.AppendAllText (programItems, "\n" + off + "\n");
			SignUpPaid ();
			var pushed = new Pushed ();
			var section = new StartupItemsViewModel (Push (pushed));
			try {
				var (_, view, model) = ScanAndOpenResults (section, pushed);
				var results = Assert.IsType<StartupResultsViewModel> (model);
				var cells = CheckCells (((ResultAndPreviewListViewController) view).TableView).ToList ();
				var onCell = cells.Single (c => ((StartupResultItem) c.Item).Item.AppPath == on);
				var offCell = cells.Single (c => ((StartupResultItem) c.Item).Item.AppPath == off);
				Assert.Equal (NSCellStateValue.On, onCell.CheckBox.State);
				Assert.Equal (NSCellStateValue.Off, offCell.CheckBox.State);
				// A name cell made for one row and reused for the other follows the row it now shows.
				var reusing = new ReusingTable ();
				reusing.Cell = results.HandleGetView ("SimpleIconCell", (StartupResultItem) onCell.Item, reusing);
				var reused = (SimpleIconCell) results.HandleGetView ("SimpleIconCell", (StartupResultItem) offCell.Item, reusing);

				onCell.CheckBox.PerformClick (null);
				offCell.CheckBox.PerformClick (null);
				Assert.EndsWith ("(Modified)", ((StartupResultItem) onCell.Item).Title);
				Assert.Equal (((StartupResultItem) offCell.Item).Title, reused.Title.StringValue);
				Click (model, "Save Changes");

				Assert.True (SpinWait.SpinUntil (() => results.ProgressTitle == "2 Applications Updated", 10000), results.ProgressTitle);
				var titles = Cells (((ResultAndPreviewListViewController) view).TableView).OfType<SimpleIconCell> ().Select (c => c.Title.StringValue).ToList ();
				Assert.Contains ("StartupOn" + id, titles);
				Assert.DoesNotContain (titles, t => t.EndsWith ("(Modified)"));
				Assert.Contains (off, File.ReadAllLines (userItems));
				Assert.DoesNotContain (on, File.ReadAllLines (userItems));
				Assert.Contains (on, File.ReadAllLines (programItems));

				section.AbortScan ();
				pushed.Clear ();
				(_, view, _) = ScanAndOpenResults (new StartupItemsViewModel (Push (pushed)), pushed);
				cells = CheckCells (((ResultAndPreviewListViewController) view).TableView).ToList ();
				Assert.Equal (NSCellStateValue.Off, cells.Single (c => ((StartupResultItem) c.Item).Item.AppPath == on).CheckBox.State);
				Assert.Equal (NSCellStateValue.On, cells.Single (c => ((StartupResultItem) c.Item).Item.AppPath == off).CheckBox.State);
				Assert.True (Directory.Exists (on));
			} finally {
				// Scanners keep the scan's completion for every page: reset as a logout does.
				section.AbortScan ();
				SignUpTrial ();
				Restore (userItems, userOriginal);
				Restore (programItems, programOriginal);
				Directory.Delete (on, true);
				File.Delete (off);
			}
		}

		// The Spotlight query finds the bundles under ~/Applications; each lists the files named after
		// it under ~/Library (not those of a longer name), and uninstalling the ticked one removes it with those files and leaves
		// the other app alone.
		[Fact]
		public void UninstallRemovesTickedAppWithItsFiles ()
		{
			var id = Guid.NewGuid ().ToString ("N").Substring (0, 8);
			var name = "CleanersApp" + id;
			var apps = Path.Combine (TestHome.Dir, "Applications");
			var app = Path.Combine (apps, name + ".app");
			var other = Path.Combine (apps, "CleanersKeep" + id + ".app");
			foreach (var bundle in new [] { app, other }) {
				Directory.CreateDirectory (Path.Combine (bundle, "Contents", "MacOS"));
				File.WriteAllText (Path.Combine (bundle, "Contents", "MacOS", "main"), "binary");
				File.WriteAllText (Path.Combine (bundle, "Contents", "Info.plist"),
					"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>" +
					"<key>CFBundleIdentifier</key><string>com.example." + Path.GetFileNameWithoutExtension (bundle) + "</string>" +
					"<key>CFBundleShortVersionString</key><string>1.2.3</string></dict></plist>\n");
			}
			var library = Path.Combine (TestHome.Dir, "Library");
			var associated = new [] {
				Path.Combine (library, "Caches", "com.example." + name, "cache.db"),
				Path.Combine (library, "Preferences", "com.example." + name + ".plist"),
				Path.Combine (library, "Application Support", name, "data.txt"),
			};
			// Named after another app whose name only starts the same way.
			var unrelated = Path.Combine (library, "Preferences", "com.example." + name + "Helper.plist");
			foreach (var file in associated.Append (unrelated)) {
				Directory.CreateDirectory (Path.GetDirectoryName (file));
				File.WriteAllText (file, "data");
			}
			SignUpPaid ();
			var pushed = new Pushed ();
			var section = new UninstallItemsViewModel (Push (pushed));
			try {
				var (_, view, model) = ScanAndOpenResults (section, pushed);
				Assert.IsType<UninstallResultsViewModel> (model);
				var cells = CheckCells (((ResultAndPreviewListViewController) view).TableView).ToList ();
				var appCell = cells.Single (c => ((UninstallResultItem) c.Item).Item.AppPath == app);
				Assert.Single (cells, c => ((UninstallResultItem) c.Item).Item.AppPath == other);
				Assert.Equal (associated.OrderBy (f => f), ((UninstallResultItem) appCell.Item).Item.AssociatedFiles ().Where (f => f.IsFile).Select (f => f.FullPath).OrderBy (f => f));

				appCell.CheckBox.PerformClick (null);
				Click (model, "Uninstall");

				Assert.True (SpinWait.SpinUntil (() => !Directory.Exists (app), 10000));
				Assert.True (SpinWait.SpinUntil (() => associated.All (f => !File.Exists (f)), 10000));
				Assert.True (Directory.Exists (other));
				Assert.True (File.Exists (unrelated));
			} finally {
				// Scanners keep the scan's completion for every page: reset as a logout does.
				section.AbortScan ();
				SignUpTrial ();
				foreach (var bundle in new [] { app, other, Path.GetDirectoryName (associated [0]), Path.GetDirectoryName (associated [2]) }.Where (Directory.Exists))
					Directory.Delete (bundle, true);
				File.Delete (associated [1]);
				File.Delete (unrelated);
			}
		}

		// Copies with the same content are grouped; the ticked copies are listed for confirmation and
		// deleted on "Yes", leaving the unticked one and a file of other content.
		[Fact]
		public void DuplicatesDeletesConfirmedCopies ()
		{
			var id = Guid.NewGuid ().ToString ("N");
			var dir = Path.Combine (TestHome.Dir, "cleaners-dup-" + id);
			var original = Path.Combine (dir, "a.txt");
			var copies = new [] { Path.Combine (dir, "b.txt"), Path.Combine (dir, "sub", "c.txt") };
			var different = Path.Combine (dir, "d.txt");
			Directory.CreateDirectory (Path.Combine (dir, "sub"));
			foreach (var file in copies.Prepend (original))
				File.WriteAllText (file, "same content " + id);
			File.WriteAllText (different, "other content " + id);
			SignUpPaid ();
			var pushed = new Pushed ();
			var section = new DuplicatesViewModel (Push (pushed));
			try {
				var (_, view, model) = ScanAndOpenResults (section, pushed);
				var results = Assert.IsType<DuplicatesResultsViewModel> (model);
				var outline = (NSOutlineView) ((ResultAndPreviewListViewController) view).TableView;
				var group = Assert.Single (Cells (outline).Select (c => c.Item).OfType<DuplicateResultGroup> ().Distinct (), g => g.SubItems.Any (i => i.Item.FilePath == original));
				Assert.Equal (copies.Prepend (original).OrderBy (f => f), group.SubItems.Select (i => i.Item.FilePath).OrderBy (f => f));

				foreach (var copy in group.SubItems.Where (i => copies.Contains (i.Item.FilePath)))
					((CheckCell) results.HandleGetChildView ("GroupedCountOrDupColumn", copy, outline)).CheckBox.PerformClick (null);
				Click (model, "Delete");
				var confirm = results.LightBoxViewController;
				Assert.Equal (copies.OrderBy (f => f), ConfirmList (confirm).Select (i => i.ItemDescription).OrderBy (f => f));
				Assert.True (File.Exists (copies [0]));

				Click (confirm.View, "Yes");

				Assert.True (SpinWait.SpinUntil (() => copies.All (f => !File.Exists (f)), 10000));
				Assert.True (File.Exists (original));
				Assert.True (File.Exists (different));
			} finally {
				// Scanners keep the scan's completion for every page: reset as a logout does.
				section.AbortScan ();
				SignUpTrial ();
				Directory.Delete (dir, true);
			}
		}

		// Ticking every copy of a file warns in the confirm list; "No" closes it and deletes nothing.
		[Fact]
		public void DuplicatesAllCopiesWarnsAndNoKeepsFiles ()
		{
			var dir = Path.Combine (TestHome.Dir, "cleaners-dup-" + Guid.NewGuid ().ToString ("N"));
			var files = new [] { Path.Combine (dir, "a.txt"), Path.Combine (dir, "b.txt") };
			Directory.CreateDirectory (dir);
			foreach (var file in files)
				File.WriteAllText (file, "same content " + dir);
			SignUpPaid ();
			var pushed = new Pushed ();
			var section = new DuplicatesViewModel (Push (pushed));
			try {
				var (_, view, model) = ScanAndOpenResults (section, pushed);
				var results = (DuplicatesResultsViewModel) model;
				var outline = (NSOutlineView) ((ResultAndPreviewListViewController) view).TableView;
				var group = Cells (outline).Select (c => c.Item).OfType<DuplicateResultGroup> ().First (g => g.SubItems.Any (i => i.Item.FilePath == files [0]));
				foreach (var copy in group.SubItems.ToList ())
					((CheckCell) results.HandleGetChildView ("GroupedCountOrDupColumn", copy, outline)).CheckBox.PerformClick (null);
				Click (model, "Delete");
				var confirm = results.LightBoxViewController;
				Assert.Contains (Descendants (confirm.View).OfType<NSTextField> (), t => t.StringValue.Contains ("You are deleting all copies"));
				Assert.All (ConfirmList (confirm), i => Assert.Same (ColorHelper.RED_COLOR, i.ItemDescriptionForeground));

				Click (confirm.View, "No");

				Assert.Null (results.LightBoxViewController);
				Assert.All (files, f => Assert.True (File.Exists (f)));
			} finally {
				section.AbortScan ();
				SignUpTrial ();
				Directory.Delete (dir, true);
			}
		}

		// Old cache files, old logs and the trash (a file, and a folder with its file) are found;
		// removing with the log group unticked (it also lists /var/log) deletes the cache and trash
		// items only, and counts every byte removed.
		[Fact]
		public void JunkRemovesTickedGroups ()
		{
			var id = Guid.NewGuid ().ToString ("N");
			var cache = Old (Path.Combine (TestHome.Dir, "Library", "Caches", "cleaners-" + id, "old.cache"), "cache");
			var freshCache = Path.Combine (TestHome.Dir, "Library", "Caches", "cleaners-" + id, "fresh.cache");
			File.WriteAllText (freshCache, "fresh");
			var log = Old (Path.Combine (TestHome.Dir, "Library", "Logs", "cleaners-" + id + ".log"), "log");
			var trash = Path.Combine (Directory.CreateDirectory (Path.Combine (TestHome.Dir, ".Trash")).FullName, "cleaners-" + id + ".txt");
			File.WriteAllText (trash, "trash");
			var trashFolder = Path.Combine (TestHome.Dir, ".Trash", "folder-" + id);
			var inner = Path.Combine (Directory.CreateDirectory (trashFolder).FullName, "inner.txt");
			File.WriteAllText (inner, "inner");
			SignUpPaid ();
			var pushed = new Pushed ();
			var section = new ShredderViewModel (Push (pushed));
			try {
				var (_, view, model) = ScanAndOpenResults (section, pushed);
				var results = Assert.IsType<JunkResultsViewModel> (model);
				var cells = CheckCells (((ResultListViewController) view).TableView).ToList ();
				var groups = cells.Select (c => (GroupedJunkShredderItem) c.Item).ToList ();
				Assert.Contains (log, groups.Single (g => g.Group == JunkShredderGroup.LogFile).SubItems.Select (i => i.FullPath));
				Assert.Equal (new [] { cache }, groups.Single (g => g.Group == JunkShredderGroup.CachedFile).SubItems.Select (i => i.FullPath).Where (p => p.Contains (id)));
				Assert.Equal (new [] { trash, trashFolder, inner }.OrderBy (p => p), groups.Single (g => g.Group == JunkShredderGroup.TrashFile).SubItems.Select (i => i.FullPath).Where (p => p.Contains (id)).OrderBy (p => p));

				cells.Single (c => ((GroupedJunkShredderItem) c.Item).Group == JunkShredderGroup.LogFile).CheckBox.PerformClick (null);
				// Whole groups are removed: the ticked ones must hold only what this test made.
				Assert.All (groups.Where (g => g.Checked).SelectMany (g => g.SubItems), i => Assert.Contains (id, i.FullPath));
				Click (model, "Remove");

				Assert.True (SpinWait.SpinUntil (() => !File.Exists (cache) && !File.Exists (trash) && !Directory.Exists (trashFolder), 10000));
				Assert.True (SpinWait.SpinUntil (() => results.ProgressTitle == "15 B Space Successfully Removed", 10000), results.ProgressTitle);
				Assert.True (File.Exists (freshCache));
				Assert.True (File.Exists (log));
			} finally {
				// Scanners keep the scan's completion for every page: reset as a logout does.
				section.AbortScan ();
				SignUpTrial ();
				Directory.Delete (Path.GetDirectoryName (freshCache), true);
				File.Delete (log);
				File.Delete (trash);
				if (Directory.Exists (trashFolder))
					Directory.Delete (trashFolder, true);
			}
		}

		// The page reads the firewall's state through the helper; clicking it turns the firewall on,
		// and clicking again turns it off.
		[Fact]
		public void FirewallTurnsOnAndOff ()
		{
			var helper = SSApp.HelperClient;
			var wasOn = helper.GetFirewallState > 0;
			SignUpPaid ();
			try {
				if (wasOn)
					helper.DisableFirewallWithCallback (e => { });
				var vm = new FirewallViewModel (Push (new Pushed ()));
				Assert.False (vm.IsFirewallActive);
				Assert.Equal (1, vm.ResultsCount);

				vm.CircularProgress.Clicked ();
				Assert.True (SpinWait.SpinUntil (() => helper.GetFirewallState > 0 && vm.IsComplete, 10000));
				Assert.Equal (0, vm.ResultsCount);

				vm.CircularProgress.Clicked ();
				Assert.True (SpinWait.SpinUntil (() => helper.GetFirewallState == 0, 10000));
				Assert.False (vm.IsFirewallActive);
			} finally {
				SignUpTrial ();
				if (wasOn)
					helper.EnableFirewallWithCallback (e => { });
			}
		}

		// The firewall's section scan waits for its animation's last frame; when the main thread is
		// held up past that frame, no later frame signals the finished wait.
		[Fact]
		public void FirewallScanEndsCleanlyWithBusyMainThread ()
		{
			var disposed = 0;
			EventHandler<FirstChanceExceptionEventArgs> late = (s, e) => {
				if (e.Exception is ObjectDisposedException && new StackTrace ().ToString ().Contains (nameof (FirewallViewModel)))
					Interlocked.Increment (ref disposed);
			};
			// A pool thread for every tick that arrives while the main thread is held.
			ThreadPool.GetMinThreads (out var workers, out var ports);
			ThreadPool.SetMinThreads (workers + 40, ports);
			AppDomain.CurrentDomain.FirstChanceException += late;
			try {
				var vm = new FirewallViewModel (Push (new Pushed ()));
				// Run off the main thread, as the Web Security section runs it; once the animation
				// has begun, the main thread is kept busy for longer than it runs.
				var scan = Task.Run (vm.StartScanning);
				Assert.True (SpinWait.SpinUntil (() => vm.Progress < 1, 10000));
				vm.InvokeOnMainThread (() => Thread.Sleep (1500));
				Assert.True (scan.Wait (10000));
				Thread.Sleep (500);
				Assert.True (vm.IsComplete);
				Assert.Equal (0, disposed);
			} finally {
				AppDomain.CurrentDomain.FirstChanceException -= late;
				ThreadPool.SetMinThreads (workers, ports);
			}
		}

		// A trial account that first saw the firewall off gets the paywall instead of the switch.
		[Fact]
		public void FirewallOffOnTrialShowsPaywall ()
		{
			var helper = SSApp.HelperClient;
			var wasOn = helper.GetFirewallState > 0;
			SignUpPaid ();
			SignUpTrial ();
			try {
				if (wasOn)
					helper.DisableFirewallWithCallback (e => { });
				var vm = new FirewallViewModel (Push (new Pushed ()));
				var shown = false;
				vm.ShowPaywallView += (s, e) => shown = true;
				Assert.True (Account.Instance.IsTrial);

				vm.CircularProgress.Clicked ();

				Assert.True (shown);
				Assert.Same (vm.UpgradeButton, Assert.Single (vm.Buttons));
				Assert.Equal (0, helper.GetFirewallState);
			} finally {
				if (wasOn)
					helper.EnableFirewallWithCallback (e => { });
			}
		}
	}
}
