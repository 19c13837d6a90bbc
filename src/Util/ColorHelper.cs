/*
 * Holds the app's shared colour palette. Each colour is parsed once, at type initialisation, from
 * a six-digit hex string through the FromHex extension on NSColor, at full opacity.
 */
using AppKit;

namespace Util
{
	public static class ColorHelper
	{
		/// <summary>
		/// Being static readonly, the same NSColor instances are reused wherever they are
		/// referenced.
		/// </summary>
		public static readonly NSColor GREEN_COLOR = NSColor.Clear.FromHex("#23cb7e");
		public static readonly NSColor YELLOW_COLOR = NSColor.Clear.FromHex("#fdd214");
		public static readonly NSColor AMBER_COLOR = NSColor.Clear.FromHex("#fd992d");
		public static readonly NSColor RED_COLOR = NSColor.Clear.FromHex("#ed5565");
		public static readonly NSColor BLUE_COLOR = NSColor.Clear.FromHex("#29c3f6");
		public static readonly NSColor DIVIDER_COLOR = NSColor.Clear.FromHex("#e6e6e6");
		public static readonly NSColor DARK_GREY_TEXT_COLOR = NSColor.Clear.FromHex("#333333");
		public static readonly NSColor GREY_TEXT_COLOR = NSColor.Clear.FromHex("#707070");
		public static readonly NSColor DISABLED_CONTROL_COLOR = NSColor.Clear.FromHex("#b9b9b9");
	}
}
