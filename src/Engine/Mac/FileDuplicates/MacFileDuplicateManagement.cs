/*
 * Provides the Mac item and group types to the shared duplicate-file logic, which calls these two
 * factory methods. It also converts each file's creation time into the integer timestamp that
 * items keep.
 */
using System;
using SharedDesktop.FileDuplicates;
using SystemToolsMac;

namespace Engine.Mac.FileDuplicates
{
    /// <summary>
    /// Finds duplicate files in the user's folders (see AbstractFileDuplicatesManagement) with Mac
    /// groups and items.
    /// </summary>
    public class MacFileDuplicateManagement : AbstractFileDuplicatesManagement
    {
        public MacFileDuplicateManagement(bool addDefaultWhitelistExtensions) : base(addDefaultWhitelistExtensions)
        {
        }

        /// <summary>
        /// The id under which this scanner is known, taken from ScannerID.
        /// </summary>
        public int ScannerType => ScannerID.DuplicateFiles;

        protected override IFileDuplicateGroup CreateFileDuplicateGroup(IFileDuplicateItem fileDuplicateItem, string fileHash)
        {
            return new MacFileDuplicateGroup(fileDuplicateItem, fileHash);
        }

        protected override IFileDuplicateItem CreateFileDuplicateItem(string filePath, long size, DateTime creationTimeUtc)
        {
            // Converts the creation time to whole seconds since the Unix epoch and casts the
            // result to int. The epoch itself maps to 0.
            return new MacFileDuplicateItem(filePath, size, (int)new DateTimeOffset(creationTimeUtc).ToUnixTimeSeconds());
        }
    }
}
