/*
 * Finds saved window-state folders for an app in the "Saved Application State" folder of the user
 * and local Library. FindAssociatesForPath lists only subfolders. It hands each one whose name
 * holds the app name between dots to AddChildItems. The search list is built once and cached.
 */
using System;
using System.Collections.Generic;
using SystemToolsMac.Interfaces;
using System.Linq;
using SystemToolsMac.Util;
using System.IO;
using Foundation;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
	public class SavedApplicationStateScanner : AbstractAssociatedFileScanner
	{
		private List<string> _searchPaths;

		public SavedApplicationStateScanner (IUninstallItem item) : base (item)
		{
		}

		#region implemented abstract members of AbstractAssociatedFileScanner

		public override AssociatedType AssociatedType {
			get { return AssociatedType.SavedApplicationState; }
		}

		public override IList<string> SearchPaths {
			get {
				if (_searchPaths == null) {
					var paths = new List<string> ();

					paths.AddRange (NSSearchPath.GetDirectories (NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.User));
					paths.AddRange (NSSearchPath.GetDirectories (NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.Local));
					_searchPaths = new List<string> ();
					// Library roots are de-duplicated, and each gets the "Saved Application State"
					// subfolder appended.
					foreach (var path in paths.Distinct())
						_searchPaths.Add (Path.Combine (path, "Saved Application State"));
				}
				return _searchPaths;
			}
		}

		public override void FindAssociatesForPath (string folderPath)
		{	
			try {
				var childDirs = ChildDirectories (folderPath);
				//based off these specs http://developer.apple.com/library/mac/#documentation/MacOSX/Conceptual/BPFileSystem/Articles/BundleVsNormalFolders.html

				List<string> directoryPaths;
				if (FullAppFolderNamesContainsAppName (childDirs, _uninstallItem.DisplayName, out directoryPaths)) {
					foreach (var directoryPath in directoryPaths)
						AddChildItems (new DirectoryInfoWrapper (directoryPath));
				}
			} catch (Exception ex) {
				// Any failure while listing is logged, and this folder yields nothing further.
				Log.Exception (ex);
			}
		}

		#endregion

		internal bool FullAppFolderNamesContainsAppName (IEnumerable<IDirectoryInfo> folders, string appName, out List<string> folderPaths)
		{
			folderPaths = new List<string> ();
			// For "Foo", a folder named "com.acme.Foo.savedState" matches whatever its case, but
			// "com.acme.FooPro.savedState" does not.
			string comparePattern = string.Format (".{0}.", appName);
			foreach (var dir in folders) {
				// Raised for every folder checked, match or not.
				OnAssociatedItemScanned ();
				if (dir.Name.ToUpper ().Contains (comparePattern.ToUpper ())) {
					folderPaths.Add (dir.FullName);
				}
			}
			return folderPaths.Count > 0;
		}
	}
}
