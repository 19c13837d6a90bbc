/*
 * Configures crash reporting, branding and the SDK download URL, loads native libraries,
 * initializes AppKit and installs the helper tool, storing the result in InstalledHelper for
 * AppDelegate. With --relaunch it starts a shell that kills this process and reopens the app one
 * second later, then exits instead of running the event loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Threading;
using AppKit;
using Engine.Mac;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using SharedDesktop.Brand;
using CyleRia.User;
using Utilizr;
using Utilizr.Hardware;
using Utilizr.Info;

namespace GUI.Mac
{
	static class MainClass
	{
		/// <summary>
		/// Set once in Main before the run loop starts. AppDelegate reads it to choose between the
		/// main window and the helper prompt.
		/// </summary>
		static public bool InstalledHelper = false;

		static void Main (string[] args)
		{
			RaygunClient.Attach ("RAYGUN_API_KEY_PLACEHOLDER");
			RaygunClient.Current.ApplicationVersion = SSApp.VERSION_STRING + ".m";
			RaygunClient.Current.SendingMessage += RaygunClient_Current_SendingMessage;
			AppInfo.AppName = Config.Instance.BrandName;
			if (!StringEx.IsNullOrEmpty (Config.Instance.SdkUrl))
				AviraSDK.SDK_URL_MAC_ZIP = Config.Instance.SdkUrl;
			NativeLibLoader.LoadLibs ();

			NSApplication.Init ();

			InstalledHelper = Setup.InstallSSHelperTool ();

			if (args.Contains ("--relaunch")) {
				Console.WriteLine (Assembly.GetExecutingAssembly ().Location);
				// Appending "./../../" to AppDirectory climbs two directory levels, and the
				// trailing slash is trimmed before the path is handed to open.
				var path = Path.GetFullPath (AppInfo.AppDirectory + "./../../").TrimEnd ('/');
				int pid = Process.GetCurrentProcess ().Id;
				Shell.Exec ("/bin/sh", "-c", string.Format ("'kill {0}; sleep 1; open \"{1}\"'", pid, path));
				Environment.Exit (0);
			}

			NSApplication.Main (args);
		}

		/// <summary>
		/// Attaches user identity and account details to each crash report. Each block swallows its
		/// own exceptions, so a failing lookup only drops that part and whatever was gathered is
		/// still attached.
		/// </summary>
		static void RaygunClient_Current_SendingMessage (object sender, RaygunSendingMessageEventArgs e)
		{
			var data = new Dictionary<string, object> ();
			try {
				e.Message.Details.User = new RaygunIdentifierMessage (Details.Instance.EmailAddress) {
					IsAnonymous = StringEx.IsNullOrEmpty (Details.Instance.EmailAddress),
					FullName = Details.Instance.Name,
					UUID = UniqueID.GenerateUniqueHardwareID ()
				};
			} catch (Exception) {
			}

			try {
				data ["PlanName"] = Account.Instance.PlanName;
				data ["PlanExpiry"] = Account.Instance.PlanExpires;
				data ["OS"] = Environment.OSVersion.ToString ();
				data ["Bitness"] = Platform.Is64BitOS ? "64" : "32";
				data ["Locale"] = Thread.CurrentThread.CurrentCulture.IetfLanguageTag;
				data ["Brand"] = Config.Instance.BrandName;
			} catch (Exception) {
			}

			e.Message.Details.UserCustomData = data;
		}
	}
}
