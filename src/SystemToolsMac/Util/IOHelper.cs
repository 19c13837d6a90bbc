/*
 * Static checks on paths: a file or folder counts as an alias when NSFileManager reports its type
 * as a symbolic link, and as hidden when its name starts with a dot. The overloads taking wrappers
 * pass on FullName for the alias test and Name for the hidden test.
 */
using System;
using Foundation;
using SystemToolsMac.Interfaces;

namespace SystemToolsMac.Util
{
    public static class IOHelper
    {
        public static bool FileIsAlias(IFileInfo fileInfo)
        {
            return FileIsAlias(fileInfo.FullName);
        }

        public static bool FileIsAlias(string filePath)
        {
            // The attribute lookup does not follow a final symbolic link, so a link reports its
            // own type rather than its target's.
            var attributes = NSFileManager.DefaultManager.GetAttributes(filePath);
            // A path without attributes (removed, or unreadable) is not an alias.
            return attributes?.Type == NSFileType.SymbolicLink;
        }

        public static bool DirectoryIsAlias(IDirectoryInfo directoryInfo)
        {
            return DirectoryIsAlias(directoryInfo.FullName);
        }

        public static bool DirectoryIsAlias(string directoryPath)
        {
            var attributes = NSFileManager.DefaultManager.GetAttributes(directoryPath);
            return attributes?.Type == NSFileType.SymbolicLink;
        }

        public static bool FileIsHidden(IFileInfo fileInfo)
        {
            return FileIsHidden(fileInfo.Name);
        }

        public static bool FileIsHidden(string fileName)
        {
            // Ordinal test on the first character: ".DS_Store" is hidden and "notes.txt" is not;
            // an empty name is not hidden.
            return fileName.StartsWith(".", StringComparison.Ordinal);
        }

        public static bool DirectoryIsHidden(IDirectoryInfo directoryInfo)
        {
            return DirectoryIsHidden(directoryInfo.Name);
        }

        public static bool DirectoryIsHidden(string directoryName)
        {
            return directoryName.StartsWith(".", StringComparison.Ordinal);
        }
    }
}
