/*
 * Finds app container folders under Library/Containers in the user and local domains and records
 * everything inside each match. FindAssociatesForPath lists the child folders and keeps those
 * whose name ends with a dot followed by the uninstall item's display name. It passes each match
 * to AddChildItems, which adds nested files and folders and raises AssociatedItemFound. Loose
 * files in Containers are never checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
    public class ContainersScanner : AbstractAssociatedFileScanner
    {
        List<string> _searchPaths;

        public ContainersScanner(IUninstallItem item)
            :base(item)
        {
        }

        public override AssociatedType AssociatedType
        {
            get
            {
                return AssociatedType.Containers;
            }
        }

        public override IList<string> SearchPaths
        {
            get
            {
                // The Library directories are deduplicated before "Containers" is appended, so two
                // domains resolving to one Library yield a single search path; the list is built
                // once and cached.
                if (_searchPaths == null)
                {
                    List<string> standardSearchPaths = new List<string>();
                    standardSearchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.User, true));
                    standardSearchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.Local, true));

                    _searchPaths = new List<string>();
                    foreach (var path in standardSearchPaths.Distinct())
                    {
                        _searchPaths.Add(Path.Combine(path, "Containers"));
                    }
                }
                return _searchPaths;
            }
        }

        public override void FindAssociatesForPath(string folderPath)
        {
            try
            {
                //<LEVEL 1> App named subfolders (bundle ID) in ~/Library/Containers/
                IEnumerable<IDirectoryInfo> childDirs = ChildDirectories(folderPath);

                List<string> matchedDirPaths;
                if (FolderNameEndsWithAppName(childDirs, _uninstallItem.DisplayName, out matchedDirPaths))
                {
                    foreach (var dirPath in matchedDirPaths)
                    {
                        AddChildItems(new DirectoryInfoWrapper(dirPath));
                    }
                }
                //</LEVEL 1>
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        internal bool FolderNameEndsWithAppName(IEnumerable<IDirectoryInfo> dirs, string appName, out List<string> paths)
        {
            paths = new List<string>();
            string dotAppName = string.Format(".{0}", appName);
            foreach (var directory in dirs)
            {
                OnAssociatedItemScanned();
                // With display name "Foo" the suffix is ".Foo", compared ignoring case:
                // "com.acme.foo" matches, while "com.acme.FooPro" and a bare "Foo" do not. One
                // scanned event fires per folder checked.
                if (directory.Name.EndsWith(dotAppName, StringComparison.OrdinalIgnoreCase))
                {
                    paths.Add(directory.FullName);
                }
            }
            // True when any folder matched; paths is a fresh list either way.
            return paths.Count > 0;
        }
    }
}
