/*
 * Describes one duplicate-files row: a file with its own size, the combined size of its copies,
 * the copies and their count, plus selection and deletion flags, list positions, icon and modified
 * date.
 */
using System;
using AppKit;
using Foundation;

namespace SystemToolsMac.DuplicatedFiles
{
    public interface IDuplicatedFilesItem
    {
        string AppPath { get; }
        string DisplayName { get; }

        long FileSize { get; set; }
        long TotalFileSize { get; set; }
        NSObject[] DuplicatedFilesArray { get; set; }
        int NumDuplicates { get; set; }

        /// <summary>
        /// DuplicatedFilesScanner.SetScope reads this flag on directory rows to decide which
        /// folders to search.
        /// </summary>
        bool IsActiveRealState { get; set; }
        bool IsActiveDesiredState { get; set; }
        bool DeletePending { get; set; }
        bool HasBeenDeleted { get; set; }

        int Index { get; set; }
        int ParentIndex { get; set; }

        NSImage Icon { get; set; }
        string ModifiedDate { get; set; }
        bool CanBeRemoved { get; set; }

    }
}
