/*
 * Event data holding one startup item; Item and ScannedItemCount have public setters, so they can
 * be changed after construction.
 */
using System;

namespace SystemToolsMac.StartupItems
{
    public class StartupItemsEventArgs : EventArgs
    {
        public StartupItemsEventArgs(IStartupItemsItem item)
        {
            Item = item;
        }

        public int ProcessingIndex { get; private set; }
        public int ProcessingTotal { get; private set; }
        public int ScannedItemCount { get; set; }
        public IStartupItemsItem Item { get; set; }
    }
}
