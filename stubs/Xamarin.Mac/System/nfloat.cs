// Stand-in for the Xamarin.Mac classic `nfloat` (System namespace): a double-sized floating value.
#pragma warning disable CS8981

namespace System
{
	[Serializable]
	public readonly struct nfloat : IComparable, IComparable<nfloat>, IEquatable<nfloat>, IFormattable
	{
		readonly double v;

		public nfloat (float v)
		{
			this.v = v;
		}

		public nfloat (double v)
		{
			this.v = v;
		}

		public static readonly nfloat MaxValue = new nfloat (double.MaxValue);
		public static readonly nfloat MinValue = new nfloat (double.MinValue);
		public static readonly nfloat NaN = new nfloat (double.NaN);

		public static bool IsNaN (nfloat f) => double.IsNaN (f.v);

		public static implicit operator nfloat (sbyte v) => new nfloat ((double) v);
		public static implicit operator nfloat (byte v) => new nfloat ((double) v);
		public static implicit operator nfloat (short v) => new nfloat ((double) v);
		public static implicit operator nfloat (ushort v) => new nfloat ((double) v);
		public static implicit operator nfloat (int v) => new nfloat ((double) v);
		public static implicit operator nfloat (uint v) => new nfloat ((double) v);
		public static implicit operator nfloat (long v) => new nfloat ((double) v);
		public static implicit operator nfloat (ulong v) => new nfloat ((double) v);
		public static implicit operator nfloat (float v) => new nfloat (v);
		public static explicit operator nfloat (double v) => new nfloat (v);
		public static explicit operator nfloat (decimal v) => new nfloat ((double) v);
		public static explicit operator nfloat (IntPtr v) => new nfloat ((double) (long) v);

		public static implicit operator double (nfloat v) => v.v;
		public static explicit operator float (nfloat v) => (float) v.v;
		public static explicit operator int (nfloat v) => (int) v.v;
		public static explicit operator uint (nfloat v) => (uint) v.v;
		public static explicit operator long (nfloat v) => (long) v.v;
		public static explicit operator ulong (nfloat v) => (ulong) v.v;
		public static explicit operator short (nfloat v) => (short) v.v;
		public static explicit operator byte (nfloat v) => (byte) v.v;
		public static explicit operator decimal (nfloat v) => (decimal) v.v;
		public static explicit operator IntPtr (nfloat v) => (IntPtr) (long) v.v;

		public static nfloat operator + (nfloat v) => v;
		public static nfloat operator - (nfloat v) => new nfloat (-v.v);
		public static nfloat operator ++ (nfloat v) => new nfloat (v.v + 1);
		public static nfloat operator -- (nfloat v) => new nfloat (v.v - 1);
		public static nfloat operator + (nfloat l, nfloat r) => new nfloat (l.v + r.v);
		public static nfloat operator - (nfloat l, nfloat r) => new nfloat (l.v - r.v);
		public static nfloat operator * (nfloat l, nfloat r) => new nfloat (l.v * r.v);
		public static nfloat operator / (nfloat l, nfloat r) => new nfloat (l.v / r.v);
		public static nfloat operator % (nfloat l, nfloat r) => new nfloat (l.v % r.v);
		public static bool operator == (nfloat l, nfloat r) => l.v == r.v;
		public static bool operator != (nfloat l, nfloat r) => l.v != r.v;
		public static bool operator < (nfloat l, nfloat r) => l.v < r.v;
		public static bool operator > (nfloat l, nfloat r) => l.v > r.v;
		public static bool operator <= (nfloat l, nfloat r) => l.v <= r.v;
		public static bool operator >= (nfloat l, nfloat r) => l.v >= r.v;

		public int CompareTo (nfloat other) => v.CompareTo (other.v);
		/// <summary>
		/// Any object that is not an nfloat, null included, compares as greater here, whereas the
		/// library's nfloat throws ArgumentException for a non-null object of another type.
		/// </summary>
		public int CompareTo (object obj) => obj is nfloat f ? v.CompareTo (f.v) : 1;
		public bool Equals (nfloat other) => v.Equals (other.v);
		public override bool Equals (object obj) => obj is nfloat f && v.Equals (f.v);
		public override int GetHashCode () => v.GetHashCode ();
		public override string ToString () => v.ToString ();
		public string ToString (string format) => v.ToString (format);
		public string ToString (IFormatProvider provider) => v.ToString (provider);
		public string ToString (string format, IFormatProvider provider) => v.ToString (format, provider);
	}
}
