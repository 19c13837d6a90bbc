// Stand-in for the macOS Foundation Spotlight query (Xamarin.Mac binding): gathers the .app bundles on disk
// under /Applications and $HOME/Applications and filters them by `attribute == 'value'` predicates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Foundation
{
	[Register ("NSPredicate", true)]
	public class NSPredicate : NSObject
	{
		NSPredicate (string format)
		{
			PredicateFormat = format;
		}

		public string PredicateFormat { get; }

		public static NSPredicate FromFormat (string predicateFormat) => new NSPredicate (predicateFormat);

		internal bool Matches (NSMetadataItem item)
		{
			// Only attr == 'value' clauses are checked, all treated as if joined by AND; any other
			// clause, such as LIKE or OR, is ignored, so a format with no == clause matches every
			// item.
			foreach (Match m in Regex.Matches (PredicateFormat, @"(\w+)\s*==\s*['""]([^'""]*)['""]")) {
				if (item.ValueForAttribute (m.Groups [1].Value)?.Description != m.Groups [2].Value)
					return false;
			}
			return true;
		}
	}

	[Register ("NSSortDescriptor", true)]
	public class NSSortDescriptor : NSObject
	{
		public NSSortDescriptor (string key, bool ascending)
		{
			Key = key;
			Ascending = ascending;
		}

		public string Key { get; }
		public bool Ascending { get; }
	}

	[Register ("NSMetadataItem", true)]
	public class NSMetadataItem : NSObject
	{
		readonly Dictionary<string, NSObject> attributes = new Dictionary<string, NSObject> ();

		internal NSMetadataItem (string appPath)
		{
			var name = System.IO.Path.GetFileName (appPath);
			attributes ["kMDItemPath"] = new NSString (appPath);
			attributes ["kMDItemFSName"] = new NSString (name);
			attributes ["kMDItemDisplayName"] = new NSString (System.IO.Path.GetFileNameWithoutExtension (name));
			attributes ["kMDItemKind"] = new NSString ("Application");
		}

		public NSString Path => (NSString) ValueForAttribute ("kMDItemPath");

		public NSObject ValueForAttribute (string key)
		{
			return attributes.TryGetValue (key, out var v) ? v : null;
		}
	}

	[Register ("NSMetadataQuery", true)]
	public class NSMetadataQuery : NSObject
	{
		public static readonly NSString DidFinishGatheringNotification = new NSString ("NSMetadataQueryDidFinishGatheringNotification");

		public static class Notifications
		{
			public static NSObject ObserveDidFinishGathering (EventHandler<NSNotificationEventArgs> handler)
			{
				return NSNotificationCenter.DefaultCenter.AddObserver (DidFinishGatheringNotification, n => handler (null, new NSNotificationEventArgs (n)));
			}
		}

		bool started;

		public NSPredicate Predicate { get; set; }
		public NSSortDescriptor [] SortDescriptors { get; set; }
		public NSMetadataItem [] Results { get; private set; } = new NSMetadataItem [0];

		/// <summary>
		/// Gathering runs synchronously inside StartQuery, so Results is complete before it
		/// returns, whereas Spotlight gathers in the background and fills results over time.
		/// </summary>
		public bool StartQuery ()
		{
			if (started || Predicate == null)
				return false;
			started = true;
			var home = Environment.GetEnvironmentVariable ("HOME");
			var found = new List<NSMetadataItem> ();
			Gather ("/Applications", found);
			if (home != null)
				Gather (System.IO.Path.Combine (home, "Applications"), found);
			IEnumerable<NSMetadataItem> items = found.Where (Predicate.Matches);
			IOrderedEnumerable<NSMetadataItem> ordered = null;
			foreach (var sd in SortDescriptors ?? new NSSortDescriptor [0]) {
				Func<NSMetadataItem, string> key = i => i.ValueForAttribute (sd.Key)?.Description;
				var cmp = StringComparer.CurrentCultureIgnoreCase;
				ordered = ordered == null
					? (sd.Ascending ? items.OrderBy (key, cmp) : items.OrderByDescending (key, cmp))
					: (sd.Ascending ? ordered.ThenBy (key, cmp) : ordered.ThenByDescending (key, cmp));
			}
			Results = (ordered ?? items).ToArray ();
			BeginInvokeOnMainThread (() => NSNotificationCenter.DefaultCenter.PostNotificationName (DidFinishGatheringNotification, this));
			return true;
		}

		static void Gather (string dir, List<NSMetadataItem> found)
		{
			string [] subdirs;
			try {
				subdirs = Directory.GetDirectories (dir);
			} catch (Exception) {
				return;
			}
			foreach (var d in subdirs) {
				if (new DirectoryInfo (d).LinkTarget != null)
					continue;
				if (d.EndsWith (".app", StringComparison.OrdinalIgnoreCase))
					found.Add (new NSMetadataItem (d));
				else
					Gather (d, found);
			}
		}

		public void StopQuery ()
		{
		}
	}
}
