// Stand-in for the macOS CoreGraphics framework (Xamarin.Mac binding): plain geometry values.
using System;

namespace CoreGraphics
{
	[Serializable]
	public struct CGPoint : IEquatable<CGPoint>
	{
		public nfloat X;
		public nfloat Y;

		public static readonly CGPoint Empty;

		public CGPoint (nfloat x, nfloat y)
		{
			X = x;
			Y = y;
		}

		public CGPoint (double x, double y)
		{
			X = (nfloat) x;
			Y = (nfloat) y;
		}

		public CGPoint (float x, float y)
		{
			X = x;
			Y = y;
		}

		public static bool operator == (CGPoint l, CGPoint r) => l.X == r.X && l.Y == r.Y;
		public static bool operator != (CGPoint l, CGPoint r) => !(l == r);

		public bool Equals (CGPoint other) => this == other;
		public override bool Equals (object obj) => obj is CGPoint p && this == p;
		public override int GetHashCode () => HashCode.Combine (X, Y);
		public override string ToString () => "{X=" + X + ", Y=" + Y + "}";
	}

	[Serializable]
	public struct CGSize : IEquatable<CGSize>
	{
		public nfloat Width;
		public nfloat Height;

		public static readonly CGSize Empty;

		public CGSize (nfloat width, nfloat height)
		{
			Width = width;
			Height = height;
		}

		public CGSize (double width, double height)
		{
			Width = (nfloat) width;
			Height = (nfloat) height;
		}

		public CGSize (float width, float height)
		{
			Width = width;
			Height = height;
		}

		public static bool operator == (CGSize l, CGSize r) => l.Width == r.Width && l.Height == r.Height;
		public static bool operator != (CGSize l, CGSize r) => !(l == r);

		public bool Equals (CGSize other) => this == other;
		public override bool Equals (object obj) => obj is CGSize s && this == s;
		public override int GetHashCode () => HashCode.Combine (Width, Height);
		public override string ToString () => "{Width=" + Width + ", Height=" + Height + "}";
	}

	[Serializable]
	public struct CGRect : IEquatable<CGRect>
	{
		nfloat x, y, width, height;

		public static readonly CGRect Empty;

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public CGRect (double x, double y, double width, double height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height)
		{
		}

		public CGRect (float x, float y, float width, float height) : this ((nfloat) x, (nfloat) y, (nfloat) width, (nfloat) height)
		{
		}

		public CGRect (CGPoint location, CGSize size) : this (location.X, location.Y, size.Width, size.Height)
		{
		}

		public nfloat X { get => x; set => x = value; }
		public nfloat Y { get => y; set => y = value; }
		public nfloat Width { get => width; set => width = value; }
		public nfloat Height { get => height; set => height = value; }
		public nfloat Left => x;
		public nfloat Top => y;
		public nfloat Right => x + width;
		public nfloat Bottom => y + height;

		public CGPoint Location {
			get => new CGPoint (x, y);
			set { x = value.X; y = value.Y; }
		}

		public CGSize Size {
			get => new CGSize (width, height);
			set { width = value.Width; height = value.Height; }
		}

		public nfloat GetMidX () => x + width / 2;
		/// <summary>
		/// GetMaxX and GetMaxY add a negative width or height as it stands, so X=10, Width=-4 gives
		/// 6, whereas CoreGraphics standardizes the rectangle first and would give 10.
		/// </summary>
		public nfloat GetMaxX () => x + width;
		public nfloat GetMinY () => y;
		public nfloat GetMidY () => y + height / 2;
		public nfloat GetMaxY () => y + height;

		public bool Contains (CGPoint pt) => pt.X >= x && pt.X < x + width && pt.Y >= y && pt.Y < y + height;

		public void Inflate (nfloat dx, nfloat dy)
		{
			x -= dx;
			y -= dy;
			width += dx * 2;
			height += dy * 2;
		}

		public static CGRect Inflate (CGRect rect, nfloat dx, nfloat dy)
		{
			rect.Inflate (dx, dy);
			return rect;
		}

		/// <summary>
		/// Inset here keeps a negative result, so a width of 4 inset by 3 gives width -2, whereas
		/// CoreGraphics returns a null rectangle when the width or height would go negative.
		/// </summary>
		public CGRect Inset (nfloat dx, nfloat dy) => new CGRect (x + dx, y + dy, width - dx * 2, height - dy * 2);

		public static bool operator == (CGRect l, CGRect r) => l.x == r.x && l.y == r.y && l.width == r.width && l.height == r.height;
		public static bool operator != (CGRect l, CGRect r) => !(l == r);

		public bool Equals (CGRect other) => this == other;
		public override bool Equals (object obj) => obj is CGRect r && this == r;
		public override int GetHashCode () => HashCode.Combine (x, y, width, height);
		public override string ToString () => "{X=" + x + ",Y=" + y + ",Width=" + width + ",Height=" + height + "}";
	}
}
