// Stand-in for the macOS Foundation framework (Xamarin.Mac binding): plain, keeps state.
// FromFile reads XML property lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Foundation
{
	[Register ("NSDictionary", true)]
	public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
	{
		readonly Dictionary<NSObject, NSObject> dict = new Dictionary<NSObject, NSObject> (new KeyComparer ());

		sealed class KeyComparer : IEqualityComparer<NSObject>
		{
			public bool Equals (NSObject a, NSObject b) => ReferenceEquals (a, b) || (a != null && a.Equals ((object) b));
			public int GetHashCode (NSObject o) => o.GetHashCode ();
		}

		public NSDictionary ()
		{
		}

		public static NSDictionary FromObjectAndKey (NSObject obj, NSObject key)
		{
			var d = new NSDictionary ();
			d.dict [key] = obj;
			return d;
		}

		public static NSDictionary FromFile (string path)
		{
			try {
				var root = XDocument.Load (path).Root?.Elements ().FirstOrDefault ();
				return root == null ? null : FromPlist (root) as NSDictionary;
			} catch (Exception) {
				return null;
			}
		}

		static NSObject FromPlist (XElement e)
		{
			switch (e.Name.LocalName) {
			case "dict":
				var d = new NSDictionary ();
				var children = e.Elements ().ToList ();
				for (int i = 0; i + 1 < children.Count; i += 2)
					d.dict [new NSString (children [i].Value)] = FromPlist (children [i + 1]);
				return d;
			case "array":
				return NSArray.FromNSObjects (e.Elements ().Select (FromPlist).ToArray ());
			case "integer":
			case "real":
				// Integers are parsed as doubles here, so <integer>3</integer> gives an NSNumber
				// holding 3.0, whereas Foundation's reader gives an integer NSNumber.
				return new NSNumber (double.Parse (e.Value, CultureInfo.InvariantCulture));
			case "true":
				return NSNumber.FromBoolean (true);
			case "false":
				return NSNumber.FromBoolean (false);
			// <date> and <data> elements fall through to NSString here, whereas Foundation reads
			// them as NSDate and NSData.
			default:
				return new NSString (e.Value);
			}
		}

		public nuint Count => (nuint) dict.Count;

		public NSObject [] Keys => dict.Keys.ToArray ();

		public NSObject [] Values => dict.Values.ToArray ();

		public bool ContainsKey (NSObject key) => dict.ContainsKey (key);

		public NSObject ObjectForKey (NSObject key) => dict.TryGetValue (key, out var v) ? v : null;

		public NSObject this [NSObject key] => ObjectForKey (key);

		public NSObject this [NSString key] => ObjectForKey (key);

		public NSObject this [string key] => ObjectForKey (new NSString (key));

		public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator () => dict.GetEnumerator ();

		IEnumerator IEnumerable.GetEnumerator () => dict.GetEnumerator ();
	}
}
