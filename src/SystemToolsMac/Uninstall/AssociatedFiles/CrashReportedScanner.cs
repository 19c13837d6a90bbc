/*
 * Finds crash report files for the uninstall item in the CrashReporter folder under user and local
 * Application Support. Only loose files are examined. A file whose name starts with the display
 * name followed by an underscore is passed to AddFile, which skips aliases, records the file with
 * its size on the uninstall item and raises AssociatedItemFound. Subfolders of CrashReporter are
 * not looked at.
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
    public class CrashReportedScanner : AbstractAssociatedFileScanner
    {
        List<string> _searchPaths;

        public CrashReportedScanner(IUninstallItem item) 
            :base(item)
        {
        }

        public override AssociatedType AssociatedType
        {
            get
            {
                return AssociatedType.CrashReported;
            }
        }

        public override IList<string> SearchPaths
        {
            get
            {
                // Application Support paths are deduplicated, then "CrashReporter" is appended to
                // each; the list is built on the first read and cached.
                if (_searchPaths == null)
                {
                    List<string> standardSearchPaths = new List<string>();
                    standardSearchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.User, true));
                    standardSearchPaths.AddRange(NSSearchPath.GetDirectories(NSSearchPathDirectory.ApplicationSupportDirectory, NSSearchPathDomain.Local, true));

                    _searchPaths = new List<string>();
                    foreach (var path in standardSearchPaths.Distinct())
                    {
                        _searchPaths.Add(Path.Combine(path, "CrashReporter"));
                    }
                }
                return _searchPaths;
            }
        }

        public override void FindAssociatesForPath(string folderPath)
        {
            try
            {
                //<LEVEL 1> App named files beginning with "<appname>_" in ~/Library/Application Support/CrashReporter/
                IEnumerable<IFileInfo> childFiles = ChildFiles(folderPath);

                List<string> matchedFilePaths;
                if (FileNameStartsWithAppName(childFiles, _uninstallItem.DisplayName, out matchedFilePaths))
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

        internal bool FileNameStartsWithAppName(IEnumerable<IFileInfo> files, string appName, out List<string> filePaths)
        {
            filePaths = new List<string>();
            // The prefix is the display name plus "_", compared ignoring case: for "Foo",
            // "foo_report.plist" matches, while "FooBar_report.plist" and "Foo.plist" do not.
            // Every file examined raises one scanned event, matched or not.
            string appNamePrefix = string.Format("{0}_", appName);
            foreach (var file in files)
            {
                OnAssociatedItemScanned();
                if (file.Name.StartsWith(appNamePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    filePaths.Add(file.FullName);
                }
            }
            // True when any file matched; filePaths is a fresh list either way.
            return filePaths.Count > 0;
        }
    }
}
