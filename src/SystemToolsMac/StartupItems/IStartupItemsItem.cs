/*
 * Describes a startup entry by path and name, keeping its current and wanted enabled states apart,
 * with file flag, icon and size.
 */
using AppKit;
using Foundation;

namespace SystemToolsMac.StartupItems
{
    public interface IStartupItemsItem
    {
        string AppPath { get; }
        string DisplayName { get; }

        bool IsActiveRealState { get; set; }
        bool IsActiveDesiredState { get; set; }
        bool HasBeenDeleted { get; set; }
        bool IsFile { get; set; }

        NSImage Icon { get; set; }
        long Size { get; set; }

    }
}
