/*
 * Event data carrying one duplicate-file item with a count and a byte total; only this class or a
 * subclass can set them.
 */
using System;

namespace SharedDesktop.FileDuplicates
{
    public class FileDuplicateEventArgs:EventArgs
    {
        public FileDuplicateEventArgs()
        {
        }

        public long Total { get; protected set; }
        public long TotalBytes { get; protected set; }
        public IFileDuplicateItem Item { get; protected set; }
    }
}
