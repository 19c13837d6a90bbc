using System;
using System.IO;
using System.Runtime.CompilerServices;
using SharedDesktop.Brand;
using Utilizr.Info;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace GUI.Mac.Tests
{
	// Every test runs with HOME set to a folder that this test run made and deletes at the end,
	// so nothing under the real home folder is read or touched.
	static class TestHome
	{
		public static readonly string Dir = Path.Combine (Path.GetTempPath (), "guimac-tests-" + Guid.NewGuid ().ToString ("N"));

		[ModuleInitializer]
		internal static void Init ()
		{
			Directory.CreateDirectory (Dir);
			Environment.SetEnvironmentVariable ("HOME", Dir);
			// The program's folders are named after the brand, as MainClass.Main names them.
			AppInfo.AppName = Config.Instance.BrandName;
			AppDomain.CurrentDomain.ProcessExit += (s, e) => {
				try { Directory.Delete (Dir, true); } catch (Exception) { }
			};
		}
	}
}
