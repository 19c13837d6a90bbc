using Foundation;

namespace Util
{
	/// <summary>
	/// Checks the running macOS version: Yosemite is 10.10, El Capitan 10.11.
	/// </summary>
	public static class VersionHelper
	{
		public static bool IsYosemiteOrHigher ()
		{
			return NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion (new NSOperatingSystemVersion (10, 10, 0));
		}

		public static bool IsElCapitanOrHigher ()
		{
			return NSProcessInfo.ProcessInfo.IsOperatingSystemAtLeastVersion (new NSOperatingSystemVersion (10, 11, 0));
		}
	}
}
