// Stand-in for the native classes behind the SystemToolsNative bindings: FastDirectory (a directory's
// size), LoginItems (the user's login items, kept one app path a line in a file under $HOME, and the
// items the program saved in a file in the folder given to setAppPath:) and duplicateFile (groups files
// by content).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Foundation;
using ObjCRuntime;

namespace Simple
{
	sealed class FastDirectory : NativeObject
	{
		protected override object Receive (string selector, object [] args)
		{
			if (selector != "calculateDirectorySize:")
				throw Unrecognized (selector);
			var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
			return new DirectoryInfo (Messaging.String (args [0])).EnumerateFiles ("*", options).Sum (f => f.Length);
		}
	}

	sealed class LoginItems : NativeObject
	{
		static string UserItemsFile => Path.Combine (Environment.GetEnvironmentVariable ("HOME"), "Library", "Preferences", "loginitems.txt");

		string appPath;

		static Dictionary<string, string> Read (string file)
		{
			var items = new Dictionary<string, string> ();
			if (File.Exists (file))
				foreach (var path in File.ReadAllLines (file).Where (l => l.Length > 0))
					items [Path.GetFileNameWithoutExtension (path)] = path;
			return items;
		}

		static void Write (string file, Dictionary<string, string> items)
		{
			Directory.CreateDirectory (Path.GetDirectoryName (file));
			File.WriteAllLines (file, items.Values);
		}

		static NSArray Names (Dictionary<string, string> items) => NSArray.FromStrings (items.Keys.ToArray ());

		static string PathOf (Dictionary<string, string> items, object name) => items.TryGetValue (Messaging.String (name), out var p) ? p : null;

		protected override object Receive (string selector, object [] args)
		{
			var programItems = Path.Combine (appPath ?? string.Empty, "loginitems.txt");
			switch (selector) {
			case "setAppPath:":
				appPath = Messaging.String (args [0]);
				return null;
			case "GetItems":
				return Names (Read (UserItemsFile));
			case "GetItemPath:":
				return PathOf (Read (UserItemsFile), args [0]);
			case "GetItemsFromPlist":
				return Names (Read (programItems));
			case "GetAppPathFromPlist:":
				return PathOf (Read (programItems), args [0]);
			case "RemoveItem:": {
				var items = Read (UserItemsFile);
				if (items.Remove (Messaging.String (args [0])))
					Write (UserItemsFile, items);
				return null;
			}
			case "AddItem:": {
				// The path is the one the program recorded under that name.
				var items = Read (UserItemsFile);
				var path = PathOf (Read (programItems), args [0]);
				if (path != null) {
					items [Messaging.String (args [0])] = path;
					Write (UserItemsFile, items);
				}
				return null;
			}
			case "SetAppPathToPlist:AppPath:": {
				var items = Read (programItems);
				items [Messaging.String (args [0])] = Messaging.String (args [1]);
				Write (programItems, items);
				return null;
			}
			case "GetIconReference:":
			case "GetIconReferenceFromPath:":
				// Icons are not drawn here: a nil image.
				return null;
			default:
				throw Unrecognized (selector);
			}
		}
	}

	sealed class DuplicateFile : NativeObject
	{
		protected override object Receive (string selector, object [] args)
		{
			if (selector != "getDuplicateFiles:withCallback:")
				throw Unrecognized (selector);
			var callback = Messaging.Block<Action<IntPtr>> (args [1]);
			var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
			var groups = Runtime.GetNSObject<NSArray> ((IntPtr) args [0]).Select (p => p.ToString ()).Where (Directory.Exists)
				.SelectMany (p => new DirectoryInfo (p).EnumerateFiles ("*", options)).Where (f => f.Length > 0)
				.GroupBy (f => f.Length).Where (g => g.Count () > 1)
				.SelectMany (g => g.GroupBy (Hash))
				.Where (g => g.Count () > 1);
			foreach (var group in groups) {
				var first = group.First ();
				var copies = group.Skip (1).Select (f => (NSObject) new NSString (f.FullName)).ToArray ();
				var item = Messaging.NewObject ("duplicateFileItem", new Dictionary<string, object> {
					{ "Name", first.Name }, { "Path", first.FullName }, { "Size", first.Length }, { "TotalDupSize", first.Length * copies.Length },
					{ "NumDuplicates", copies.Length }, { "Dupfile", NSArray.FromNSObjects (copies) } });
				callback (item.Handle);
				GC.KeepAlive (item);
			}
			return null;
		}

		static string Hash (FileInfo file)
		{
			using (var stream = file.OpenRead ())
				return Convert.ToHexString (SHA256.HashData (stream));
		}
	}
}
