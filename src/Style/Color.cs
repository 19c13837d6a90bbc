/*
 * Holds an immutable colour value that converts to and from NSColor and CGColor. It compares by
 * component rather than by reference, with hashing to match.
 */
using System;
using AppKit;
using CoreGraphics;
using Util;

namespace Style
{
	/// <summary>
	/// RGBA colour with components from 0 to 1. Two colours are equal when all four components are.
	/// </summary>
	public class Color
	{
		readonly nfloat _red, _green, _blue, _alpha;

		/// <summary>
		/// Private, so colours come only from White, Black, ParseHex and FromNSColor.
		/// </summary>
		Color (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			_red = red;
			_green = green;
			_blue = blue;
			_alpha = alpha;
		}

		public static Color White {
			// Each read builds a new instance; compare with == or Equals, not by reference.
			get { return new Color (1, 1, 1, 1); }
		}

		public static Color Black {
			get { return new Color (0, 0, 0, 1); }
		}

		/// <summary>
		/// Same forms as NSColorExtensions.FromHex, e.g. "#ecebeb".
		/// </summary>
		public static Color ParseHex (string hex)
		{
			return FromNSColor (NSColor.Clear.FromHex (hex));
		}

		public static Color FromNSColor (NSColor color)
		{
			// The colour is converted to device RGB first, so that the red, green and blue
			// components can be read.
			var rgb = color.UsingColorSpace (NSColorSpace.DeviceRGB);
			return new Color (rgb.RedComponent, rgb.GreenComponent, rgb.BlueComponent, rgb.AlphaComponent);
		}

		public NSColor ToNSColor ()
		{
			return NSColor.FromDeviceRgba (_red, _green, _blue, _alpha);
		}

		public CGColor ToCGColor ()
		{
			return ToNSColor ().CGColor;
		}

		public override bool Equals (object obj)
		{
			var other = obj as Color;
			// Components are compared exactly, so colours that differ only by rounding are
			// unequal.
			return other != null && _red == other._red && _green == other._green && _blue == other._blue && _alpha == other._alpha;
		}

		public override int GetHashCode ()
		{
			// The multiplications bind tighter than ^, so this is r ^ g*31 ^ b*961 ^ a, and
			// swapping green and blue changes the hash.
			return _red.GetHashCode () ^ _green.GetHashCode () * 31 ^ _blue.GetHashCode () * 961 ^ _alpha.GetHashCode ();
		}

		public static bool operator == (Color a, Color b)
		{
			// Two nulls are equal, a null and a colour are not, and otherwise Equals decides.
			return ReferenceEquals (a, null) ? ReferenceEquals (b, null) : a.Equals (b);
		}

		public static bool operator != (Color a, Color b)
		{
			return !(a == b);
		}
	}
}
