// Stands in for the maker's Utilizr library: facts about the operating system (any non-Windows host counts as the Mac, which this program's host stands in for).
using System;

namespace Utilizr.Info
{
	public static class Platform
	{
		public static bool IsWindows {
			get { return OperatingSystem.IsWindows(); }
		}

		public static bool IsMac {
			get { return !IsWindows; }
		}

		public static bool IsVistaAndHigher {
			get { return IsWindows && Environment.OSVersion.Version.Major >= 6; }
		}

		public static bool Is64BitOS {
			get { return Environment.Is64BitOperatingSystem; }
		}

		public static Version OSVersion {
			get { return Environment.OSVersion.Version; }
		}
	}
}
