/*
 * Finds large and old files under the user's Personal folder by depth-first recursion, checking
 * each directory's files before its subdirectories. SetSearchScope stores the criteria and
 * thresholds, disposes and clears earlier results and sets ScopeSet; Implementation refuses to run
 * without it and clears ScopeSet when done, so every scan needs a fresh call. Aliases, hidden
 * directories and the user's Library and Applications folders are skipped, as are hidden or
 * Blacklist-matching files. Each match goes into Results and is reported through ScannerProgress.
 * Exceptions are logged per file, per directory and per scan, so one failure does not stop the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemToolsMac.Interfaces;
using Utilizr.Conversion;
using Utilizr.Logging;

namespace SystemToolsMac.LargeOldFiles
{
    public class LargeOldFileScanner : AbstractScanner
    {
        /// <summary>
        /// Substrings tested against each file's full path in InvalidFile; a file whose path
        /// contains any entry is skipped. Directories are not checked against this list.
        /// </summary>
        public List<string> Blacklist { get; set; } = new List<string>();

        bool _includeOldFiles;
        bool _includeLargeFiles;
        protected long LargeBytesThreshold { get; private set; }
        protected int OldestUnixstampThreshold { get; private set; }
        List<ILargeOldFileItem> _results;
        public IReadOnlyList<ILargeOldFileItem> Results
        {
            get { return _results; }
        }

        public bool ScopeSet { get; private set; }
        public override int ScannerType { get { return (int) Constants.ScannerType.LargeOldFile; } }

        public event EventHandler<LargeOldFileEventArgs> ScannerProgress;

        public LargeOldFileScanner()
        {
            _results = new List<ILargeOldFileItem>();
            ScopeSet = false;
        }

        /// <summary>
        /// 500,000,000 bytes: a file of exactly this size counts as large under the &gt;= test in
        /// CheckChildFile, and one byte smaller does not.
        /// </summary>
        public long DefaultLargeBytesThreshold
        {
            get { return 500000000L; }
        }

        public int DefaultOldThresholdMonths
        {
            get { return 12; }
        }

        /// <summary>
        /// Recomputed from the current UTC time on every read, so the cutoff moves forward between
        /// calls.
        /// </summary>
        public int DefaultOldThresholdUnix
        {
            get { return ConvertMonthsOldToUnix(DefaultOldThresholdMonths); }
        }

        /// <summary>
        /// Subtracts the months from the current UTC time and converts the result; with 12 the
        /// cutoff is the same moment one year earlier, so only files last written before then count
        /// as old.
        /// </summary>
        public static int ConvertMonthsOldToUnix(int monthsOld)
        {
            return DateTime.UtcNow.AddMonths(-monthsOld).ToUnixTimestamp(DateTimeKind.Utc);
        }

        public bool StartScanningAsync() 
        {
            return StartScanningAsync(ScannerType);
        }

        /// <summary>
        /// Only the Personal special folder is searched; subclasses can override this virtual
        /// property to change the roots.
        /// </summary>
        internal virtual System.Collections.Generic.IEnumerable<String> DirectoriesToSearch
        {
            get
            {
                var dirs = new[]
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                };

                foreach (var dir in dirs)
                    yield return dir;
            }
        }

        /// <summary>
        /// Rebuilt on each enumeration, which happens for every directory checked in
        /// InvalidDirectoryToSearch. The user-domain Library and Applications folders are requested
        /// with the tilde expanded, so entries are full paths comparable with FullName.
        /// </summary>
        internal virtual System.Collections.Generic.IEnumerable<String> BlacklistedDirectories
        {
            get
            {
                var dirs = new List<string>();


                dirs.AddRange(Foundation.NSSearchPath.GetDirectories(Foundation.NSSearchPathDirectory.LibraryDirectory, Foundation.NSSearchPathDomain.User, true).Distinct());
                dirs.AddRange(Foundation.NSSearchPath.GetDirectories(Foundation.NSSearchPathDirectory.ApplicationDirectory, Foundation.NSSearchPathDomain.User, true).Distinct());

                foreach (var dir in dirs)
                    yield return dir;
            }
        }

        public void SetSearchScope(bool includeOldFiles, bool includeLargeFiles)
        {
            SetSearchScope(includeOldFiles, includeLargeFiles, DefaultLargeBytesThreshold, DefaultOldThresholdUnix);
        }

        /// <summary>
        /// Sets the scope of the scanner. This MUST be called prior to start scanning and after a scan has been completed, otherwise an exception will be thrown.
        /// </summary>
        /// <param name="includeOldFiles">True to include old files, false otherwise.</param>
        /// <param name="includeLargeFiles">True to include large files, false otherwise.</param>
        /// <param name="largeBytesThreshold">The size of a file, in bytes, considered a "large file".</param>
        /// <param name="oldestUnixstampThreshold">The unix timestamp considered an "old file". The <see cref="ConvertMonthsOldToUnix"/> can be used to convert a months-old value into a unix timestamp.</param>
        public void SetSearchScope(bool includeOldFiles, bool includeLargeFiles, long largeBytesThreshold, int oldestUnixstampThreshold)
        {
            _includeOldFiles = includeOldFiles;
            _includeLargeFiles = includeLargeFiles;
            LargeBytesThreshold = largeBytesThreshold;
            OldestUnixstampThreshold = oldestUnixstampThreshold;

            // Each previous result is disposed before the list is cleared, so items from an
            // earlier scan must not be used after the scope is reset.
            for (var a = _results.Count - 1; a >= 0; a--)
                _results[a].Dispose();

            _results.Clear();

            ScopeSet = true;
        }

        protected internal override void Implementation()
        {
            // Enforces the call order: a scan started without SetSearchScope fails here rather
            // than running with thresholds from an earlier scope.
            if (!ScopeSet)
                throw new InvalidOperationException(
                    string.Format(
                        "The scope of the scanner has not been set! Ensure {0}() has been called.",
                        nameof(SetSearchScope)));

            try
            {
                foreach (string dir in DirectoriesToSearch)
                {
                    if (cancelToken.IsCancellationRequested)
                        break;

                    Search(new Wrappers.DirectoryInfoWrapper(dir));
                }
            }
            catch(Exception ex)
            {
                Utilizr.Logging.Log.Exception(ex);
            }
            finally
            {
                // Runs after success, cancellation or an exception alike, so the next scan always
                // needs SetSearchScope again.
                ScopeSet = false;
            }
        }



        internal virtual void Search(IDirectoryInfo currentDirectory)
        {
            // Cancellation is checked on entry to every directory, so a request stops the walk at
            // the next directory visited.
            if (cancelToken.IsCancellationRequested)
                return;

            try
            {
                if (InvalidDirectoryToSearch(currentDirectory))
                    return;

                CheckChildFiles(currentDirectory);
                CheckChildDirectories(currentDirectory);
            }
            catch (Exception ex)
            {
                Utilizr.Logging.Log.Exception(ex);
            }
        }

        /// <summary>
        /// Returning true makes Search skip both the directory's files and its whole subtree.
        /// </summary>
        internal virtual bool InvalidDirectoryToSearch(IDirectoryInfo directoryInfo)
        {
            if (DirectoryIsAlias(directoryInfo)) // Aliases are not scanned.
                return true;

            // Plain prefix match on the full path, so a blacklisted folder excludes every
            // directory beneath it, for example /Users/a/Library/Caches under /Users/a/Library.
            if (BlacklistedDirectories.Any(directoryInfo.FullName.StartsWith)) // Blacklisted directories are not scanned.
                return true;

            if (Util.IOHelper.DirectoryIsHidden(directoryInfo))
                return true;

            return false;
        }

        internal virtual bool DirectoryIsAlias(IDirectoryInfo directoryInfo)
        {
            return Util.IOHelper.DirectoryIsAlias(directoryInfo);
        }

        internal virtual void CheckChildFiles(IDirectoryInfo di)
        {
            if (cancelToken.IsCancellationRequested)
                return;

            // GetFiles is outside the per-file try, so a failure here reaches the catch in Search
            // and skips this directory's subdirectories as well.
            var files = di.GetFiles();
            foreach (var fi in files)
            {
                try
                {
                    CheckChildFile(fi);
                }
                catch (Exception ex)
                {
                    Utilizr.Logging.Log.Exception(ex);
                }
            }
        }

        internal void CheckChildFile(IFileInfo fi)
        {
            if (fi == null)
                return;

            if (InvalidFile(fi))
                return;

            // The old test uses strict <, so a file written exactly at the cutoff is not old,
            // while the large test uses >=. Both flags can be true at once, and each is false
            // whenever its criterion is not in the scope.
            var oldFileMet = _includeOldFiles && fi.LastWriteTimeUtc.ToUnixTimestamp(DateTimeKind.Utc) < OldestUnixstampThreshold;
            var largeFileMet = _includeLargeFiles && fi.Length >= LargeBytesThreshold;

            if (oldFileMet || largeFileMet)
                ItemFound(fi, oldFileMet, largeFileMet);
        }

        internal virtual bool InvalidFile(IFileInfo fi)
        {
            return Util.IOHelper.FileIsHidden(fi) || Blacklist.Any(p => fi.FullName.Contains(p));
        }

        internal virtual void ItemFound(IFileInfo fi, bool oldFileMet, bool largeFileMet)
        {
            var item = CreateOldLargeFileItem(fi, oldFileMet, largeFileMet);
            _results.Add(item);

            // Progress carries the running count and the FileSize sum over every result,
            // recomputed over the whole list on each find; after items of 600,000,000 and
            // 700,000,000 bytes it reports 2 and 1,300,000,000. The remaining arguments are passed
            // as 0.
            OnScannerProgress(new LargeOldFileEventArgs(item, _results.Count, _results.Sum(p => p.FileSize), 0, 0, 0));
        }

        internal virtual ILargeOldFileItem CreateOldLargeFileItem(IFileInfo fi, bool oldFileMet, bool largeFileMet)
        {
            return new LargeOldFileItem(fi, oldFileMet, largeFileMet);
        }

        internal virtual void CheckChildDirectories(IDirectoryInfo di)
        {
            if (cancelToken.IsCancellationRequested)
                return;

            // Each subdirectory has its own try, so one failing subtree does not stop its
            // siblings.
            var dirs = di.GetDirectories();
            foreach (var newDi in dirs)
            {
                try
                {
                    Search(newDi);
                }
                catch (Exception ex)
                {
                    Utilizr.Logging.Log.Exception(ex);
                }
            }
        }

        protected virtual void OnScannerProgress(LargeOldFileEventArgs args)
        {
            // Handlers run synchronously inside the scan, so a slow subscriber slows the walk.
            if (ScannerProgress != null)
            {
                ScannerProgress(this, args);
            }
        }


    }

}
