using System;
using System.IO;
using System.Runtime.CompilerServices;
using Engine.Mac;
using SharedDesktop.Brand;

namespace GUI.Mac.Tests
{
	// Starts the API stand-in (stubs/ApiServer) once per test run, before any test, on a free
	// 127.0.0.1 port and points the brand's ApiServiceUrl and the SDK download at it, so SSApp.AppState talks to it
	// whichever test makes it first. The server names live version 0.0.1, so update checks find
	// nothing newer, and beta version 9.9.9, whose archive holds one file named UpdateFile.
	static class TestApi
	{
		public static ApiServer.Server Server { get; private set; }
		public static readonly string UpdateFile = "update-" + Guid.NewGuid ().ToString ("N") + ".txt";

		[ModuleInitializer]
		internal static void Init ()
		{
			var update = Directory.CreateTempSubdirectory ("guimac-update-");
			File.WriteAllText (Path.Combine (update.FullName, UpdateFile), "9.9.9");
			Server = ApiServer.Server.Start (0, "live=0.0.1,beta=9.9.9:" + update.FullName);
			update.Delete (true);
			Config.Instance.ApiServiceUrl = Server.Url;
			AviraSDK.SDK_URL_MAC_ZIP = Server.SdkUrl;
		}

		public static string NewEmail ()
		{
			return "user-" + Guid.NewGuid ().ToString ("N") + "@example.com";
		}
	}
}
