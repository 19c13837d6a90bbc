/*
 * Fixes the three junk groups at explicit values: logs 0, caches 1, trash 2.
 */
using SystemToolsMac.DuplicatedFiles;
using SystemToolsMac.LargeOldFiles;

namespace Engine.Mac
{
    public enum JunkShredderGroup
    {
        LogFile = 0,
        CachedFile = 1,
        TrashFile = 2
    }
}
