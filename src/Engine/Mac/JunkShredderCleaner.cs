/*
 * Removes the junk shredder items a user picked by sending cached and log files to a
 * SystemJunkCleaner and trash items to a TrashTidyCleaner. Both inner cleaners share this
 * cleaner's delete actions, which remove paths through PrivilegedFS. Their progress reports are
 * mapped back by full path to the original JunkShredderItem, and each one is raised again with a
 * running index and byte total. Implementation resets those counters, runs the system junk pass,
 * then walks the trash items one by one.
 */
namespace Engine.Mac {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Utilizr.Logging;
    using SystemToolsMac;
    using SystemToolsMac.Wrappers;
    using SystemToolsMac.SystemJunk;
    using SystemToolsMac.TrashTidy;

    public class JunkShredderItemEventArgs : EventArgs {
        /// <summary>
        /// Every counter defaults to zero; this cleaner fills only the item and the three cleaning
        /// values.
        /// </summary>
        public JunkShredderItemEventArgs(JunkShredderItem item,
            long totalScanned = 0L, long totalScannedBytes = 0L,
            long totalFound = 0L, long totalFoundBytes = 0L,
            long cleaningIndex = 0, long cleaningTotal = 0, long cleaningBytes = 0L) {

            Item = item;

            TotalScanned = totalScanned;
            TotalScannedBytes = totalScannedBytes;

            TotalFound = totalFound;
            // The totalFoundBytes argument is stored as TotalBytes.
            TotalBytes = totalFoundBytes;

            CleaningIndex = cleaningIndex;
            CleaningTotal = cleaningTotal;
            CleaningBytes = cleaningBytes;
        }

        public JunkShredderItem Item { get; private set; }

        public long TotalScanned { get; set; }
        public long TotalScannedBytes { get; set; }

        public long TotalFound { get; private set; }
        public long TotalBytes { get; private set; }

        public long CleaningIndex { get; private set; }
        public long CleaningTotal { get; private set; }
        public long CleaningBytes { get; private set; }
    }

    public class JunkShredderItem {
        
        private readonly bool _isFile;

        public JunkShredderItem(JunkShredderGroup group, string filePath, long bytes, bool isFile) {
            Group = group;
            FullPath = filePath;
            Bytes = bytes;
            _isFile = isFile;
        }

        public JunkShredderGroup Group { get; private set; }

        public long Bytes { get; private set; }

        public string FullPath { get; private set; }

        public bool DeletePending { get; set; }

        public bool IsFile {
            get {
                return _isFile;
            }
        }

        /// <summary>
        /// Only the negation of the flag given to the constructor; the file system is not checked.
        /// </summary>
        public bool IsDirectory {
            get {
                return !IsFile;
            }
        }
    }

    public class JunkShredderCleaner : AbstractCleaner<JunkShredderItemEventArgs> {
        private readonly SystemJunkCleaner _systemJunkCleaner;
        private readonly TrashTidyCleaner _trashTidyCleaner;
        private readonly IEnumerable<GroupedJunkShredderItem> _toClean;

        private int _cleaningIndex;
        private long _previouslyCleanedBytes;
        private readonly Dictionary<string, JunkShredderItem> _itemsByPath = new Dictionary<string, JunkShredderItem>();

        // Items that need privileged access are removed through the helper. Each item the two
        // cleaners remove is reported with the running count and bytes.
        public JunkShredderCleaner(IEnumerable<GroupedJunkShredderItem> toClean)
            : base((f) => PrivilegedFS.RemoveItemAtPath(f.FullName), (d) => PrivilegedFS.RemoveItemAtPath(d.FullName)) {
            // Kept as a lazy sequence and enumerated again on every run of Implementation.
            _toClean = toClean;
            foreach (var item in toClean.SelectMany((p) => p.SubItems))
                _itemsByPath[item.FullPath] = item;

            // Both inner cleaners are given the same CustomIFileDeleteAction and
            // CustomIDirectoryDeleteAction, so their deletions go through the same actions as this
            // cleaner's.
            _systemJunkCleaner = new SystemJunkCleaner(CustomIFileDeleteAction, CustomIDirectoryDeleteAction);
            // Inner progress is matched by path only, so an inner item whose path was not in the
            // map produces no report.
            _systemJunkCleaner.CleanerProgress += (s, e) => OnItemCleaned(e.Item.FullPath);
            _trashTidyCleaner = new TrashTidyCleaner(CustomIFileDeleteAction, CustomIDirectoryDeleteAction);
            _trashTidyCleaner.CleanerProgress += (s, e) => OnItemCleaned(e.Item.FullPath);
        }

        private void OnItemCleaned(string path) {
            JunkShredderItem item;
            // Duplicate paths collapse to one map entry, so cleaningTotal counts distinct paths.
            if (!_itemsByPath.TryGetValue(path, out item))
                return;

            _previouslyCleanedBytes += item.Bytes;
            // Post-increment makes the first report index 0. Example: items of 100 and 250 bytes
            // give (index 0, bytes 100) then (index 1, bytes 350), with total 2 both times.
            OnCleanerProgress(new JunkShredderItemEventArgs(item, cleaningIndex: _cleaningIndex++, cleaningTotal: _itemsByPath.Count, cleaningBytes: _previouslyCleanedBytes));
        }

        internal override void Implementation() {
            // Counters are reset so a second run does not carry on from the previous totals.
            _cleaningIndex = 0;
            _previouslyCleanedBytes = 0;

            Func<JunkShredderGroup, bool> isSystemJunk = (group) => {
                return group == JunkShredderGroup.CachedFile || group == JunkShredderGroup.LogFile;
            };

            var systemJunk = _toClean
                .Where((p) => isSystemJunk(p.Group))
                .SelectMany((p) => p.SubItems)
                .ToList()
                .ConvertAll((p) =>
                    new SystemJunkItem(
                        new FileInfoWrapper(p.FullPath),
                        p.Group == JunkShredderGroup.LogFile,
                        p.Group == JunkShredderGroup.CachedFile) {
                            DeletePending = true
                }
            );

            // The system junk cleaner is not started at all when no cached or log items were
            // chosen.
            if (systemJunk.Any()) {
                _systemJunkCleaner.ContinueCleaning = true;
                // Results are set before StartCleaningImpl so that call has the items to work on.
                _systemJunkCleaner.SetResults(systemJunk);

                _systemJunkCleaner.StartCleaningImpl();
            }

            var trashJunk = _toClean
                .Where((p) => p.Group == JunkShredderGroup.TrashFile)
                .SelectMany((p) => p.SubItems);

            _trashTidyCleaner.ContinueCleaning = true;

            // Trash items are cleaned one at a time, and a failure is logged and skipped so the
            // rest still get cleaned. Items inside a folder removed before them went with it, so
            // they are only counted, as the trash cleaner counts them.
            var removedFolders = new List<string>();
            foreach (var item in trashJunk) {
                // The separator is appended so that a sibling such as /x/foo2 is not taken as
                // lying inside a removed /x/foo.
                if (removedFolders.Any((p) => item.FullPath.StartsWith(p + System.IO.Path.DirectorySeparatorChar))) {
                    OnItemCleaned(item.FullPath);
                    continue;
                }
                try {
                    TrashTidyItem trashItem;
                    if (item.IsFile) {
                        trashItem = new TrashTidyItem(new FileInfoWrapper(item.FullPath));
                    }
                    else {
                        trashItem = new TrashTidyItem(new DirectoryInfoWrapper(item.FullPath));
                    }
                    trashItem.DeletePending = true;
                    _trashTidyCleaner.CleanItem(trashItem);
                    // A folder is recorded only after CleanItem returns; if it throws, the catch
                    // below runs and later items under it are tried on their own.
                    if (!item.IsFile)
                        removedFolders.Add(item.FullPath);
                }
                catch (Exception e) {
                    // The exception is logged and the loop moves on, and that item gets no
                    // progress report from this loop.
                    Log.Exception(e);
                }
            }
        }
    }
}
