/*
 * Carries the byte count reported with each AssociatedItemFound event; directory entries report
 * zero.
 */
using System;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
    public class AssociatedItemEventArgs : EventArgs
    {
        public AssociatedItemEventArgs(long fileSize)
        {
            FileSize = fileSize;
        }

        public long FileSize { get; private set; }
    }
}
