// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
using System;
using ObjCRuntime;

namespace Foundation
{
	[Register ("NSString", true)]
	public class NSString : NSObject
	{
		readonly string value;

		public NSString (string str)
		{
			value = str ?? throw new ArgumentNullException (nameof (str));
		}

		public int Length => value.Length;

		public static IntPtr CreateNative (string str)
		{
			if (str == null)
				return IntPtr.Zero;
			var s = new NSString (str);
			s.DangerousRetain ();
			return s.Handle;
		}

		public static void ReleaseNative (IntPtr handle)
		{
			Runtime.Release (handle);
		}

		/// <summary>
		/// Only handles of NSObjects still registered with Runtime resolve, and any other handle
		/// gives null in this stub, where Xamarin.Mac reads the native string behind the pointer.
		/// </summary>
		public static string FromHandle (IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;
			return Runtime.GetNSObject (handle)?.ToString ();
		}

		public static implicit operator string (NSString str)
		{
			return str?.value;
		}

		public static explicit operator NSString (string str)
		{
			return str == null ? null : new NSString (str);
		}

		public static bool operator == (NSString a, NSString b)
		{
			if (ReferenceEquals (a, b))
				return true;
			if (a is null || b is null)
				return false;
			return a.value == b.value;
		}

		public static bool operator != (NSString a, NSString b)
		{
			return !(a == b);
		}

		public override bool Equals (NSObject obj)
		{
			return obj is NSString s && s.value == value;
		}

		public override bool Equals (object obj)
		{
			return obj is NSString s && s.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}

		public override string Description => value;

		public override string ToString ()
		{
			return value;
		}
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;

		public NSRange (nint start, nint len)
		{
			Location = start;
			Length = len;
		}

		public override string ToString ()
		{
			return "[" + Location + ", " + Length + "]";
		}
	}
}
