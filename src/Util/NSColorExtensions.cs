/*
 * Turns a colour string into an NSColor. It accepts five exact colour names, or hex in three-digit
 * RGB, six-digit RRGGBB or eight-digit AARRGGBB form, with an optional alpha for the shorter
 * forms.
 */
using System;
using AppKit;

namespace Util
{
	public static class NSColorExtensions
	{
        public static NSColor FromHex(this NSColor color, string hexValue, float alpha = 1)
        {
            // Names are compared exactly and case-sensitively, so "white" goes on to hex parsing
            // and, having five characters, returns black.
            if (hexValue == "White")
            {
                return NSColor.White;
            }

            if (hexValue == "Black")
            {
                return NSColor.Black;
            }

            if (hexValue == "Blue")
            {
                return NSColor.Blue;
            }

            if (hexValue == "Green")
            {
                return NSColor.Green;
            }

            if (hexValue == "Red")
            {
                return NSColor.Red;
            }

            // Every '#' is removed, not only a leading one.
            var colorString = hexValue.Replace("#", "");

            // The alpha argument is clamped into the range 0 to 1 before use.
            if (alpha > 1.0f)
            {
                alpha = 1.0f;
            }
            else if (alpha < 0.0f)
            {
                alpha = 0.0f;
            }

            float red, green, blue;

            switch (colorString.Length)
            {
                case 3: // #RGB
                    {
                        // Each digit is doubled before parsing, so "#f80" becomes ff, 88 and 00,
                        // giving red 1.0, green about 0.533 and blue 0.0. Characters that are not
                        // hex digits make Convert.ToInt32 throw a FormatException.
                        red = Convert.ToInt32(string.Format("{0}{0}", colorString.Substring(0, 1)), 16) / 255f;
                        green = Convert.ToInt32(string.Format("{0}{0}", colorString.Substring(1, 1)), 16) / 255f;
                        blue = Convert.ToInt32(string.Format("{0}{0}", colorString.Substring(2, 1)), 16) / 255f;
                        return NSColor.FromDeviceRgba(red, green, blue, alpha);
                    }
                case 6: // #RRGGBB
                    {
                        red = Convert.ToInt32(colorString.Substring(0, 2), 16) / 255f;
                        green = Convert.ToInt32(colorString.Substring(2, 2), 16) / 255f;
                        blue = Convert.ToInt32(colorString.Substring(4, 2), 16) / 255f;
                        return NSColor.FromDeviceRgba(red, green, blue, alpha);
                    }
                case 8: // AARRGGBB
                    {
                        // The leading pair is alpha and replaces the alpha argument, so "80ff0000"
                        // gives red at about 0.502 opacity.
                        alpha = Convert.ToInt32(colorString.Substring(0, 2), 16) / 255f;
                        red = Convert.ToInt32(colorString.Substring(2, 2), 16) / 255f;
                        green = Convert.ToInt32(colorString.Substring(4, 2), 16) / 255f;
                        blue = Convert.ToInt32(colorString.Substring(6, 2), 16) / 255f;
                        return NSColor.FromDeviceRgba(red, green, blue, alpha);
                    }
                default:
                    {
                        // Any other length yields black rather than an error.
                        return NSColor.Black;
                    }
            }
        }
    }
}
