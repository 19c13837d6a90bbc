using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Model;
using Model.Boost;
using SystemToolsMac.StartupItems;
using Xunit;

namespace GUI.Mac.Tests
{
	public class ModelTests
	{
		// A scan's progress reaches its bar and the section overview only through the setter's
		// change notification.
		[Fact]
		public void ScanProgressReachesSegmentAndOverview ()
		{
			var startup = new StartupItemsViewModel (null);
			var uninstall = new UninstallItemsViewModel (null);
			var overview = new BoostOverviewViewModel (null, startup, uninstall);

			startup.Progress = 0.5f;

			Assert.Equal (0.5f, startup.Segment.Progress);
			// Two equally weighted scans: the overview is their mean (the uninstall scan may have
			// finished in an earlier test, since the scanners are shared).
			Assert.Equal ((0.5f + uninstall.Progress) / 2, overview.OverviewProgressSegment.Progress);
		}

		// Unticking a startup program makes a pending change; saving moves its file into the
		// backup folder under the user's home and leaves nothing pending.
		[Fact]
		public async Task UntickThenSaveDisablesStartupItem ()
		{
			var dir = Path.Combine (TestHome.Dir, "model-startup-" + Guid.NewGuid ().ToString ("N"));
			Directory.CreateDirectory (dir);
			var file = Path.Combine (dir, "com.example.model-" + Guid.NewGuid ().ToString ("N") + ".plist");
			File.WriteAllText (file, "agent");

			var item = new StartupItemsItem ("Example", file, null, true);
			var page = new StartupResultsViewModel (new List<StartupItemsItem> { item }, _ => { }, new StartupItemsViewModel (null));
			var row = new StartupResultItem { Item = item };

			row.Checked = false;
			Assert.True (item.ChangesPending);
			Assert.False (row.Checked);

			Assert.Equal (1, await page.ActionItems (new [] { row }));

			Assert.False (File.Exists (file));
			Assert.True (File.Exists (Path.Combine (TestHome.Dir, "Documents", "LaunchAgentsBak", Path.GetFileName (file))));
			Assert.False (item.ChangesPending);
		}
	}
}
