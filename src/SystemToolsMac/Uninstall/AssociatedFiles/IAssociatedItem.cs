/*
 * Sorts files tied to an application into ten kinds, and describes one such file by name, path,
 * size, file-or-folder flag and deletion flag.
 */
namespace SystemToolsMac.Uninstall.AssociatedFiles
{
    public enum AssociatedType
    {
        ApplicationSupport,
        Cache,
        Containers,
        CrashReported,
        LaunchAgents,
        LaunchDaemons,
        Logs,
        Preferences,
        PreferencePanes,
        SavedApplicationState
    }

    public interface IAssociatedItem
    {
        string Name { get; }
        string FullPath { get; }
        long Size { get; }
        bool IsFile { get; }
        bool HasBeenDeleted { get; set; }

        /// <summary>
        /// Read-only, so an item's kind cannot be changed after it is created.
        /// </summary>
        AssociatedType AssociatedType { get; }
    }
}
