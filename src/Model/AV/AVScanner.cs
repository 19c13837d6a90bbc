namespace Model.AV {

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Utilizr.Logging;
    using Utilizr.Util;
    using ixvaZo;
    using Engine.Mac;
    using SystemToolsMac;

    public class AVScanner : AbstractScanner {

        public List<ScanFileResult> Results { get; private set; } = new List<ScanFileResult>();

        private readonly bool _isQuickScan;
        private readonly Antivirus _AV;
        private readonly ProgressEstimator _ProgressEstimator = new ProgressEstimator();

        /// <summary>
        /// Occurs when progress updates.
        /// </summary>
        public event EventHandler<AVScannerProgressEventArgs> ScannerProgress;

        public override int ScannerType {
            get {
                // Quick and full scans report distinct scanner type codes, and the completion
                // callback passes this value on.
                return _isQuickScan ? ScannerID.AntivirusQuickScan : ScannerID.AntivirusSystemScan;
            }
        }

        public AVScanner(Antivirus av, bool quickScan = false) : base() {
            _isQuickScan = quickScan;
            _AV = av;

            // Progress comes from the elapsed-time estimator rather than the engine's file counts,
            // so the percentage is an estimate only.
            ScanProgressDelegate FireProgress = (AVScanProgressArgs progress) => {
                var eventArgs = new AVScannerProgressEventArgs();
                eventArgs.CurrentFile = progress.CurrentFile;
                eventArgs.MalwareCount = progress.MalwareCount;
                eventArgs.FilesScanned = progress.FilesScanned;
                eventArgs.Progress = (float)_ProgressEstimator.Percent;

                ScannerProgress?.Invoke(this, eventArgs);
            };

            EventHandler scanStarted = (object sender, EventArgs e) => {
                OnScannerStarted();

                _ProgressEstimator.ClearSegments();
                // One segment of sixty seconds: 60 * 1000 is 60,000 milliseconds, so the estimate
                // assumes a scan of about a minute.
                _ProgressEstimator.AddSegments(new ProgressEstimatorSegment(60 * 1000));
                _ProgressEstimator.Start();
            };

            // Handlers attach only to the event set matching the scan mode, so one instance never
            // reacts to the other scan kind. The engine's completed events are not bridged:
            // ScannerCompleted comes once, from the base class when Implementation returns.
            if (_isQuickScan) {
                _AV.QuickScanStarted += scanStarted;
                _AV.QuickScanProgressChanged += FireProgress;
            }
            else {
                _AV.SystemScanStarted += scanStarted;
                _AV.SystemScanProgressChanged += FireProgress;
            }
        }

        protected internal override void Implementation() {
            using (var mre = new ManualResetEventSlim(false)) {
                // Initialisation is run synchronously by ending it straight after it begins. It
                // comes before any handler is attached, so a failed init that throws leaves none
                // behind.
                _AV.EndInit(_AV.BeginInit());

                // An interrupted helper also releases the wait, so the scan thread is not blocked
                // forever; Results then keep their previous contents.
                EventHandler helperInterrupted = (e, a) => {
                    Antivirus.Instance.CurrentScanType = ScanType.NONE;
                    Log.Info("helper was interrupted");
                    mre.Set();
                };

                Scanners.Instance.HelperInterrupted += helperInterrupted;
                // A refused start or a stop raises ScanAborted and no completed progress; the scan
                // then ends as aborted.
                EventHandler scanAborted = (s, a) => {
                    StopScanning();
                    mre.Set();
                };
                _AV.ScanAborted += scanAborted;

                ScanProgressDelegate scanProgress = (progress) => {
                    if (progress.Complete) {
                        // Results are replaced rather than merged, so only the final completion
                        // report counts.
                        Results.Clear();

                        var items = progress.MalwareItems.Cast<ScanFileResult>();
                        Results.AddRange(items);

                        mre.Set();
                    }
                };

                if (_isQuickScan) {
                    _AV.QuickScanProgressChanged += scanProgress;
                    _AV.StartQuickScan();
                }
                else {
                    _AV.SystemScanProgressChanged += scanProgress;
                    _AV.StartSystemScan();
                }

                // Blocks until the scan completes, is aborted or the helper is interrupted; no path
                // has a timeout.
                mre.Wait();

                // Detached before the event is disposed, so a later interruption cannot call Set
                // on a disposed handle.
                Scanners.Instance.HelperInterrupted -= helperInterrupted;
                _AV.ScanAborted -= scanAborted;

                _ProgressEstimator.Finished(true);
                if (_isQuickScan) {
                    _AV.QuickScanProgressChanged -= scanProgress;
                }
                else {
                    _AV.SystemScanProgressChanged -= scanProgress;
                }
            }
        }
    }

    // AV scanner event.
    public class AVScannerProgressEventArgs {
        public AVScannerProgressEventArgs() {
        }

        public long FilesScanned { get; set; }
        public long MalwareCount { get; set; }
        public string CurrentFile { get; set; }
        public float Progress { get; set; }
    }
}
