/*
 * Lists the scan kinds; NONE comes first and takes value 0, so an unset ScanType reads as NONE.
 */
using SystemToolsMac.DuplicatedFiles;
using SystemToolsMac.LargeOldFiles;
using SystemToolsMac.StartupItems;
using SystemToolsMac.Uninstall.AssociatedFiles;
using SystemToolsMac.SystemJunk;
using SystemToolsMac.TrashTidy;

namespace Engine.Mac
{
    public enum ScanType
    {
        NONE,
        QUICK,
        SYSTEM
    }
}
