/*
 * Describes a file found by the large and old search: name and paths, size, a modification time
 * held as a long, separate large and old flags, and deletion state.
 */
using AppKit;
using Foundation;

namespace SystemToolsMac.LargeOldFiles
{
    public interface ILargeOldFileItem
    {
        string FileName { get; set; }
        string ParentPath { get; set; }
        string FullPath { get; set; }
        long FileSize { get; set; }
        long LastModifiedUtc { get; set; }

        bool IsOld { get; set; }
        bool IsLarge { get; set; }
        bool DeletePending { get; set; }
        bool HasBeenDeleted { get; set; }


        void Dispose();
    }
}
