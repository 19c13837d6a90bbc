// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
using System;
using System.Collections;
using System.Collections.Generic;
using ObjCRuntime;

namespace Foundation
{
	[Register ("NSArray", true)]
	public class NSArray : NSObject, IEnumerable<NSObject>
	{
		protected readonly List<NSObject> items = new List<NSObject> ();

		public NSArray ()
		{
		}

		public nuint Count => (nuint) items.Count;

		public static NSArray FromNSObjects (params NSObject [] items)
		{
			var a = new NSArray ();
			a.items.AddRange (items);
			return a;
		}

		public static NSArray FromObjects (params object [] items)
		{
			var a = new NSArray ();
			foreach (var o in items)
				a.items.Add (o as NSObject ?? (o == null ? null : new NSString (o.ToString ())));
			return a;
		}

		public static NSArray FromStrings (params string [] items)
		{
			var a = new NSArray ();
			foreach (var s in items)
				a.items.Add (new NSString (s));
			return a;
		}

		public static T [] ArrayFromHandle<T> (IntPtr handle) where T : class
		{
			if (!(Runtime.GetNSObject (handle) is NSArray a))
				return null;
			var result = new T [a.items.Count];
			for (int i = 0; i < result.Length; i++)
				result [i] = a.items [i] as T;
			return result;
		}

		public T GetItem<T> (nuint index) where T : class
		{
			return items [(int) index] as T;
		}

		public IEnumerator<NSObject> GetEnumerator () => items.GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => items.GetEnumerator ();
	}

	[Register ("NSMutableArray", true)]
	public class NSMutableArray : NSArray
	{
		public NSMutableArray ()
		{
		}

		public void Add (NSObject obj)
		{
			items.Add (obj);
		}

		public void ReplaceObject (nint index, NSObject withObject)
		{
			items [(int) index] = withObject;
		}

		public void RemoveObject (nint index)
		{
			items.RemoveAt ((int) index);
		}

		public void RemoveAllObjects ()
		{
			items.Clear ();
		}
	}
}
