/*
 * Finds an app's preference pane in the user and local PreferencePanes folders. SearchPaths is
 * built once and cached. FindAssociatesForPath lists a folder's files and adds each one whose name
 * is the app's display name plus ".prefPane".
 */
using System;
using System.Collections.Generic;
using SystemToolsMac.Interfaces;
using System.Linq;
using Foundation;
using SystemToolsMac.Util;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
	//applies to /Library/PreferencePanes
	public class PreferencePanesScanner : AbstractAssociatedFileScanner
	{
		private List<string> _searchPaths;

		public PreferencePanesScanner (IUninstallItem item) : base (item)
		{
		}

		#region implemented abstract members of AbstractAssociatedFileScanner

		public override AssociatedType AssociatedType {
			get { return AssociatedType.PreferencePanes; }
		}

		public override IList<string> SearchPaths {
			get {
				if (_searchPaths == null) {
					_searchPaths = new List<string> ();
					// The user domain comes first, then local; Distinct keeps the first of any
					// repeated path.
					_searchPaths.AddRange (NSSearchPath.GetDirectories (NSSearchPathDirectory.PreferencePanesDirectory, NSSearchPathDomain.User));
					_searchPaths.AddRange (NSSearchPath.GetDirectories (NSSearchPathDirectory.PreferencePanesDirectory, NSSearchPathDomain.Local));
					_searchPaths = _searchPaths.Distinct ().ToList ();
				}
				return _searchPaths;
			}
		}

		public override void FindAssociatesForPath (string folderPath)
		{	
			try {
				var files = ChildFiles (folderPath);

				List<string> filePaths;
				if (AppNameMatchesPrefPanelName (files, _uninstallItem.DisplayName, out filePaths)) {
					foreach (var filePath in filePaths)
						AddFile (new FileInfoWrapper (filePath));
				}
			} catch (Exception ex) {
				// Any failure while listing is logged, and this folder yields nothing further.
				Log.Exception (ex);
			}
		}

		#endregion

		internal bool AppNameMatchesPrefPanelName (IEnumerable<IFileInfo> files, string appName, out List<string> paths)
		{
			paths = new List<string> ();
			// The match ignores case, so for "Foo" a file named "foo.PREFPANE" matches but "Foo
			// Helper.prefPane" does not.
			string prefPanelName = string.Format ("{0}.prefPane", appName);
			foreach (var file in files) {
				// Raised for every file checked, match or not.
				OnAssociatedItemScanned ();
				if (file.Name.Equals (prefPanelName, StringComparison.OrdinalIgnoreCase)) {
					paths.Add (file.FullName);
				}
			}
			return paths.Count > 0;
		}
	}
}
