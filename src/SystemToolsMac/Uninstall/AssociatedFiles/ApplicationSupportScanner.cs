/*
 * Finds folders in the user and local Application Support directories whose name equals the
 * uninstall item's display name, ignoring case, and records everything inside them. The base
 * FindAssociates walks SearchPaths, skips any that do not exist, and calls FindAssociatesForPath
 * for each. That lists the child folders, filters them with FolderNameMatchesAppName, and passes
 * each match to AddChildItems, which adds every nested file and folder to the uninstall item and
 * raises AssociatedItemFound. The matched folder itself is not added, only its contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
    public class ApplicationSupportScanner : AbstractAssociatedFileScanner
    {
        List<string> _searchPaths;

        public ApplicationSupportScanner(IUninstallItem item)
            :base(item)
        {
        }

        public override AssociatedType AssociatedType
        {
            get
            {
                return AssociatedType.ApplicationSupport;
            }
        }

        public override IList<string> SearchPaths
        {
            get
            {
                // Built on the first read and cached for later calls.
                if (_searchPaths == null)
                {
                    _searchPaths = new List<string>();
                    _searchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.User, true));
                    _searchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.Local, true));
                    // Distinct drops the second entry when the user and local domains yield the
                    // same path.
                    _searchPaths = _searchPaths.Distinct().ToList();
                }
                return _searchPaths;
            }
        }

        public override void FindAssociatesForPath(string folderPath)
        {
            try
            {
                //<LEVEL 1> App named folders in ~/Library/Application Support/
                IEnumerable<IDirectoryInfo> childDirs = ChildDirectories(folderPath);
                List<string> matchedDirPaths;
                if (FolderNameMatchesAppName(childDirs, _uninstallItem.DisplayName, out matchedDirPaths))
                {
                    foreach (var dirPath in matchedDirPaths)
                    {
                        AddChildItems(new DirectoryInfoWrapper(dirPath));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        internal bool FolderNameMatchesAppName(IEnumerable<IDirectoryInfo> dirs, string appName, out List<string> paths)
        {
            paths = new List<string>();
            foreach (var directory in dirs)
            {
                // Fires once per child folder examined, matched or not, so ten folders give ten
                // scanned events.
                OnAssociatedItemScanned();
                // Whole-name match only: for display name "Foo", folder "foo" matches but "Foo
                // Helper" does not.
                if (directory.Name.Equals(appName, StringComparison.OrdinalIgnoreCase))
                {
                    paths.Add(directory.FullName);
                }
            }
            return paths.Count > 0;
        }
    }
}
