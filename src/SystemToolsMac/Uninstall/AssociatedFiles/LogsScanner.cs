/*
 * Finds log files and log folders for the uninstall item under Library/Logs in the user and local
 * domains. Loose files whose name begins with the display name plus ".log" are added one by one
 * through AddFile. Folders whose name equals the display name have all their contents added
 * through AddChildItems, though the folder itself is not added. Both matchers ignore case, raise
 * AssociatedItemScanned once per entry they look at, and return the matched full paths.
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
    public class LogsScanner : AbstractAssociatedFileScanner
    {
        List<string> _searchPaths;

        public LogsScanner(IUninstallItem item) 
            :base(item)
        {
        }

        public override AssociatedType AssociatedType
        {
            get
            {
                return AssociatedType.Logs;
            }
        }

        public override IList<string> SearchPaths
        {
            get
            {
                if (_searchPaths == null)
                {
                    // Library paths are deduplicated before "Logs" is appended; the result is
                    // cached after the first read.
                    List<string> standardLogPaths = new List<string>();
                    standardLogPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.User, true));
                    standardLogPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.LibraryDirectory, NSSearchPathDomain.Local, true));

                    _searchPaths = new List<string>();
                    foreach (var path in standardLogPaths.Distinct())
                    {
                        _searchPaths.Add(Path.Combine(path, "Logs"));
                    }
                }
                return _searchPaths;
            }
        }

        public override void FindAssociatesForPath(string folderPath)
        {
            try
            {
                //<LEVEL 1> subfolders and files named "<AppName>.log" in ~/Library/Logs/
                IEnumerable<IFileInfo> childFiles = ChildFiles(folderPath);
                // ChildDirectories is an iterator, so the folder listing is not read here but when
                // AppNameMatchesFolderName loops over it, after the files are handled.
                IEnumerable<IDirectoryInfo> childDirs = ChildDirectories(folderPath);

                List<string> matchedFilePaths;
                if (AppNamePartOfFileName(childFiles, _uninstallItem.DisplayName, out matchedFilePaths))
                {
                    foreach (var filePath in matchedFilePaths)
                    {
                        AddFile(new FileInfoWrapper(filePath));
                    }
                }

                List<string> matchedDirPaths;
                if (AppNameMatchesFolderName(childDirs, _uninstallItem.DisplayName, out matchedDirPaths))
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

        internal bool AppNamePartOfFileName(IEnumerable<IFileInfo> files, string appName, out List<string> filePaths)
        {
            filePaths = new List<string>();
            // Prefix test on "<name>.log", ignoring case: for "Foo", "foo.log" and "Foo.log.1"
            // match, while "Foo.txt" and "FooBar.log" do not.
            string logFileName = string.Format("{0}.log", appName);
            foreach (var file in files)
            {
                OnAssociatedItemScanned();
                if (file.Name.StartsWith(logFileName, StringComparison.OrdinalIgnoreCase))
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
                // Exact name match, ignoring case; a folder named "Foo Logs" is not taken for
                // "Foo".
                if (directory.Name.Equals(appName, StringComparison.OrdinalIgnoreCase))
                {
                    directoryPaths.Add(directory.FullName);
                }
            }
            return directoryPaths.Count > 0;
        }
    }
}
