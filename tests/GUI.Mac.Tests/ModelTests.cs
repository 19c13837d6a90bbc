using Model;
using Model.Boost;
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
	}
}
