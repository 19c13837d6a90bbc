using System;

namespace SharedDesktop.FileDuplicates
{
    /// <summary>
    /// Base arguments for duplicate-file events. The setters are protected, so only derived
    /// argument types fill in the values.
    /// </summary>
    public class FileDuplicateEventArgs:EventArgs
    {
        public FileDuplicateEventArgs()
        {
        }

        public long Total { get; protected set; }
        public long TotalBytes { get; protected set; }
        public IFileDuplicateItem Item { get; protected set; }
    }

    public class FileDuplicateItemScannedEventArgs : FileDuplicateEventArgs
    {
        /// <summary>
        /// The counts are running totals at the moment this item was scanned, not the size of the
        /// item alone.
        /// </summary>
        public FileDuplicateItemScannedEventArgs(long scannedCount, long scannedByteCount, IFileDuplicateItem scannedItem)
        {
            Total = scannedCount;
            TotalBytes = scannedByteCount;
            Item = scannedItem;
        }
    }
}
