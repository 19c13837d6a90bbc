/*
 * Scans for duplicate files by wrapping MacFileDuplicateManagement and re-raising its scan, find,
 * delete and clean events with this scanner as sender. Progress is not taken from the manager: a
 * ProgressEstimator is restarted with a single segment when the manager starts scanning, marked
 * finished when it completes, and its percent is forwarded as ScannerProgress. Implementation
 * starts the manager's asynchronous scan and blocks until ScanCompleted fires. Cleaning is passed
 * straight through to the manager.
 */
namespace FileDuplicates {
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Utilizr.Util;
    using Engine.Mac.FileDuplicates;
    using SharedDesktop.FileDuplicates;
    using SystemToolsMac;

    public class DuplicatesScanner : AbstractScanner {

        private readonly MacFileDuplicateManagement _manager;
        private readonly ProgressEstimator _progressEstimator;

        /// <summary>
        /// Occurs when progress updates.
        /// </summary>
        public event EventHandler<float> ScannerProgress;

        /// <summary>
        /// Occurs when an item is scanned.
        /// </summary>
        public event EventHandler<FileDuplicateItemScannedEventArgs> ItemScanned;
        /// <summary>
        /// Occurs when a duplicate item is found.
        /// </summary>
        public event EventHandler<FileDuplicateItemFoundEventArgs> ItemFound;
        /// <summary>
        /// Occurs when an item is deleted.
        /// </summary>
        public event EventHandler<FileDuplicateItemDeletedEventArgs> ItemDeleted;

        /// <summary>
        /// Occurs when a clean operation starts.
        /// </summary>
        public event EventHandler CleanStarted;
        /// <summary>
        /// Occurs when a clean operation completes.
        /// </summary>
        public event EventHandler CleanCompleted;

        public override int ScannerType {
            get {
                return _manager.ScannerType;
            }
        }

        /// <summary>
        /// Returns the manager's own list, not a copy.
        /// </summary>
        public List<IFileDuplicateGroup> Results {
            get {
                return _manager.DuplicateGroups;
            }
        }

        public DuplicatesScanner() {
            _progressEstimator = new ProgressEstimator();

            _manager = new MacFileDuplicateManagement(
                true
            );

            _manager.ItemScanned += (object sender, FileDuplicateItemScannedEventArgs e) => {
                ItemScanned?.Invoke(this, e);
            };

            _manager.ItemFound += (sender, e) => {
                ItemFound?.Invoke(this, e);
            };

            _manager.ItemDeleted += (sender, e) => {
                ItemDeleted?.Invoke(this, e);
            };

            _manager.CleanStarted += (sender, e) => {
                CleanStarted?.Invoke(this, e);
            };

            _manager.CleanCompleted += (sender, e) => {
                CleanCompleted?.Invoke(this, e);
            };

            _manager.ScanStarted += (sender, e) => {
                _progressEstimator.ClearSegments();
                // The estimator gets a single segment of 60 * 1000 and is restarted on every scan
                // start.
                _progressEstimator.AddSegments(new ProgressEstimatorSegment(60 * 1000));
                _progressEstimator.Start();
            };

            _manager.ScanCompleted += (sender, e) => {
                _progressEstimator.Finished(true);
            };

            _progressEstimator.PercentChanged += (sender, e) => {
                // Each change in the estimator's percent is re-raised as a float.
                ScannerProgress?.Invoke(this, (float)_progressEstimator.Percent);
            };
        }

        protected internal override void Implementation() {
            using (var scanDone = new ManualResetEvent(false)) {
                EventHandler ScanCompleted = (s, e) => {
                    scanDone.Set();
                };

                // Subscribed before the scan starts, so a completion raised right away is not
                // missed; the constructor's ScanCompleted handler also runs.
                _manager.ScanCompleted += ScanCompleted;
                _manager.StartScanAsync();
                // Waits with no timeout; returns only once the manager raises ScanCompleted.
                scanDone.WaitOne();
                // Removed so repeated scans do not pile up handlers pointing at disposed events.
                _manager.ScanCompleted -= ScanCompleted;
            }
        }

        public override void StopScanning() {
            base.StopScanning();
            // Sets the manager's StopWork flag after the base stop; Implementation keeps waiting
            // until the manager raises ScanCompleted.
            _manager.StopWork = true;
        }

        public void StartCleanAsync(IList<IFileDuplicateItem> items) {
            // Runs through the manager; outcome arrives through the ItemDeleted, CleanStarted and
            // CleanCompleted events.
            _manager.StartCleanAsync(items);
        }
    }
}
