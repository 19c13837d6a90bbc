/*
 * Finds launch daemon property files for the uninstall item in Library/LaunchDaemons under the
 * user and local domains. Only files directly in that folder are checked. A file whose name
 * contains a dot, the display name and another dot, ignoring case, goes to AddFile, which skips
 * aliases, adds it with its size to the uninstall item and raises AssociatedItemFound. Nothing
 * below a subfolder is examined.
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
    public class LaunchDaemonsScanner : AbstractAssociatedFileScanner
    {
        List<string> _searchPaths;
        
        public LaunchDaemonsScanner(IUninstallItem item)
            :base(item)
        {
        }

        public override AssociatedType AssociatedType
        {
            get
            {
                return AssociatedType.LaunchDaemons;
            }
        }

        public override IList<string> SearchPaths
        {
            get
            {
                // Built once from the deduplicated Library paths, each with "LaunchDaemons"
                // appended.
                if (_searchPaths == null)
                {
                    List<string> standardSearchPaths = new List<string>();
                    standardSearchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.User, true));
                    standardSearchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.Local, true));

                    _searchPaths = new List<string>();
                    foreach (var path in standardSearchPaths.Distinct())
                    {
                        _searchPaths.Add(Path.Combine(path, "LaunchDaemons"));
                    }
                }
                return _searchPaths;
            }
        }

        public override void FindAssociatesForPath(string folderPath)
        {
            try
            {
                //<LEVEL 1> App full name files in ~/Library/LaunchDaemons/
                IEnumerable<IFileInfo> childFiles = ChildFiles(folderPath);

                List<string> matchedFilePaths;
                if (AppNamePartOfFullAppFileName(childFiles, _uninstallItem.DisplayName, out matchedFilePaths))
                {
                    foreach (var filePath in matchedFilePaths)
                    {
                        AddFile(new FileInfoWrapper(filePath));
                    }
                }
                //</LEVEL 1>
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        internal bool AppNamePartOfFullAppFileName(IEnumerable<IFileInfo> files, string appName, out List<string> paths)
        {
            paths = new List<string>();
            // For "Foo" the pattern is ".Foo.": "com.acme.Foo.helper.plist" matches, while
            // "FooDaemon.plist" does not. Uppercasing both strings makes the Contains check ignore
            // case.
            string dotAppName = string.Format(".{0}.", appName);
            foreach (var file in files)
            {
                // One scanned event per file, whether it matches or not.
                OnAssociatedItemScanned();
                if (file.Name.ToUpper().Contains(dotAppName.ToUpper()))
                {
                    paths.Add(file.FullName);
                }
            }
            return paths.Count > 0;
        }
    }
}
