using System;
using System.Runtime.CompilerServices;
using Engine.Mac;
using SharedDesktop.Brand;

namespace GUI.Mac.Tests
{
	// Starts the API stand-in (stubs/ApiServer) once per test run, before any test, on a free
	// 127.0.0.1 port and points the brand's ApiServiceUrl and the SDK download at it, so SSApp.AppState talks to it
	// whichever test makes it first. The server names live version 0.0.1, so update checks find
	// nothing newer.
	static class TestApi
	{
		public static ApiServer.Server Server { get; private set; }

		[ModuleInitializer]
		internal static void Init ()
		{
			Server = ApiServer.Server.Start (0, "live=0.0.1");
			Config.Instance.ApiServiceUrl = Server.Url;
			AviraSDK.SDK_URL_MAC_ZIP = Server.SdkUrl;
		}

		public static string NewEmail ()
		{
			return "user-" + Guid.NewGuid ().ToString ("N") + "@example.com";
		}
	}
}
