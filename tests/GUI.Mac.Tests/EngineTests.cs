using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Engine.Mac;
using SystemToolsMac;
using Xunit;
using static GUI.Mac.Tests.TestApp;

namespace GUI.Mac.Tests
{
	public class EngineTests
	{
		// Runs the scanner to its end; a second completion, if one comes, is counted too.
		static AbstractScanningCompleteEventArgs Scan (AbstractScanner scanner, out int completions)
		{
			AbstractScanningCompleteEventArgs result = null;
			var count = 0;
			using (var done = new ManualResetEventSlim ()) {
				EventHandler<AbstractScanningCompleteEventArgs> completed = (s, e) => { result = e; Interlocked.Increment (ref count); done.Set (); };
				scanner.ScannerCompleted += completed;
				Assert.True (scanner.StartScanningAsync (scanner.ScannerType));
				Assert.True (done.Wait (TimeSpan.FromSeconds (30)));
				Thread.Sleep (500);
				scanner.ScannerCompleted -= completed;
			}
			completions = count;
			return result;
		}

		// Without signatures the engine fails to initialise: the SDK setup's init throws, so its
		// retry runs instead of reporting the engine loaded, and the scan ends as aborted. With
		// them back, the next scan ends without error, and the engine's completed event and the
		// scanner's come once each.
		[Fact]
		public void RefusedScanEndsAborted ()
		{
			EnsureSdk ();
			var signatures = Path.Combine (Directory.CreateDirectory (AviraSDK.SDKPath).FullName, "signatures.txt");
			var original = File.Exists (signatures) ? File.ReadAllText (signatures) : null;
			File.Delete (signatures);
			var scanner = Scanners.Instance.QAntivirus;
			try {
				var statuses = new List<string> ();
				Assert.ThrowsAny<Exception> (() => AviraSDK.InitialiseSDK ((done, total, status) => statuses.Add (status)));
				Assert.DoesNotContain ("Antivirus Engine Loaded", statuses);
				Assert.True (Scan (scanner, out _).Aborted);
			} finally {
				if (original != null)
					File.WriteAllText (signatures, original);
			}

			var engineCompleted = 0;
			EventHandler counted = (s, e) => Interlocked.Increment (ref engineCompleted);
			Antivirus.Instance.QuickScanCompleted += counted;
			try {
				Assert.False (Scan (scanner, out var completions).Aborted);
				Assert.Equal (1, completions);
				Assert.Equal (1, engineCompleted);
			} finally {
				Antivirus.Instance.QuickScanCompleted -= counted;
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
