/*
 * Event data for one duplicate-file item, with running totals of items found and their bytes; both
 * totals default to 0 when omitted.
 */
using System;

namespace SystemToolsMac.DuplicatedFiles
{
    public class DuplicatedFilesEventArgs : EventArgs
    {
        public DuplicatedFilesEventArgs(IDuplicatedFilesItem item, long totalFound = 0, long totalBytes = 0)
        {
            Item = item;
            TotalFound = totalFound;
            TotalFoundBytes = totalBytes;
        }

        public IDuplicatedFilesItem Item { get; private set; }
        public long TotalFound { get; private set; }
        public long TotalFoundBytes { get; private set; }
    }
}
