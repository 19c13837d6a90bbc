using System.IO;
using Engine.Mac;
using Foundation;
using SystemToolsMac.Interfaces;

namespace System {
    public static class FSExtensions
    {
        /// <summary>
        /// Every overload only forwards the full path to the privileged helper; none of them checks
        /// that the item exists first.
        /// </summary>
        public static void DeleteAsRoot(this IFileInfo fileInfo)
        {
            PrivellegedFS.RemoveItemAtPath(fileInfo.FullName);
        }

        public static void DeleteAsRoot(this IDirectoryInfo directoryInfo)
        {
            PrivellegedFS.RemoveItemAtPath(directoryInfo.FullName);
        }

        public static void DeleteAsRoot (this DirectoryInfo directory) {
            PrivellegedFS.RemoveItemAtPath (directory.FullName);
        }

        public static void RemoveItemAsRootAtPath(this NSFileManager manager, string path)
        {
            PrivellegedFS.RemoveItemAtPath(path);
        }
    }
}
