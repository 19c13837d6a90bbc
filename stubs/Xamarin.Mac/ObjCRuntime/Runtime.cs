// Stand-in for the Xamarin.Mac ObjCRuntime: handles are numbers handed out here, each mapped to its managed object.
using System;
using System.Collections.Generic;
using System.Threading;
using Foundation;

namespace ObjCRuntime
{
	public static class Runtime
	{
		static readonly object gate = new object ();
		static readonly Dictionary<IntPtr, WeakReference<NSObject>> objects = new Dictionary<IntPtr, WeakReference<NSObject>> ();
		static readonly Dictionary<IntPtr, NSObject> retained = new Dictionary<IntPtr, NSObject> ();
		static long next = 0x10000;

		public static IntPtr AllocHandle ()
		{
			return new IntPtr (Interlocked.Add (ref next, 16));
		}

		public static void Register (NSObject obj)
		{
			lock (gate)
				objects [obj.Handle] = new WeakReference<NSObject> (obj);
		}

		public static void Unregister (IntPtr handle)
		{
			lock (gate) {
				objects.Remove (handle);
				retained.Remove (handle);
			}
		}

		public static void Retain (NSObject obj)
		{
			lock (gate)
				retained [obj.Handle] = obj;
		}

		public static void Release (IntPtr handle)
		{
			lock (gate)
				retained.Remove (handle);
		}

		/// <summary>
		/// A handle with no live registered object gives null here, while Xamarin.Mac creates a
		/// managed wrapper for a native object it has not seen yet.
		/// </summary>
		public static NSObject GetNSObject (IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return null;
			lock (gate) {
				if (objects.TryGetValue (ptr, out var wr) && wr.TryGetTarget (out var obj))
					return obj;
			}
			return null;
		}

		public static T GetNSObject<T> (IntPtr ptr) where T : NSObject
		{
			return GetNSObject (ptr) as T;
		}
	}

	// Names (of classes or of selectors) and the handles handed out for them, both ways.
	sealed class NameTable
	{
		readonly Dictionary<string, IntPtr> byName = new Dictionary<string, IntPtr> ();
		readonly Dictionary<IntPtr, string> byHandle = new Dictionary<IntPtr, string> ();

		public IntPtr GetHandle (string name)
		{
			lock (byName) {
				if (!byName.TryGetValue (name, out var h)) {
					h = Runtime.AllocHandle ();
					byName [name] = h;
					byHandle [h] = name;
				}
				return h;
			}
		}

		public string Lookup (IntPtr handle)
		{
			lock (byName)
				return byHandle.TryGetValue (handle, out var n) ? n : null;
		}
	}

	public class Class
	{
		static readonly NameTable names = new NameTable ();

		public Class (IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; }

		public string Name => Lookup (Handle);

		/// <summary>
		/// Any name gets a handle, made on first use, unlike Xamarin.Mac, which gives IntPtr.Zero
		/// for a class unknown to the runtime.
		/// </summary>
		public static IntPtr GetHandle (string name) => names.GetHandle (name);

		public static string Lookup (IntPtr handle) => names.Lookup (handle);
	}

	public class Selector
	{
		static readonly NameTable names = new NameTable ();

		public Selector (string name)
		{
			Handle = GetHandle (name);
		}

		Selector (IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; }

		public string Name => Lookup (Handle);

		public static IntPtr GetHandle (string name) => names.GetHandle (name);

		public static Selector FromHandle (IntPtr handle)
		{
			return handle == IntPtr.Zero ? null : new Selector (handle);
		}

		public static string Lookup (IntPtr handle) => names.Lookup (handle);
	}
}
