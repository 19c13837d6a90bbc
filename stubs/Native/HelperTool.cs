// Stand-in for the privileged helper tool behind SSHelperClient (the antivirus engine, quarantine,
// remove-as-root and the firewall switch). The antivirus engine loads one signature string per line
// from signatures.txt in the SDK folder and reports a file holding one as malware, to be repaired unless
// the file holds nothing but the signature; repair removes the signature from the file. Quarantine
// moves files into the folder given at init. The firewall only keeps its on/off state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Enumeration;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using Foundation;
using ObjCRuntime;

namespace Simple
{
	sealed class HelperToolClient : NativeObject
	{
		// One helper serves every client.
		static readonly object gate = new object ();
		static string [] signatures;
		static Action<IntPtr, IntPtr> progressBlock;
		static volatile bool scanning, abort;
		static string quarantineDir;
		static bool firewallOn;

		// Device and kernel file systems hold no files to scan; reading them can block.
		static readonly string [] pseudoFileSystems = { "/dev", "/proc", "/sys" };

		protected override object Receive (string selector, object [] args)
		{
			switch (selector) {
			case "installHelperTool":
				return true;
			case "helperToolVersion":
				return 1.0;
			case "invalidateHelperToolConnection":
				return null;
			case "addInterruptedCallback:":
				// Kept like a copied block; this helper is never interrupted.
				Messaging.Block<Action> (args [0], false);
				return null;
			case "getFirewallState":
				return firewallOn ? 1 : 0;
			case "enableFirewallWithCallback:":
			case "disableFirewallWithCallback:":
				firewallOn = selector.StartsWith ("enable", StringComparison.Ordinal);
				Messaging.CallErrorBlock (args [0], null);
				return null;
			case "avSetScanProgressCallback:":
				progressBlock = Messaging.Block<Action<IntPtr, IntPtr>> (args [0]);
				return null;
			case "avInitWithSDKPath:withCallback:":
				signatures = null;
				Messaging.CallErrorBlock (args [1], Try (() => signatures = File.ReadAllLines (Path.Combine (Messaging.String (args [0]), "signatures.txt"))
					.Where (l => l.Length > 0).Select (l => Encoding.Latin1.GetString (Encoding.UTF8.GetBytes (l))).ToArray ()));
				return null;
			case "avStartScanDirectoriesWithPaths:withUserContext:withCallback:":
				StartScan (Runtime.GetNSObject<NSArray> ((IntPtr) args [0]).Select (p => p.ToString ()).ToArray (), (IntPtr) args [1], args [2]);
				return null;
			case "avAbortScanWithCallback:":
				abort = scanning;
				Messaging.CallErrorBlock (args [0], null);
				return null;
			case "avAttemptFileRepairWithPath:withCallback:":
				Messaging.CallErrorBlock (args [1], Try (() => Repair (Messaging.String (args [0]))));
				return null;
			case "fsRemoveItemAtPath:withCallback:":
				Messaging.CallErrorBlock (args [1], Try (() => Remove (Messaging.String (args [0]))));
				return null;
			case "quarantineInitWithQuarantineDir:withCallback:":
				Messaging.CallErrorBlock (args [1], Try (() => quarantineDir = Directory.CreateDirectory (Messaging.String (args [0])).FullName));
				return null;
			case "quarantineGetItemsWithCallback:":
				NSArray items = null;
				var error = Try (() => items = NSArray.FromNSObjects (Directory.GetFiles (quarantineDir, "*.json").OrderBy (f => f).Select (LoadItem).ToArray ()));
				Messaging.Block<Action<IntPtr, IntPtr>> (args [0]) (items?.Handle ?? IntPtr.Zero, ErrorHandle (error, out var e));
				GC.KeepAlive (items);
				GC.KeepAlive (e);
				return null;
			case "quarantineMoveFileWithPath:withMalwareName:withMalwareType:withAdditionalInfo:withCallback:":
				NSObject item = null;
				error = Try (() => item = MoveToQuarantine (Messaging.String (args [0]), Messaging.String (args [1]), Messaging.String (args [2]), Messaging.String (args [3])));
				Messaging.Block<Action<IntPtr, IntPtr>> (args [4]) (item?.Handle ?? IntPtr.Zero, ErrorHandle (error, out e));
				GC.KeepAlive (item);
				GC.KeepAlive (e);
				return null;
			case "quarantineRestoreWithItem:withCallback:":
				Messaging.CallErrorBlock (args [1], Try (() => {
					var id = (string) Messaging.Value ((IntPtr) args [0], "Id");
					File.Move (Path.Combine (quarantineDir, id), (string) Messaging.Value ((IntPtr) args [0], "OriginalPath"));
					File.Delete (Path.Combine (quarantineDir, id + ".json"));
				}));
				return null;
			case "quarantineDeleteWithItem:withCallback:":
				Messaging.CallErrorBlock (args [1], Try (() => {
					var id = (string) Messaging.Value ((IntPtr) args [0], "Id");
					File.Delete (Path.Combine (quarantineDir, id));
					File.Delete (Path.Combine (quarantineDir, id + ".json"));
				}));
				return null;
			default:
				throw Unrecognized (selector);
			}
		}

		static string Try (System.Action action)
		{
			try {
				action ();
				return null;
			} catch (Exception e) {
				return e.Message;
			}
		}

		static IntPtr ErrorHandle (string error, out NSError e)
		{
			e = error == null ? null : new NSError (new NSString ("Simple"), 1, NSDictionary.FromObjectAndKey (new NSString (error), new NSString ("NSLocalizedDescription")));
			return e?.Handle ?? IntPtr.Zero;
		}

		static void Remove (string path)
		{
			if (Directory.Exists (path))
				Directory.Delete (path, true);
			else if (File.Exists (path))
				File.Delete (path);
			else
				throw new FileNotFoundException ("No such file or directory: " + path);
		}

		#region antivirus

		static void StartScan (string [] paths, IntPtr context, object callback)
		{
			lock (gate) {
				var error = signatures == null ? "The antivirus engine is not initialised" : scanning ? "A scan is already running" : null;
				scanning = error == null;
				abort = false;
				Messaging.CallErrorBlock (callback, error);
				if (error != null)
					return;
			}
			new Thread (() => Scan (paths, context)) { IsBackground = true }.Start ();
		}

		static void Scan (string [] paths, IntPtr context)
		{
			var found = new List<NSObject> ();
			long scanned = 0;
			var lastReport = DateTime.MinValue;
			string current = null;
			try {
				foreach (var file in paths.SelectMany (Files)) {
					if (abort)
						break;
					current = file;
					scanned++;
					var signature = Match (file);
					if (signature != null) {
						found.Add (Messaging.NewObject ("ScanFileResult", new Dictionary<string, object> {
							{ "FileName", Path.GetFileName (file) }, { "FilePath", file }, { "IsMalware", true }, { "RepairRequired", File.ReadAllText (file, Encoding.Latin1).Trim () != signature },
							{ "MalwareName", Encoding.UTF8.GetString (Encoding.Latin1.GetBytes (signature)) }, { "MalwareType", "malware" },
							{ "AdditionalInfo", "The file holds a known malware signature." } }));
					}
					if ((DateTime.UtcNow - lastReport).TotalMilliseconds >= 100) {
						Report (current, scanned, found, false, false, context);
						lastReport = DateTime.UtcNow;
					}
				}
			} finally {
				scanning = false;
				Report (current, scanned, found, !abort, abort, context);
			}
		}

		static IEnumerable<string> Files (string path)
		{
			if (!Directory.Exists (path))
				return File.Exists (path) ? new [] { path } : new string [0];
			var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
			return new FileSystemEnumerable<string> (path, (ref FileSystemEntry e) => e.ToFullPath (), options) {
				// Empty entries (also pipes, sockets and devices) hold nothing to match.
				ShouldIncludePredicate = (ref FileSystemEntry e) => !e.IsDirectory && e.Length > 0,
				ShouldRecursePredicate = (ref FileSystemEntry e) => !pseudoFileSystems.Contains (e.ToFullPath ())
			};
		}

		// Reads the file in chunks (as Latin-1, so every byte is one char) and returns the first
		// signature it holds, or null.
		static string Match (string file)
		{
			try {
				using (var reader = new StreamReader (file, Encoding.Latin1)) {
					var overlap = signatures.Max (s => s.Length) - 1;
					var buffer = new char [1 << 20];
					var tail = string.Empty;
					int read;
					while ((read = reader.Read (buffer, 0, buffer.Length)) > 0) {
						var text = tail + new string (buffer, 0, read);
						var hit = signatures.FirstOrDefault (s => text.Contains (s, StringComparison.Ordinal));
						if (hit != null)
							return hit;
						tail = text.Substring (Math.Max (0, text.Length - overlap));
					}
				}
			} catch (Exception) {
				// Unreadable files are skipped.
			}
			return null;
		}

		static void Repair (string file)
		{
			var text = File.ReadAllText (file, Encoding.Latin1);
			File.WriteAllText (file, signatures.Aggregate (text, (t, s) => t.Replace (s, string.Empty)), Encoding.Latin1);
		}

		static void Report (string current, long scanned, List<NSObject> found, bool complete, bool aborted, IntPtr context)
		{
			var items = NSArray.FromNSObjects (found.ToArray ());
			var progress = Messaging.NewObject ("AVScanProgressArgs", new Dictionary<string, object> {
				{ "currentFile", current }, { "filesScanned", scanned }, { "malwareCount", (long) found.Count },
				{ "malwareItems", items }, { "complete", complete }, { "wasAborted", aborted } });
			progressBlock?.Invoke (progress.Handle, context);
			GC.KeepAlive (progress);
			GC.KeepAlive (items);
		}

		#endregion

		#region quarantine

		static NSObject MoveToQuarantine (string path, string malwareName, string malwareType, string additionalInfo)
		{
			var id = Guid.NewGuid ().ToString ("N");
			var values = new Dictionary<string, string> {
				{ "Id", id }, { "OriginalPath", Path.GetFullPath (path) }, { "QuarantineDir", quarantineDir }, { "MalwareName", malwareName },
				{ "MalwareType", malwareType }, { "AdditionalInfo", additionalInfo }, { "QuarantineTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds ().ToString () } };
			File.Move (path, Path.Combine (quarantineDir, id));
			File.WriteAllText (Path.Combine (quarantineDir, id + ".json"), JsonSerializer.Serialize (values));
			return Item (values);
		}

		static NSObject LoadItem (string infoFile)
		{
			return Item (JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (infoFile)));
		}

		static NSObject Item (Dictionary<string, string> values)
		{
			var item = values.ToDictionary (v => v.Key, v => (object) v.Value);
			item ["QuarantineTime"] = int.Parse (values ["QuarantineTime"]);
			return Messaging.NewObject ("QuarantineItem", item);
		}

		#endregion
	}
}
