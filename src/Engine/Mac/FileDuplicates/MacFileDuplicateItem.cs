/*
 * Represents one file found in a duplicate group, holding its path, size and creation timestamp.
 * It reports changes to its pending-delete mark through an event and can reveal the file or its
 * folder in the desktop shell.
 */
using System;
using System.IO;
using AppKit;
using Foundation;
using SharedDesktop.FileDuplicates;

namespace Engine.Mac.FileDuplicates
{
    /// <summary>
    /// One file of a duplicate group; an NSObject so that groups can hand their items to Cocoa.
    /// </summary>
    [Register("MacFileDuplicateItem")]
    public class MacFileDuplicateItem : NSObject, IFileDuplicateItem
    {
        public event EventHandler IsDeletePendingChanged;

        private bool _isDeletePending;

        /// <summary>
        /// MacFileDuplicateManagement passes the creation time as Unix seconds.
        /// </summary>
        public MacFileDuplicateItem(string filePath, long size, int timestamp)
        {
            FilePath = filePath;
            Size = size;
            Timestamp = timestamp;
        }

        /// <summary>
        /// FileName and FolderPath are derived from FilePath on every read, so they follow any
        /// change to it.
        /// </summary>
        public string FileName => Path.GetFileName(FilePath);
        public string FolderPath => Path.GetDirectoryName(FilePath);
        public string FilePath { get; set; }
        public long Size { get; set; }
        public int Timestamp { get; set; }
        public bool WarnAllCopiesPendingDelete { get; set; }

        public bool IsDeletePending
        {
            get { return _isDeletePending; }
            set
            {
                // Setting the same value again returns early, so IsDeletePendingChanged fires only
                // on a real change.
                if (_isDeletePending == value)
                    return;

                _isDeletePending = value;
                IsDeletePendingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void ShowFile()
        {
            // Selects the file inside its folder rather than opening the file.
            NSWorkspace.SharedWorkspace.SelectFile(FilePath, FolderPath);
        }

        public void ShowFolder()
        {
            // Opens the containing folder itself.
            NSWorkspace.SharedWorkspace.OpenFile(FolderPath);
        }
    }
}
