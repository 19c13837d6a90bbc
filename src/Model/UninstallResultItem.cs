/*
 * Wraps one uninstallable application as a list row. Its disk size and icon are looked up on first
 * use and kept for later reads.
 */
using System;
using Engine.Mac;
using SystemToolsMac.Uninstall;
using Utilizr.FileSystem;
using Utilizr.Conversion;
using Util;
using AppKit;

namespace Model
{
	public class UninstallResultItem: BaseListItem
	{
		public UninstallItem Item;

        long? _Bytes;
	    public long Bytes
	    {
            get
            {
                if (!_Bytes.HasValue)
                {
                    long bytes;
                    long count;
                    // The file count is discarded. Only the total bytes under AppPath are cached,
                    // so the directory walk runs once per row.
                    FileSystem.CalculateChildren(Item.AppPath, out count, out bytes);
                    _Bytes = bytes;
                }
                return _Bytes ?? 0;
            }
        }


        public string Version
        {
            get
            {
                return AppsHelper.GetVersionForApp (Item.AppPath);
            }
        }

        public string Size
        {
            get
            {
                return Bytes.ToBytesString (2);
            }
        }

        NSImage _Icon;
        public NSImage Icon
        {
            get
            {
                // A null icon result is not cached, so the lookup repeats on each read until it
                // returns an image.
                if (_Icon == null)
                    _Icon = AppsHelper.GetIconForFile (Item.AppPath);
                return _Icon;
            }
        }
    }
}
