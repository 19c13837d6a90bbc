/*
 * Runs a trash scanner and a system junk scanner as one scan, merging their callbacks into results
 * per group and running totals. Implementation resets the state, starts both child scanners
 * without waiting, then blocks on an event until each child has reported completion. The scanned
 * callbacks count every file examined and raise ItemScanned. The progress callbacks count files
 * found as junk, add them to Results by group and raise ItemFound. Stopping stops the base scan
 * and both children, and the handlers drop callbacks once cancellation is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemToolsMac.SystemJunk;
using SystemToolsMac.TrashTidy;
using SystemToolsMac;
using System.Threading;
using System.IO;
using Utilizr;

namespace Engine.Mac
{
    public class JunkShredderScanner : AbstractScanner
    {

        /// <summary>
        /// Rebuilt at each scan with one entry per enum value, so HandleItemFound can index any
        /// group without checking the key.
        /// </summary>
        public Dictionary<JunkShredderGroup, GroupedJunkShredderItem> Results { get; private set; } = new Dictionary<JunkShredderGroup, GroupedJunkShredderItem>();

        private readonly AbstractScanner[] _scanners;
        private readonly SystemJunkScanner _junkScanner;
        private readonly TrashTidyScanner _trashScanner;

        private long _totalScanned, _totalScannedBytes, _totalFound, _totalFoundBytes;

        /// <summary>
        /// Keyed by each child's ScannerType, so the two children need distinct types or one entry
        /// would stand for both.
        /// </summary>
        readonly Dictionary<int, bool> _scannersCompleted;
        readonly ManualResetEvent _completed;

        public JunkShredderScanner()
        {

            // Starts signalled and is reset at the start of each scan, so only a running scan
            // blocks on it.
            _completed = new ManualResetEvent(true);

            _trashScanner = new TrashTidyScanner();
            _trashScanner.ScannerCompleted += (s, e) => HandleScannerCompleted(_trashScanner);
            _trashScanner.ScannerScanned += (s, e) => HandleItemScanned(e.Item.FileSize, Path.Combine(e.Item.ParentPath, e.Item.FileName), JunkShredderGroup.TrashFile, e.Item.IsFile);
            _trashScanner.ScannerProgress += (s, e) =>
            {
                // This is just to catch trash or folders within trash.
                if (e.Item.IsRootItem) return;
                // Items that aren't files are still added to Results, but HandleItemFound neither
                // counts them nor raises ItemFound for them.
                HandleItemFound(e.Item.FileSize, Path.Combine(e.Item.ParentPath, e.Item.FileName), JunkShredderGroup.TrashFile, e.Item.IsFile);
            };

            _junkScanner = new SystemJunkScanner();
            // Added once here rather than per scan, so repeated scans don't add the name again.
            _junkScanner.Blacklist.Add(SharedDesktop.Brand.Config.Instance.BrandName);
            _junkScanner.ScannerCompleted += (s, e) => HandleScannerCompleted(_junkScanner);
            // Every junk item is passed as a file and goes to the log group or the cached group
            // depending on IsLogFile.
            _junkScanner.ScannerProgress += (s, e) => HandleItemFound(e.Item.FileSize, e.Item.FullPath, e.Item.IsLogFile ? JunkShredderGroup.LogFile : JunkShredderGroup.CachedFile, isFile: true);
            _junkScanner.ScannerScanned += (s, e) => HandleItemScanned(e.Item.FileSize, e.Item.FullPath, e.Item.IsLogFile ? JunkShredderGroup.LogFile : JunkShredderGroup.CachedFile, isFile: true);

            _scanners = new AbstractScanner[] {
                _trashScanner,
                _junkScanner
            };

            _scannersCompleted = new Dictionary<int, bool>();

            ResetScannersCompletedState();
        }

        public event EventHandler<JunkShredderItemEventArgs> ItemScanned, ItemFound;

        public override int ScannerType => 1;

        /// <summary>
        /// True if either child reports it; the same holds for Error below.
        /// </summary>
        public override bool Aborted => _junkScanner.Aborted || _trashScanner.Aborted;

        public override bool Error => _junkScanner.Error || _trashScanner.Error;

        private void ResetScannersCompletedState()
        {
            foreach (var scanner in _scanners) _scannersCompleted[scanner.ScannerType] = false;
        }

        protected internal override void Implementation()
        {
            _completed.Reset();

            ResetScannersCompletedState();

            _totalScanned = 0;
            _totalScannedBytes = 0;
            _totalFound = 0;
            _totalFoundBytes = 0;

            _junkScanner.SetScope(true, true);

            foreach (var group in Enum.GetValues(typeof(JunkShredderGroup)))
            {
                Results[(JunkShredderGroup)group] = new GroupedJunkShredderItem((JunkShredderGroup)group);
            }

            // If cancellation arrives between starts, the method returns with the completion event
            // still reset.
            foreach (var scanner in _scanners)
            {
                //if scan's been stopped, dont wait for other scanners to complete
                if (cancelToken.IsCancellationRequested) return;

                scanner.StartScanningAsync(scanner.ScannerType);
            }

            // Returns only after HandleScannerCompleted has seen both children finish and set the
            // event.
            _completed.WaitOne();
        }

        private void HandleItemScanned(long bytes, string filePath, JunkShredderGroup group, bool isFile)
        {
            if (cancelToken.IsCancellationRequested) return;

            // Folders are left out of the scanned totals and raise no event.
            if (!isFile)
                return;

            // The two child scanners call back in parallel, so the counters are updated atomically.
            Interlocked.Add(ref _totalScannedBytes, bytes);
            Interlocked.Increment(ref _totalScanned);

            var item = new JunkShredderItem(group, filePath, bytes, isFile);

            // Scanned events carry only the scanned totals, with the found fields zero; found
            // events carry the reverse.
            OnItemScanned(new JunkShredderItemEventArgs(item, _totalScanned, _totalScannedBytes, 0, 0, 0, 0, 0));
        }

        private void HandleItemFound(long bytes, string filePath, JunkShredderGroup group, bool isFile)
        {
            if (cancelToken.IsCancellationRequested) return;

            if (isFile)
            {
                Interlocked.Increment(ref _totalFound);
                Interlocked.Add(ref _totalFoundBytes, bytes);
            }

            var item = new JunkShredderItem(group, filePath, bytes, isFile);
            Results[group].AddItem(item);

            if (isFile)
                OnItemFound(new JunkShredderItemEventArgs(item, 0, 0, _totalFound, _totalFoundBytes, 0, 0, 0));
        }

        private void HandleScannerCompleted(AbstractScanner scanner)
        {
            // The two child scanners complete in parallel, so the state is read and written under a lock.
            lock (_scannersCompleted)
            {
                _scannersCompleted[scanner.ScannerType] = true;

                // If the trash scanner finishes first, the map holds true and false and nothing
                // happens. When the junk scanner then finishes, both are true, and Set releases
                // the wait in Implementation.
                if (_scannersCompleted.All(p => p.Value))
                    _completed.Set();
            }
        }

        protected virtual void OnItemScanned(JunkShredderItemEventArgs args)
        {
            ItemScanned?.Invoke(this, args);
        }

        protected virtual void OnItemFound(JunkShredderItemEventArgs args)
        {
            ItemFound?.Invoke(this, args);
        }

        public override void StopScanning()
        {
            base.StopScanning();
            // Each child is stopped separately, since the base stop alone doesn't reach them.
            foreach (var scanner in _scanners) scanner.StopScanning();
        }
    }
}
