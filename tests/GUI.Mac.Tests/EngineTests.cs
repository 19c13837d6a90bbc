using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Engine.Mac;
using ixvaZo;
using SystemToolsMac;
using Xunit;

namespace GUI.Mac.Tests
{
	public class EngineTests
	{
		// Quarantine goes through SSApp.HelperClient to the helper: the file leaves its folder and
		// comes back on restore.
		[Fact]
		public async Task QuarantineMovesFileAwayAndRestoresIt ()
		{
			var file = Path.Combine (TestHome.Dir, "engine-q-" + Guid.NewGuid ().ToString ("N") + ".txt");
			File.WriteAllText (file, "payload");
			var result = new ScanFileResult { FilePath = file, MalwareName = "Test.Malware", MalwareType = "malware", AdditionalInfo = "test" };

			Assert.Same (result, Assert.Single (await Quarantine.Instance.QuarantineItems (null, result)));
			Assert.False (File.Exists (file));
			var item = Quarantine.Instance.Items.Single (i => i.Item.OriginalPath == file);
			Assert.Equal ("Test.Malware", item.Item.MalwareName);

			Assert.Single (await Quarantine.Instance.RestoreItems (null, item));
			Assert.Equal ("payload", File.ReadAllText (file));
			Assert.DoesNotContain (item, Quarantine.Instance.Items);
			File.Delete (file);
		}

		// The quick scan (Downloads is one of its folders) reports the file that holds a signature
		// of the SDK's signatures.txt, and not the clean one beside it.
		[Fact]
		public void QuickScanFindsFileHoldingSignature ()
		{
			var id = Guid.NewGuid ().ToString ("N");
			var signatures = Path.Combine (Directory.CreateDirectory (AviraSDK.SDKPath).FullName, "signatures.txt");
			var original = File.Exists (signatures) ? File.ReadAllText (signatures) : null;
			File.WriteAllText (signatures, (original ?? string.Empty) + "\nENGINE-TEST-SIGNATURE-" + id + "\n");
			var dir = Path.Combine (TestHome.Dir, "Downloads", "engine-" + id);
			Directory.CreateDirectory (dir);
			var bad = Path.Combine (dir, "bad.bin");
			File.WriteAllText (bad, "head ENGINE-TEST-SIGNATURE-" + id + " tail");
			File.WriteAllText (Path.Combine (dir, "clean.txt"), "nothing here");
			try {
				var scanner = Scanners.Instance.QAntivirus;
				using (var done = new ManualResetEventSlim ()) {
					EventHandler<AbstractScanningCompleteEventArgs> completed = (s, e) => done.Set ();
					scanner.ScannerCompleted += completed;
					Assert.True (scanner.StartScanningAsync (scanner.ScannerType));
					Assert.True (done.Wait (TimeSpan.FromSeconds (60)));
					scanner.ScannerCompleted -= completed;
				}

				var hit = Assert.Single (scanner.Results, r => r.FilePath.StartsWith (dir, StringComparison.Ordinal));
				Assert.Equal (bad, hit.FilePath);
				Assert.True (hit.IsMalware);
			} finally {
				Directory.Delete (dir, true);
				if (original == null)
					File.Delete (signatures);
				else
					File.WriteAllText (signatures, original);
			}
		}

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
