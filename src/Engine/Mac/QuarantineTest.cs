/*
 * Runs the helper client's quarantine calls in order against a scratch directory: init, quarantine
 * a freshly written file, list the items, restore it, quarantine it again, delete it, then list
 * again. Each call is asynchronous, so every callback sets one shared AutoResetEvent and the
 * thread waits on it before making the next call. Errors are only printed.
 */
using System;
using Utilizr.Logging;
using System.IO;
using Utilizr.Info;
using Utilizr.Conversion;
using System.Threading;

namespace Engine.Mac
{
	public class QuarantineTest
	{
		public QuarantineTest()
		{
		}
		public void Test()
		{
			string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			string qdir = "/tmp/ss-quarantine-test-dir";

			if (!Directory.Exists(qdir))
			{
				Directory.CreateDirectory(qdir);
			}

			// Starts unset, and each WaitOne consumes one Set, so every callback must signal
			// exactly once or this thread blocks forever.
			AutoResetEvent waitdone = new AutoResetEvent(false);

			SSApp.HelperClient.QuarantineInit(qdir, (Foundation.NSError error) =>
			{
				Console.WriteLine(error);
				waitdone.Set();
			});

			waitdone.WaitOne();

 			Console.WriteLine(Environment.MachineName);
			string file = Path.Combine(home, "perfectly_normal_test_file.txt");
			string orifile = "Test";
			// The test file's name depends on the machine name: machines other than the two listed
			// get a different name.
			if (!Environment.MachineName.ToLower().Contains("dev-laptop-1") && !Environment.MachineName.ToLower().Contains("qa-box"))
			{ file = Path.Combine(home, "Chicks_With_Dicks.avi"); }

			File.WriteAllText(file, "this is a test file, nothing to see here");

			ixvaZo.QuarantineItem qItem = null;

			// The same placeholder string fills all three trailing arguments, and the returned
			// item is kept for the restore step.
			SSApp.HelperClient.QuarantineMoveFile(file, orifile, orifile, orifile, (ixvaZo.QuarantineItem quarantineItem, Foundation.NSError error) =>
			{
				Console.WriteLine(error);
				qItem = quarantineItem;
				waitdone.Set();
			});

			waitdone.WaitOne();

			SSApp.HelperClient.QuarantineGetItems((items, error) =>
			{
				Console.WriteLine(error);
				foreach (var item in items)
				{ Console.WriteLine(String.Format("qitem: {0}, {1}, {2}", item.Id, item.OriginalPath, item.QuarantineTime.ToDateTime(DateTimeKind.Utc))); }
				waitdone.Set();
			});

			waitdone.WaitOne();

			SSApp.HelperClient.QuarantineRestoreItem(qItem, (error) =>
			{
				Console.WriteLine(error);
				waitdone.Set();
			});

			waitdone.WaitOne();

			// qItem is overwritten, so the delete below targets this second quarantine entry.
			SSApp.HelperClient.QuarantineMoveFile(file, orifile, orifile, orifile, (ixvaZo.QuarantineItem quarantineItem, Foundation.NSError error) =>
			{
				Console.WriteLine(error);
				qItem = quarantineItem;
				waitdone.Set();
			});

			waitdone.WaitOne();

			SSApp.HelperClient.QuarantineDeleteItem(qItem, (error) =>
			{
				Console.WriteLine(error);
				waitdone.Set();
			});

			waitdone.WaitOne();

			SSApp.HelperClient.QuarantineGetItems((items, error) =>
			{
				Console.WriteLine(error);
				foreach (var item in items)
				{ Console.WriteLine(String.Format("qitem: {0}, {1}, {2}", item.Id, item.OriginalPath, item.QuarantineTime.ToDateTime(DateTimeKind.Utc))); }
				waitdone.Set();
			});

			waitdone.WaitOne();
		}
	}
}
