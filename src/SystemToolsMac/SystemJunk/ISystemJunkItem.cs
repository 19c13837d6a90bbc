/*
 * Describes one junk file from the system scan by name, paths, size, modification time and
 * deletion state; read-only IsCacheFile and IsLogFile classify it.
 */
using AppKit;
using Foundation;

namespace SystemToolsMac.SystemJunk
{
    public interface ISystemJunkItem
    {
        string FileName { get; set; }
        string ParentPath { get; set; }
        string FullPath { get; set; }
        long FileSize { get; set; }
        long LastModifiedUtc { get; set; }
        bool DeletePending { get; set; }
        bool HasBeenDeleted { get; set; }

        bool IsCacheFile { get; }
        bool IsLogFile { get; }

        void Dispose();
    }
}
