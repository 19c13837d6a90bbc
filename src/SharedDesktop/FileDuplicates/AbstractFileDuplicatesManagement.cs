/*
 * Finds files with identical content and deletes chosen ones, running each job as a background
 * action. A scan walks each root depth-first through HandleDirectory and HandleFile, filters out
 * hidden, blacklisted and non-whitelisted entries, and hashes each non-empty file. It groups files
 * by that hash in _results, and derived classes supply the group and item objects. A clean deletes
 * a given list of items. Scan and clean share IsWorking under WORK_LOCK, so only one runs at a
 * time, and progress is reported through events that go through a rate limiter unless RateLimit is
 * overridden to false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utilizr;
using Utilizr.Async;
using Utilizr.Conversion;
using Utilizr.Crypto;
using Utilizr.Extensions;
using Utilizr.FileSystem;
using Utilizr.Info;
using Utilizr.Logging;
using SharedDesktop;
using SharedDesktop.FileDuplicates;

namespace SharedDesktop.FileDuplicates
{
    public abstract class AbstractFileDuplicatesManagement
    {
        #region Fields

        /// <summary>
        /// Running totals copied into event args; Reset zeroes all eight at the start of every scan
        /// and every clean. Found totals leave out the first file seen with each hash, and deleted
        /// and failed totals are kept apart.
        /// </summary>
        private long _totalScannedCount;
        private long _totalScannedByteCount;
        private long _totalFoundCount;
        private long _totalFoundByteCount;
        private long _totalDeletedCount;
        private long _totalDeletedByteCount;
        private long _totalDeletedFailedCount;
        private long _totalDeletedFailedByteCount;

        /// <summary>
        /// Guards checking IsWorking and setting it to true as one step, so two start calls at once
        /// cannot both launch a job.
        /// </summary>
        private readonly object WORK_LOCK = new object();
        /// <summary>
        /// Maps a content hash to the group of files sharing it; a group exists as soon as one file
        /// with that hash is seen, before it has any duplicate.
        /// </summary>
        private readonly Dictionary<string, IFileDuplicateGroup> _results;

        private RateLimiter _rateLimiter;
        #endregion

        #region Constructors

        /// <summary>
        /// With addDefaultWhitelistExtensions false the whitelist starts empty, and until entries
        /// are added every file fails IsValidExtension and nothing is counted.
        /// </summary>
        public AbstractFileDuplicatesManagement(bool addDefaultWhitelistExtensions)
        {
            _rateLimiter = new RateLimiter(50);

            BlacklistedDescendantDirectories = new List<string>();
            WhitelistFileExtensions = new List<string>();

            if (addDefaultWhitelistExtensions) {
                WhitelistFileExtensions.AddRange(FileExtensions.Documents);
                WhitelistFileExtensions.AddRange(FileExtensions.Music);
                WhitelistFileExtensions.AddRange(FileExtensions.Photos);
                WhitelistFileExtensions.AddRange(FileExtensions.Videos);
            }

            _results = new Dictionary<string, IFileDuplicateGroup>();
        }

        #endregion

        #region Properties

        public static string LogCat { get { return "file-duplicates"; } }

        public bool IsWorking { get; protected set; }
        /// <summary>
        /// Both are polled only on entering each directory and file during a scan; the clean loop
        /// checks neither.
        /// </summary>
        public bool IsPaused { get; set; }
        public bool StopWork { get; set; }

        public bool IncludeHiddenItems { get; set; }

        /// <summary>
        /// A derived class can override this to false so the hooks below raise their events
        /// directly instead of through _rateLimiter.
        /// </summary>
        public virtual bool RateLimit { get { return true; } }

        /// <summary>
        /// IsBlacklisted matches these as case-insensitive path prefixes; StartScanAsync appends to
        /// this list and never clears it, so entries from earlier scans still apply.
        /// </summary>
        public List<string> BlacklistedDescendantDirectories { get; protected set; }
        public List<string> WhitelistFileExtensions { get; protected set; }

        /// <summary>
        /// Builds a new list on every read, keeping only groups whose HasDuplicates is true.
        /// </summary>
        public List<IFileDuplicateGroup> DuplicateGroups { get { return _results.Where(p => p.Value.HasDuplicates).Select(p => p.Value).ToList(); } }

        public long DuplicateFileCount { get { return DuplicateGroups.Sum(p => p.AllItemsCount); } }

        #endregion

        #region Public functions

        /// <summary>
        /// On Windows it scans the user profile and blacklists the parent of %APPDATA% on Vista and
        /// later, or %APPDATA% itself before that. On macOS it scans home and blacklists Library
        /// and Applications. On any other platform the root list stays empty and the overload below
        /// throws ArgumentException.
        /// </summary>
        public virtual void StartScanAsync() {
            var availablePaths = new List<string>();
            var blacklisted = new List<string>();

          
            if(Platform.IsWindows) {
                availablePaths.Add(Environment.ExpandEnvironmentVariables("%USERPROFILE%"));

                var dir = Environment.ExpandEnvironmentVariables(@"%APPDATA%");
                if (Platform.IsVistaAndHigher && dir.IsNotNullOrEmpty())
                {
                    dir = new DirectoryInfo(dir).Parent.FullName;
                }

                blacklisted.Add(dir);
            } else if(Platform.IsMac) {
                var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                availablePaths.Add(home);
                blacklisted.Add(Path.Combine(home, "Library"));
                blacklisted.Add(Path.Combine(home, "Applications"));
            }


            StartScanAsync(availablePaths, blacklisted.ToArray());
        }

        /// <summary>
        /// Returns without doing anything while a scan or clean is already running; the blacklist
        /// passed in is merged into BlacklistedDescendantDirectories with exact duplicates removed.
        /// </summary>
        public void StartScanAsync(IList<string> directories, params string[] blacklistedDescendantDirectories)
        {
            if (directories.Count < 1)
            {
                throw new ArgumentException(string.Format("{0} doesn't contain any paths", "directories"));
            }

            lock (WORK_LOCK)
            {
                if (IsWorking)
                {
                    return;
                }

                if (blacklistedDescendantDirectories != null)
                {
                    BlacklistedDescendantDirectories.AddRange(blacklistedDescendantDirectories);
                    BlacklistedDescendantDirectories = BlacklistedDescendantDirectories.Distinct().ToList();
                }

                try
                {
                    IsWorking = true;
                    // Cleared here so a stop request left from an earlier scan does not abort this
                    // one.
                    StopWork = false;

                    // If BeginExecute throws, the catch puts IsWorking back so later starts are
                    // not refused.
                    AsyncHelper.BeginExecute(() =>
                                             {
                                                 StartScanImpl(directories);
                                             });
                }
                catch (Exception ex)
                {
                    IsWorking = false;

                    Log.Exception(LogCat, ex);
                }
            }
        }

        #endregion

        #region Protected functions

        protected abstract IFileDuplicateGroup CreateFileDuplicateGroup(IFileDuplicateItem fileDuplicateItem, string fileHash);

        protected abstract IFileDuplicateItem CreateFileDuplicateItem(string filePath, long size, DateTime creationTimeUtc);

        #endregion

        #region Private functions

        /// <summary>
        /// Also clears _results, so starting a clean empties DuplicateGroups from the previous
        /// scan.
        /// </summary>
        private void Reset()
        {
            _totalScannedCount = 0;
            _totalScannedByteCount = 0;
            _totalFoundCount = 0;
            _totalFoundByteCount = 0;
            _totalDeletedCount = 0;
            _totalDeletedByteCount = 0;
            _totalDeletedFailedCount = 0;
            _totalDeletedFailedByteCount = 0;

            _results.Clear();
        }

        private void StartScanImpl(IEnumerable<string> directories)
        {
            try
            {
                // ScanStarted fires before Reset, so its handlers still see the previous totals
                // and groups.
                OnScanStarted();
                Reset();

                foreach (var directoryPath in directories)
                {
                    HandleDirectory(new DirectoryInfo(directoryPath));
                }
            }
            catch (Exception ex)
            {
                Log.Exception(LogCat, ex);
            }
            finally
            {
                // IsWorking is cleared before ScanCompleted fires, so a handler may start the next
                // job. An exception that escapes a root, such as from building its DirectoryInfo,
                // ends the whole scan, but completion still fires.
                IsWorking = false;

                OnScanCompleted();
            }
        }

        #region ScanEx functions

        /// <summary>
        /// Checks the stop flag and waits out a pause, then skips a hidden or blacklisted directory
        /// together with its whole subtree. Subdirectories are handled before the directory's own
        /// files. If listing fails, for example when access is denied, the error is logged and the
        /// rest of this directory is skipped while the caller goes on with its siblings.
        /// </summary>
        private void HandleDirectory(DirectoryInfo directory)
        {
            if (StopWork)
            {
                Log.Info(LogCat, "Aborting due to {0}={1}", "StopWork", StopWork);
                return;
            }
            WaitUntilResumed();

            if (IsHiddenItem(directory.Attributes, directory.Name))
            {
                Log.Debug(LogCat, "{0} is a hidden directory. Skipping since {1}=true", directory.FullName, "IncludeHiddenItems");
                return;
            }

            if (IsBlacklisted(directory.FullName))
            {
                Log.Debug(LogCat, "{0} has been blacklisted, not recursing further down the tree: {1}", "directory", directory.FullName);
                return;
            }

            try
            {
                foreach (var subDirectory in directory.GetDirectories())
                {
                    HandleDirectory(subDirectory);
                }

                foreach (var file in directory.GetFiles())
                {
                    HandleFile(file);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(LogCat, ex);
            }
        }

        /// <summary>
        /// True when the path starts with any blacklist entry, ignoring case; an empty list
        /// blacklists nothing.
        /// </summary>
        internal bool IsBlacklisted(string path)
        {
            return BlacklistedDescendantDirectories.Any(p => path.StartsWith(p, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A name starting with a dot counts as hidden on every platform, as does the Hidden
        /// attribute, so .git is skipped unless IncludeHiddenItems is true, which turns both checks
        /// off.
        /// </summary>
        internal bool IsHiddenItem(FileAttributes attributes, string name)
        {
            if (IncludeHiddenItems) {
                return false;
            }

            if (name.StartsWith(".", StringComparison.Ordinal)) {
                return true;
            }

            return (attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
        }

        /// <summary>
        /// A file that passes the hidden and extension filters is counted and reported as scanned
        /// before the size check, so zero-byte files appear in the scanned totals but are never
        /// hashed or grouped.
        /// </summary>
        private void HandleFile(FileInfo file)
        {
            if (StopWork)
            {
                Log.Info(LogCat, "Aborting due to {0}={1}", "StopWork", StopWork);
                return;
            }
            WaitUntilResumed();

            try
            {
                if (IsHiddenItem(file.Attributes, file.Name))
                {
                    Log.Debug(LogCat, "{0} is a hidden file. Skipping since {1}=true", file, "IncludeHiddenItems");
                    return;
                }

                if (!IsValidExtension(file.Extension))
                {
                    Log.Debug(LogCat, "{0} does not meet valid extensions criteria", file);
                    return;
                }

                var fileItem = CreateFileDuplicateItem(file.FullName, file.Length, file.CreationTimeUtc);

                ++_totalScannedCount;
                _totalScannedByteCount += file.Length;

                OnItemScanned(fileItem);

                if (file.Length < 1L)
                {
                    Log.Debug(LogCat, "Filtering file with no contents (size = 0 bytes). File: {0}", file);
                    return;
                }

                string fileHash = string.Empty;

                // FileShare.Read fails to open a file another process holds open for writing; that
                // exception is logged below, after the file was already counted as scanned.
                using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    fileHash = Hash.MD5(fs);
                }

                if (string.IsNullOrEmpty(fileHash))
                {
                    Log.Debug(LogCat, "Failed to generate hash for file {0}", file.FullName);
                    return;
                }


                // Only the second and later files with a hash add to the found totals and raise
                // ItemFound: three identical 10-byte files give one group, a found count of 2 and
                // 20 found bytes.
                if (_results.ContainsKey(fileHash))
                {
                    //this is a duplicate!
                    _results[fileHash].AddDuplicate(fileItem);

                    ++_totalFoundCount;
                    _totalFoundByteCount += file.Length;

                    OnItemFound(fileItem, fileHash);
                }
                else
                {
                    // The first file with a hash starts a new group through the derived class, and
                    // no event is raised for it.
                    _results[fileHash] = CreateFileDuplicateGroup(fileItem, fileHash);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(LogCat, ex);
            }
        }

        /// <summary>
        /// Removes every dot and compares ignoring case, so ".JPG" becomes "JPG" and matches a
        /// "jpg" entry; an entry stored with a dot never matches.
        /// </summary>
        internal bool IsValidExtension(string extension)
        {
            var noDot = extension.Replace(".", string.Empty);

            return WhitelistFileExtensions.Any(p => p.Equals(noDot, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Polls every 500 ms while paused; StopWork is not read during the wait, so a stop takes
        /// effect only once the pause is lifted.
        /// </summary>
        private void WaitUntilResumed()
        {
            while (IsPaused)
            {
                Sleeper.Sleep(500);
            }
        }

        #endregion

        #region CleanEx functions

        /// <summary>
        /// Throws on an empty list and returns silently while a scan or clean is running.
        /// </summary>
        public void StartCleanAsync(IList<IFileDuplicateItem> items)
        {
            if (items.Count < 1)
            {
                throw new ArgumentException(string.Format("{0} doesn't contain any items", "items"));
            }

            lock (WORK_LOCK)
            {
                if (IsWorking)
                {
                    return;
                }

                try
                {
                    IsWorking = true;

                    AsyncHelper.BeginExecute(() =>
                                             {
                                                 StartCleanImpl(items);
                                             });
                }
                catch (Exception ex)
                {
                    IsWorking = false;

                    Log.Exception(LogCat, ex);
                }
            }
        }

        /// <summary>
        /// Deletes each item by path in list order, and ItemDeleted fires for every item. A file
        /// that no longer exists counts as failed without logging; a delete that throws is logged
        /// and counts as failed. Both add the item's recorded Size to the failed bytes.
        /// </summary>
        private void StartCleanImpl(IList<IFileDuplicateItem> items)
        {
            try
            {
                OnCleanStarted();
                Reset();

                foreach (var item in items)
                {
                    // Created per item so that the missing-file and exception paths both add this
                    // item's Size.
                    System.Action currentFailedHandler = () =>
                                                  {
                                                      ++_totalDeletedFailedCount;
                                                      _totalDeletedFailedByteCount += item.Size;

                                                      OnItemDeleted(item, false);
                                                  };

                    try
                    {
                        if (!File.Exists(item.FilePath))
                        {
                            currentFailedHandler();
                            continue;
                        }

                        File.Delete(item.FilePath);

                        ++_totalDeletedCount;
                        _totalDeletedByteCount += item.Size;
                        OnItemDeleted(item, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(LogCat, ex);
                        currentFailedHandler();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(LogCat, ex);
            }
            finally
            {
                IsWorking = false;

                OnCleanCompleted();
            }
        }

        #endregion

        #region EventHooks

        /// <summary>
        /// Counters are incremented before this is called, and the args are built when the action
        /// runs, so they carry the totals at that moment. With RateLimit on, scanned events go
        /// through ExecuteActionDrop while found and deleted events use ExecuteActionWait.
        /// </summary>
        protected virtual void OnItemScanned(IFileDuplicateItem scannedItem)
        {
            Utilizr.Async.Action action = () =>
                            {
                                var args = new FileDuplicateItemScannedEventArgs(_totalScannedCount, _totalScannedByteCount, scannedItem);
                                if (ItemScanned != null)
                                {
                                    ItemScanned(this, args);
                                }
                            };

            if (RateLimit) {
                _rateLimiter.ExecuteActionDrop(() => {
                    var args = new FileDuplicateItemScannedEventArgs(_totalScannedCount, _totalScannedByteCount, scannedItem);
                    if (ItemScanned != null)
                    {
                        ItemScanned(this, args);
                    }
                });
            }
            else {
                action();
            }
        }

        /// <summary>
        /// The args carry the group stored in _results for this hash; it already holds foundItem,
        /// because AddDuplicate runs before this call.
        /// </summary>
        protected virtual void OnItemFound(IFileDuplicateItem foundItem, string fileHash)
        {
            Utilizr.Async.Action action = () =>
                            {
                                var args = new FileDuplicateItemFoundEventArgs(_totalFoundCount, _totalFoundByteCount, fileHash, foundItem, _results[fileHash]);
                                if (ItemFound != null)
                                {
                                    ItemFound(this, args);
                                }
                            };

            if (RateLimit) {
                _rateLimiter.ExecuteActionWait(action);
            }
            else {
                action();
            }
        }

        /// <summary>
        /// The totals in the args already include this item, because the counters are updated
        /// before this is called.
        /// </summary>
        protected virtual void OnItemDeleted(IFileDuplicateItem item, bool successfullyDeleted)
        {
            Utilizr.Async.Action action = () =>
                            {
                                var args = new FileDuplicateItemDeletedEventArgs(_totalDeletedCount, _totalDeletedByteCount, _totalDeletedFailedCount, _totalDeletedFailedByteCount, item, successfullyDeleted);
                                if (ItemDeleted != null)
                                {
                                    ItemDeleted(this, args);
                                }
                            };

            if (RateLimit) {
                _rateLimiter.ExecuteActionWait(action);
            }
            else {
                action();
            }
        }

        protected virtual void OnScanStarted()
        {
            if (ScanStarted != null)
            {
                ScanStarted(this, new EventArgs());
            }
        }

        protected virtual void OnScanCompleted()
        {
            if (ScanCompleted != null)
            {
                ScanCompleted(this, new EventArgs());
            }
        }

        protected virtual void OnCleanStarted()
        {
            if (CleanStarted != null)
            {
                CleanStarted(this, new EventArgs());
            }
        }

        protected virtual void OnCleanCompleted()
        {
            if (CleanCompleted != null)
            {
                CleanCompleted(this, new EventArgs());
            }
        }

        #endregion

        #region Events

        public event EventHandler ScanStarted;
        public event EventHandler ScanCompleted;

        public event EventHandler CleanStarted;
        public event EventHandler CleanCompleted;

        public event EventHandler<FileDuplicateItemScannedEventArgs> ItemScanned;
        public event EventHandler<FileDuplicateItemFoundEventArgs> ItemFound;
        public event EventHandler<FileDuplicateItemDeletedEventArgs> ItemDeleted;

        #endregion

        #endregion
    }
}
