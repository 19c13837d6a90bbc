// Stands in for the maker's Utilizr library: string helpers.
using System;

namespace Utilizr
{
	public static class StringEx
	{
		public static bool IsNullOrEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		public static bool IsNotNullOrEmpty(this string value)
		{
			return !string.IsNullOrEmpty(value);
		}

		public static string GetFirstName(this string fullName)
		{
			return fullName?.Trim().Split(' ')[0];
		}

		// "2" reads as 2.0, since Version needs at least two parts.
		public static Version ToVersion(this string value)
		{
			return Version.Parse(value.Contains(".") ? value : value + ".0");
		}
	}
}
