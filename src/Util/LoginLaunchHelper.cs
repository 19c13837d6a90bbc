using System;
using System.Linq;
using System.Runtime.InteropServices;

using Foundation;
using CoreFoundation;
using AppKit;

using Utilizr;
using Utilizr.Logging;

namespace Util
{
	public static class LoginLaunchHelper
	{		
		/// <summary>
		/// This must match the helper app's bundle identifier, or neither the login item nor the
		/// running-app check will find it.
		/// </summary>
		private const string HELPER_BUNDLE_ID = "com.pelsarex.ss.LaunchHelper";
		private const string HELPER_APP_KILL_NOTIFICATION = "com.pelsarex.ss.LaunchHelper/KILL";

		/// <summary>
		/// Sets the helper app to launch (or don't) after login
		/// </summary>
		/// <value><c>true</c> if start at login; otherwise, <c>false</c>.</value>
		public static bool StartAtLogin
		{
			get
			{
				// Checks for a launchd job whose label is the helper's bundle ID. A non-null
				// dictionary means the job is registered.
				var domain = new CFString("kSMDomainUserLaunchd");
				var label = new CFString(HELPER_BUNDLE_ID);
				var dict = SMJobCopyDictionary(domain.Handle, label.Handle);
				return dict != IntPtr.Zero;
			}
			set
			{
				var helperId = new CFString(HELPER_BUNDLE_ID);
				// Failure is only logged. The getter reports the real state afterwards.
				bool ret = SMLoginItemSetEnabled(helperId.Handle, value);
				if (!ret)
				{
					Log.Error("launch_helper", string.Format("Setting {0} login item to {1} Failed", HELPER_BUNDLE_ID, value ? "Enabled" : "Disabled"));
				}
			}
		}

		/// <summary>
		/// Launched from inside of our helper app. Also checks for setting syncronisation with helper app. This should be called on app startup
		/// </summary>
		public static bool LaunchingFromLogin()
		{
			//check for previous setting for starting at login
			if (Loadable<SharedDesktop.Settings>.Instance.RunAtStartup)
			{
				// Re-registers the login item from saved settings on every start, keeping it in
				// step with the helper. A false setting is never pushed here.
				StartAtLogin = true;
			}

			//see if this opened from previously launched helper app.
			bool fromHelper = false;
			var runningApps = NSWorkspace.SharedWorkspace.RunningApplications;
			if (runningApps != null)
			{
				foreach (var running in runningApps)
				{
					if (running.BundleIdentifier == HELPER_BUNDLE_ID)
					{
						fromHelper = true;
						break;
					}
				}
			}

			//Whether it was launched from helper app or not, we kill it as its job is complete		
			NSDistributedNotificationCenter dc = NSDistributedNotificationCenter.DefaultCenter as NSDistributedNotificationCenter;
			// The kill notification is always posted, whether or not the helper was found running.
			dc.PostNotificationName(HELPER_APP_KILL_NOTIFICATION, new NSString(HELPER_BUNDLE_ID));

			//tell gui app main if it was opened from login
			return fromHelper;
		}

		#region Native Login Plist Functions

		[DllImport("/System/Library/Frameworks/ServiceManagement.framework/ServiceManagement", EntryPoint = "SMLoginItemSetEnabled")]
		static extern bool SMLoginItemSetEnabled(IntPtr aId, bool aEnabled);

		[DllImport("/System/Library/Frameworks/ServiceManagement.framework/ServiceManagement", EntryPoint = "SMJobCopyDictionary")]
		static extern IntPtr SMJobCopyDictionary(IntPtr aDomain, IntPtr aId);

		#endregion
	}
}
