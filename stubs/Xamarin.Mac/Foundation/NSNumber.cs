// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
using System;
using System.Collections.Generic;

namespace Foundation
{
	[Register ("NSNumber", true)]
	public class NSNumber : NSObject
	{
		/// <summary>
		/// Every value is held as a double, so FromInt64 with a magnitude above 2^53 loses its low
		/// digits, unlike Foundation's NSNumber, which keeps 64-bit integers exact.
		/// </summary>
		readonly double value;

		public NSNumber (double value)
		{
			this.value = value;
		}

		public static NSNumber FromFloat (float value) => new NSNumber (value);
		public static NSNumber FromDouble (double value) => new NSNumber (value);
		public static NSNumber FromNFloat (nfloat value) => new NSNumber (value);
		public static NSNumber FromInt64 (long value) => new NSNumber (value);
		public static NSNumber FromBoolean (bool value) => new NSNumber (value ? 1 : 0);

		public override bool Equals (NSObject obj) => obj is NSNumber n && n.value == value;
		public override bool Equals (object obj) => obj is NSNumber n && n.value == value;
		public override int GetHashCode () => value.GetHashCode ();
		public override string Description => value.ToString (System.Globalization.CultureInfo.InvariantCulture);
	}

	[Register ("NSIndexSet", true)]
	public class NSIndexSet : NSObject
	{
		readonly SortedSet<nuint> indexes = new SortedSet<nuint> ();

		public NSIndexSet ()
		{
		}

		public NSIndexSet (nuint value)
		{
			indexes.Add (value);
		}

		public NSIndexSet (int value) : this ((nuint) value)
		{
		}

		public static NSIndexSet FromNSRange (NSRange indexRange)
		{
			var set = new NSIndexSet ();
			for (nint i = 0; i < indexRange.Length; i++)
				set.indexes.Add ((nuint) (indexRange.Location + i));
			return set;
		}

		public static NSIndexSet FromArray (int [] items)
		{
			var set = new NSIndexSet ();
			foreach (var i in items)
				set.indexes.Add ((nuint) i);
			return set;
		}

		public nuint Count => (nuint) indexes.Count;
		public bool Contains (nuint index) => indexes.Contains (index);

		public nuint [] ToArray ()
		{
			var result = new nuint [indexes.Count];
			indexes.CopyTo (result);
			return result;
		}
	}
}
