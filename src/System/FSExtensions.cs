/*
 * Gives file, directory and NSFileManager objects a privileged delete. Each extension passes one
 * full path to PrivilegedFS.RemoveItemAtPath, so every call blocks until the helper finishes and
 * throws the error it reports.
 */
using System.IO;
using Engine.Mac;
using Foundation;
using SystemToolsMac.Interfaces;

namespace System {
    public static class FSExtensions
    {
        public static void DeleteAsRoot(this IFileInfo fileInfo)
        {
            PrivilegedFS.RemoveItemAtPath(fileInfo.FullName);
        }

        public static void DeleteAsRoot(this IDirectoryInfo directoryInfo)
        {
            PrivilegedFS.RemoveItemAtPath(directoryInfo.FullName);
        }

        public static void DeleteAsRoot (this DirectoryInfo directory) {
            PrivilegedFS.RemoveItemAtPath (directory.FullName);
        }

        public static void RemoveItemAsRootAtPath(this NSFileManager manager, string path)
        {
            PrivilegedFS.RemoveItemAtPath(path);
        }
    }
}
