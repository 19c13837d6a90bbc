/*
 * Reads details about an application bundle or file on disk. It takes the version from the
 * bundle's property list and gets the icon and type through the shared NSWorkspace.
 */
using System.IO;
using AppKit;
using Foundation;

namespace Util
{
    public static class AppsHelper
    {
        /// <summary>
        /// Looks for appPath/Contents/info.plist. CFBundleShortVersionString is preferred, and
        /// CFBundleVersion is the fallback. Returns null if the folder or file is missing, if the
        /// plist cannot be read, or if neither key is present. If a key holds something other than
        /// a string, the as-cast also yields null.
        /// </summary>
        public static string GetVersionForApp(string appPath)
        {
            var contentsPath = Path.Combine(appPath, "Contents");
            if (Directory.Exists(contentsPath))
            {
                var infoPlistPath = Path.Combine(contentsPath, "info.plist");
                if (File.Exists(infoPlistPath))
                {
                    var dict = NSDictionary.FromFile(infoPlistPath);
                    NSString versionStringKey = new NSString("CFBundleShortVersionString");
                    NSString bundleVersionKey = new NSString("CFBundleVersion");
                    if (dict != null)
                    {
                        if (dict.ContainsKey(versionStringKey))
                            return (string)(dict[versionStringKey] as NSString);
                        if (dict.ContainsKey(bundleVersionKey))
                            return (string)(dict[bundleVersionKey] as NSString);
                    }
                }
            }
            return null;
        }

        public static NSImage GetIconForFile(string appPath)
        {
            var workspace = NSWorkspace.SharedWorkspace;
            return workspace.IconForFile(appPath);
        }

        /// <summary>
        /// Any error from NSWorkspace is discarded, so the caller only sees the returned type
        /// string.
        /// </summary>
        public static string GetKindForFile(string appPath)
        {
            NSError ignored = null;
            return NSWorkspace.SharedWorkspace.TypeOfFile(appPath, out ignored);
        }
    }
}
