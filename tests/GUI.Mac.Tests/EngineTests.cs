using System;
using System.IO;
using System.Threading;
using Engine.Mac;
using SystemToolsMac;
using Xunit;

namespace GUI.Mac.Tests
{
	public class EngineTests
	{
		// Without signatures the engine refuses the scan: the scan ends as aborted instead of
		// waiting for a completion that never comes.
		[Fact]
		public void RefusedScanEndsAborted ()
		{
			var signatures = Path.Combine (Directory.CreateDirectory (AviraSDK.SDKPath).FullName, "signatures.txt");
			var original = File.Exists (signatures) ? File.ReadAllText (signatures) : null;
			File.Delete (signatures);
			try {
				var scanner = Scanners.Instance.QAntivirus;
				AbstractScanningCompleteEventArgs result = null;
				using (var done = new ManualResetEventSlim ()) {
					EventHandler<AbstractScanningCompleteEventArgs> completed = (s, e) => { result = e; done.Set (); };
					scanner.ScannerCompleted += completed;
					Assert.True (scanner.StartScanningAsync (scanner.ScannerType));
					Assert.True (done.Wait (TimeSpan.FromSeconds (30)));
					scanner.ScannerCompleted -= completed;
				}
				Assert.True (result.Aborted);
			} finally {
				if (original != null)
					File.WriteAllText (signatures, original);
			}
		}

		// Junk cleaning removes the chosen file and reports its bytes as removed.
		[Fact]
		public void JunkCleanerRemovesItemAndReportsBytes ()
		{
			var file = Path.Combine (TestHome.Dir, "engine-junk-" + Guid.NewGuid ().ToString ("N") + ".log");
			File.WriteAllText (file, "12345");
			var group = new GroupedJunkShredderItem (JunkShredderGroup.LogFile);
			group.AddItem (new JunkShredderItem (JunkShredderGroup.LogFile, file, 5, true));
			var cleaner = new JunkShredderCleaner (new [] { group });
			long removed = 0;
			cleaner.CleanerProgress += (s, e) => removed = e.CleaningBytes;
			using (var done = new ManualResetEventSlim ()) {
				cleaner.CleanerCompleted += (s, e) => done.Set ();
				Assert.True (cleaner.StartCleaningAsync ());
				Assert.True (done.Wait (TimeSpan.FromSeconds (30)));
			}

			Assert.False (File.Exists (file));
			Assert.Equal (5, removed);
		}
	}
}
