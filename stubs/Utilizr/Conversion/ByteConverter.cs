// Stands in for the maker's Utilizr library: byte counts as text ("1.5 MB", 1024 to the unit).
using System;

namespace Utilizr.Conversion
{
	public static class ByteConverter
	{
		static readonly string[] UNITS = { "B", "KB", "MB", "GB", "TB", "PB" };

		// fixedDecimals: keep trailing zeros ("1.50 MB") rather than trimming them ("1.5 MB").
		public static string ToBytesString(long bytes, int decimalPlaces = 1, bool fixedDecimals = true)
		{
			double value = bytes;
			int unit = 0;
			while (Math.Abs(value) >= 1024 && unit < UNITS.Length - 1) {
				value /= 1024;
				unit++;
			}
			string format = unit == 0 ? "0" : "0." + new string(fixedDecimals ? '0' : '#', decimalPlaces);
			return value.ToString(format) + " " + UNITS[unit];
		}
	}
}
