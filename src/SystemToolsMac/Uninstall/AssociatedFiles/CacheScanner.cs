/*
 * Finds cache entries for the uninstall item in the user and local Caches directories, matching on
 * its display name in three ways. Loose files are added when their name contains the name between
 * dots. Folders are taken when their name equals the display name or ends with a dot and the
 * display name, and everything inside them is added through AddChildItems. Each matcher raises
 * AssociatedItemScanned per entry it looks at and returns the matched full paths. An error while
 * scanning one search path is logged and ends that path only.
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
    public class CacheScanner : AbstractAssociatedFileScanner
    {
        List<string> _searchPaths;

        public CacheScanner(IUninstallItem item)
            : base(item)
        {
        }

        public override AssociatedType AssociatedType
        {
            get
            {
                return AssociatedType.Cache;
            }
        }

        public override IList<string> SearchPaths
        {
            get
            {
                // Built once on the first read; the user domain path comes before the local one.
                if (_searchPaths == null)
                {
                    _searchPaths = new List<string>();
                    _searchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.CachesDirectory, NSSearchPathDomain.User, true));
                    _searchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.CachesDirectory, NSSearchPathDomain.Local, true));
                }
                return _searchPaths;
            }
        }

        public override void FindAssociatesForPath(string folderPath)
        {
            try
            {
                //<LEVEL 1> App named files in ~/Library/Caches/
                IEnumerable<IFileInfo> childFiles = ChildFiles(folderPath);

                List<string> matchedFilesPaths;
                // Loose files are added one by one with their own sizes; AddFile skips aliases.
                if (AppNamePartOfFileFullAppName(childFiles, _uninstallItem.DisplayName, out matchedFilesPaths))
                {
                    foreach (var filePath in matchedFilesPaths)
                    {
                        AddFile(new FileInfoWrapper(filePath));
                    }
                }
                //</LEVEL 1>

                //<LEVEL 1> App named folders in ~/Library/Caches/
                IEnumerable<IDirectoryInfo> childDirs = ChildDirectories(folderPath);
                
                List<string> matchedDirPaths;
                // childDirs is a lazy iterator, so this pass and the next each list the folder
                // afresh and each raise their own round of scanned events.
                if (AppNameMatchesFolderName(childDirs, _uninstallItem.DisplayName, out matchedDirPaths))
                {
                    foreach (var dirPath in matchedDirPaths)
                    {
                        AddChildItems(new DirectoryInfoWrapper(dirPath));
                    }
                }
                
                if (AppNameMatchesFullAppFolderName(childDirs, _uninstallItem.DisplayName, out matchedDirPaths))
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

        internal bool AppNamePartOfFileFullAppName(IEnumerable<IFileInfo> files, string appName, out List<string> filePaths)
        {
            filePaths = new List<string>();
            // For display name "Foo" the pattern is ".Foo.", so "com.acme.Foo.plist" matches while
            // "Foo.plist" does not, having no leading dot; both sides are uppercased to ignore
            // case.
            string dotAppName = string.Format(".{0}.", appName);
            foreach (var file in files)
            {
                OnAssociatedItemScanned();
                if (file.Name.ToUpper().Contains(dotAppName.ToUpper()))
                {
                    filePaths.Add(file.FullName);
                }
            }
            return filePaths.Count > 0;
        }

        internal bool AppNameMatchesFolderName(IEnumerable<IDirectoryInfo> directories, string appName, out List<string> directoryPaths)
        {
            directoryPaths = new List<string>();
            foreach (var directory in directories)
            {
                OnAssociatedItemScanned();
                if (directory.Name.Equals(appName, StringComparison.OrdinalIgnoreCase))
                {
                    directoryPaths.Add(directory.FullName);
                }
            }
            return directoryPaths.Count > 0;
        }

        internal bool AppNameMatchesFullAppFolderName(IEnumerable<IDirectoryInfo> directories, string appName, out List<string> directoryPaths)
        {
            directoryPaths = new List<string>();
            string dotAppName = string.Format(".{0}", appName);
            foreach (var directory in directories)
            {
                OnAssociatedItemScanned();
                // Suffix match on ".Foo": "com.acme.Foo" matches, while "com.acme.FooHelper" and a
                // folder named just "Foo" do not, so this does not repeat the exact-name matches.
                if (directory.Name.EndsWith(dotAppName, StringComparison.OrdinalIgnoreCase))
                {
                    directoryPaths.Add(directory.FullName);
                }
            }
            return directoryPaths.Count > 0;
        }
    }
}
