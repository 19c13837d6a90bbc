/*
 * Finds an app's preference files and folders inside the Preferences folder of the user and local
 * Library. FindAssociatesForPath lists a folder's files and subfolders. It adds each file whose
 * name holds the app name between dots, and hands each subfolder named exactly after the app to
 * AddChildItems. The search list is built once and cached.
 */
using System;
using System.Collections.Generic;
using SystemToolsMac.Interfaces;
using System.Linq;
using System.IO;
using Foundation;
using SystemToolsMac.Util;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
	public class PreferencesScanner : AbstractAssociatedFileScanner
	{
		private List<string> _searchPaths;

		public PreferencesScanner (IUninstallItem item) : base (item)
		{
		}

		#region implemented abstract members of AbstractAssociatedFileScanner

		public override AssociatedType AssociatedType {
			get { return AssociatedType.Preferences; }
		}

		public override IList<string> SearchPaths {
			get {
				if (_searchPaths == null) {
					var paths = new List<string> ();

					paths.AddRange (NSSearchPath.GetDirectories (NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.User));
					paths.AddRange (NSSearchPath.GetDirectories (NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.Local));
					_searchPaths = new List<string> ();
					// Library roots are de-duplicated before "Preferences" is appended to each.
					foreach (var path in paths.Distinct())
						_searchPaths.Add (Path.Combine (path, "Preferences"));
				}
				return _searchPaths;
			}
		}

		public override void FindAssociatesForPath (string folderPath)
		{	
			try {
				var childFiles = ChildFiles (folderPath);
				var childDirs = ChildDirectories (folderPath);
				//based off these specs http://developer.apple.com/library/mac/#documentation/MacOSX/Conceptual/BPFileSystem/Articles/BundleVsNormalFolders.html
				List<string> filePaths;
				// Files and folders are matched separately, so one folder can yield both kinds.
				if (AppNamePartOfFileFullAppName (childFiles, _uninstallItem.DisplayName, out filePaths)) {
					foreach (var filePath in filePaths)
						AddFile (new FileInfoWrapper (filePath));
				}

				List<string> directoryPaths;
				if (AppNameMatchesFolderName (childDirs, _uninstallItem.DisplayName, out directoryPaths)) {
					foreach (var directoryPath in directoryPaths)
						AddChildItems (new DirectoryInfoWrapper (directoryPath));
				}
			} catch (Exception ex) {
				Log.Exception (ex);
			}
		}

		#endregion

		internal bool AppNamePartOfFileFullAppName (IEnumerable<IFileInfo> files, string appName, out List<string> filePaths)
		{
			filePaths = new List<string> ();
			// Dots on both sides match only whole name parts. For "Foo", "com.acme.Foo.plist"
			// matches, while "Foo.plist" and "com.acme.FooBar.plist" do not; both sides are
			// upper-cased, so case is ignored.
			string comparePattern = string.Format (".{0}.", appName);
			foreach (var file in files) {
				// Raised for every file checked, match or not.
				OnAssociatedItemScanned ();
				if (file.Name.ToUpper ().Contains (comparePattern.ToUpper ())) {
					filePaths.Add (file.FullName);
				}
			}
			return filePaths.Count > 0;
		}

		internal bool AppNameMatchesFolderName (IEnumerable<IDirectoryInfo> directories, string appName, out List<string> directoryPaths)
		{
			directoryPaths = new List<string> ();
			foreach (var dir in directories) {
				OnAssociatedItemScanned ();
				// A folder name must equal the app name, ignoring case.
				if (dir.Name.Equals (appName, StringComparison.OrdinalIgnoreCase)) {
					directoryPaths.Add (dir.FullName);
				}
			}
			return directoryPaths.Count > 0;
		}
	}
}
