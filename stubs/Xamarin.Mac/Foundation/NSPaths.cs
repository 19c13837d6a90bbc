// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): search paths and bundle paths follow
// $HOME (read on each call) and the program folder; the file manager works on the real file system.
using System;
using System.Collections.Generic;
using System.IO;

namespace Foundation
{
	public enum NSSearchPathDirectory : ulong
	{
		ApplicationDirectory = 1,
		LibraryDirectory = 5,
		DocumentDirectory = 9,
		DesktopDirectory = 12,
		CachesDirectory = 13,
		ApplicationSupportDirectory = 14,
		DownloadsDirectory = 15,
		PreferencePanesDirectory = 22,
		TrashDirectory = 102,
	}

	[Flags]
	public enum NSSearchPathDomain : ulong
	{
		None = 0,
		User = 1 << 0,
		Local = 1 << 1,
		Network = 1 << 2,
		System = 1 << 3,
		All = 0x0ffff,
	}

	public static class NSSearchPath
	{
		static string Home => Environment.GetEnvironmentVariable ("HOME") ?? Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);

		static string UserRelative (NSSearchPathDirectory directory)
		{
			switch (directory) {
			case NSSearchPathDirectory.ApplicationDirectory: return "Applications";
			case NSSearchPathDirectory.LibraryDirectory: return "Library";
			case NSSearchPathDirectory.DocumentDirectory: return "Documents";
			case NSSearchPathDirectory.DesktopDirectory: return "Desktop";
			case NSSearchPathDirectory.CachesDirectory: return "Library/Caches";
			case NSSearchPathDirectory.ApplicationSupportDirectory: return "Library/Application Support";
			case NSSearchPathDirectory.DownloadsDirectory: return "Downloads";
			case NSSearchPathDirectory.PreferencePanesDirectory: return "Library/PreferencePanes";
			case NSSearchPathDirectory.TrashDirectory: return ".Trash";
			default: return null;
			}
		}

		static string SharedRelative (NSSearchPathDirectory directory)
		{
			switch (directory) {
			case NSSearchPathDirectory.ApplicationDirectory: return "Applications";
			case NSSearchPathDirectory.LibraryDirectory: return "Library";
			case NSSearchPathDirectory.CachesDirectory: return "Library/Caches";
			case NSSearchPathDirectory.ApplicationSupportDirectory: return "Library/Application Support";
			case NSSearchPathDirectory.PreferencePanesDirectory: return "Library/PreferencePanes";
			default: return null;
			}
		}

		public static string [] GetDirectories (NSSearchPathDirectory directory, NSSearchPathDomain domainMask, bool expandTilde = true)
		{
			var result = new List<string> ();
			if ((domainMask & NSSearchPathDomain.User) != 0 && UserRelative (directory) is string u)
				result.Add ((expandTilde ? Home : "~") + "/" + u);
			if ((domainMask & NSSearchPathDomain.Local) != 0 && SharedRelative (directory) is string l)
				result.Add ("/" + l);
			if ((domainMask & NSSearchPathDomain.Network) != 0 && SharedRelative (directory) is string n)
				result.Add ("/Network/" + n);
			if ((domainMask & NSSearchPathDomain.System) != 0 && directory != NSSearchPathDirectory.ApplicationSupportDirectory && SharedRelative (directory) is string s)
				result.Add ("/System/" + s);
			return result.ToArray ();
		}
	}

	[Register ("NSBundle", true)]
	public class NSBundle : NSObject
	{
		NSBundle (string path)
		{
			BundlePath = path;
		}

		/// <summary>
		/// This is the program folder, not an .app bundle path as Foundation gives, and
		/// BundleIdentifier stays null until set, where Foundation reads it from the bundle's
		/// Info.plist.
		/// </summary>
		public static NSBundle MainBundle { get; } = new NSBundle (AppContext.BaseDirectory.TrimEnd ('/'));

		public string BundlePath { get; }
		public string BundleIdentifier { get; set; }
	}

	public enum NSFileType
	{
		Directory,
		Regular,
		SymbolicLink,
	}

	public class NSFileAttributes
	{
		public NSFileType? Type { get; set; }
	}

	[Register ("NSFileManager", true)]
	public class NSFileManager : NSObject
	{
		public static NSFileManager DefaultManager { get; } = new NSFileManager ();

		public NSFileAttributes GetAttributes (string path)
		{
			FileSystemInfo info = new FileInfo (path);
			if (!info.Exists && info.LinkTarget == null) {
				info = new DirectoryInfo (path);
				if (!info.Exists && info.LinkTarget == null)
					return null;
			}
			return new NSFileAttributes {
				Type = info.LinkTarget != null ? NSFileType.SymbolicLink : info is DirectoryInfo ? NSFileType.Directory : NSFileType.Regular,
			};
		}
	}

	public struct NSOperatingSystemVersion
	{
		public nint Major;
		public nint Minor;
		public nint PatchVersion;

		public NSOperatingSystemVersion (nint major, nint minor, nint patchVersion)
		{
			Major = major;
			Minor = minor;
			PatchVersion = patchVersion;
		}
	}

	[Register ("NSProcessInfo", true)]
	public class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo ();

		/// <summary>
		/// This is fixed at 10.13.0 and settable here, so IsOperatingSystemAtLeastVersion answers
		/// for that version, unlike Foundation, which reports the running system's version.
		/// </summary>
		public NSOperatingSystemVersion OperatingSystemVersion { get; set; } = new NSOperatingSystemVersion (10, 13, 0);

		public bool IsOperatingSystemAtLeastVersion (NSOperatingSystemVersion version)
		{
			var v = OperatingSystemVersion;
			if (v.Major != version.Major)
				return v.Major > version.Major;
			if (v.Minor != version.Minor)
				return v.Minor > version.Minor;
			return v.PatchVersion >= version.PatchVersion;
		}
	}
}
