// Stands in for the maker's Utilizr library: conversion extension methods, in namespace System as their callers reach them with no using of their own.
using Utilizr.Conversion;

namespace System
{
	public static class ConversionExtensions
	{
		static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static string ToBytesString(this long bytes, int decimalPlaces = 1, bool fixedDecimals = true)
		{
			return ByteConverter.ToBytesString(bytes, decimalPlaces, fixedDecimals);
		}

		// Seconds since 1970-01-01 UTC; kind: what the DateTime holds when its own Kind is unspecified.
		public static int ToUnixTimestamp(this DateTime time, DateTimeKind kind = DateTimeKind.Utc)
		{
			if (time.Kind == DateTimeKind.Unspecified)
				time = DateTime.SpecifyKind(time, kind);
			return (int)(time.ToUniversalTime() - EPOCH).TotalSeconds;
		}

		// kind: Utc or Local, the kind of the DateTime returned.
		public static DateTime ToDateTime(this long timestamp, DateTimeKind kind = DateTimeKind.Utc)
		{
			var time = EPOCH.AddSeconds(timestamp);
			return kind == DateTimeKind.Local ? time.ToLocalTime() : time;
		}

		public static DateTime ToDateTime(this int timestamp, DateTimeKind kind = DateTimeKind.Utc)
		{
			return ((long)timestamp).ToDateTime(kind);
		}
	}
}
