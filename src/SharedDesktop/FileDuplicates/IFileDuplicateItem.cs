/*
 * Contract for one file in a duplicate group: its location, size and timestamp, a delete-pending
 * flag with its change event, and actions to show it.
 */
using System;

namespace SharedDesktop.FileDuplicates
{
    public interface IFileDuplicateItem
    {
        event EventHandler IsDeletePendingChanged;

        string FileName { get; }
        string FolderPath { get; }
        string FilePath { get; set; }
        long Size { get; set; }
        int Timestamp { get; set; }
        bool IsDeletePending { get; set; }

        bool WarnAllCopiesPendingDelete { get; set; }

        void ShowFile();
        void ShowFolder();
    }
}
