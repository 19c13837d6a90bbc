using System;
using System.Threading;
using Utilizr;
using Utilizr.Async;
using Utilizr.Logging;

namespace SystemToolsMac {
    /// <summary>
    /// Note that all events are invoked in a background thread.
    /// </summary>
    public abstract class AbstractScanner {
        private bool _error = false;

        internal CancellationToken cancelToken;
        private CancellationTokenSource _cancelTokenSource;

        public abstract int ScannerType { get; }

        protected AbstractScanner() {
        }

        /// <summary>
        /// Must be implemented by scanners, containing the scanning logic.
        /// </summary>
        protected internal abstract void Implementation();

        #region Events
        /// <summary>
        /// Called before the first CleanerStarted, before the first  scanner is called
        /// Executed in a background thread
        /// </summary>
        public event EventHandler ScannerStarted;

        /// <summary>
        /// Called after each scanner is completed
        /// Executed in a background thread
        /// </summary>
        public event EventHandler<AbstractScanningCompleteEventArgs> ScannerCompleted;
        #endregion

        #region Properties
        /// <summary>
        /// Check for the error status of the scanner.
        /// </summary>
        public virtual bool Error {
            get { return _error; }
        }

        /// <summary>
        /// True if scanning is full scanning the items.
        /// </summary>
        public virtual bool IsScanning { get; private set; }

        /// <summary>
        /// True if the scan was aborted
        /// </summary>
        public virtual bool Aborted { get; private set; }

        /// <summary>
        /// Start the scanning aysnc.
        /// If already running or otherwise unable to complete, will return false.
        /// Will return False if there is an error starting the async action.
        /// </summary>
        /// <returns><c>true</c>, if scanning async was started, <c>false</c> otherwise.</returns>
        public virtual bool StartScanningAsync(int scannerType)
        {
            // The lock makes the IsScanning check and the later set atomic, so two callers cannot
            // both start a scan.
            lock (this)
            {
                if (IsScanning)
                    return false;

                Aborted = false;
                _error = false;
                // The old source is disposed and replaced, so each scan gets a fresh token that
                // has not been cancelled.
                if (_cancelTokenSource != null)
                    _cancelTokenSource.Dispose();
                _cancelTokenSource = new CancellationTokenSource();
                cancelToken = _cancelTokenSource.Token;

                try
                {
                    // Set before queuing, so a scan that finishes very quickly cannot have its
                    // reset in the finally block overwritten to true.
                    IsScanning = true;
                    AsyncHelper.BeginExecute(() => { StartScanningImpl(scannerType); }, null, false, null);
                    return true;
                }
                catch (Exception e)
                {
                    IsScanning = false;
                    // The error flag is set when the scan fails to start; the next start clears it.
                    _error = true;
                    Log.Exception(e);
                }
            }
            return false;
        }

        internal void StartScanningImpl(object state)
        {
            try
            {
                OnScannerStarted();

                Implementation();
            }
            catch (Exception e)
            {
                _error = true;
                Log.Exception(e);
            }
            finally
            {
                // Cleared before the completion event, so handlers can start a new scan straight
                // away.
                IsScanning = false;

                // The state must be a boxed int; the scanner type is passed through from
                // StartScanningAsync.
                OnScannerCompleted((int) state);
            }
        }

        public virtual void StopScanning()
        {
            // Aborted is set even when no scan is running; the next StartScanningAsync resets it.
            Aborted = true;

            if (_cancelTokenSource == null || _cancelTokenSource.IsCancellationRequested)
                return;

            _cancelTokenSource.Cancel();
        }
        #endregion

        protected virtual void OnScannerStarted()
        {
            if (ScannerStarted != null)
                ScannerStarted(this, new EventArgs());
        }

        protected virtual void OnScannerCompleted(int scannerType)
        {
            if (ScannerCompleted != null)
                ScannerCompleted(this, new AbstractScanningCompleteEventArgs(Aborted, Error, scannerType));
        }
    }

    public class AbstractScanningCompleteEventArgs : EventArgs {
        public AbstractScanningCompleteEventArgs(bool scanAborted, bool errorAborted, int scannerType)
        {
            UserAborted = scanAborted;
            ErrorAborted = errorAborted;
            ScannerType = scannerType;
        }

        public bool UserAborted { get; private set; }
        public bool ErrorAborted { get; private set; }
        /// <summary>
        /// True if either the user stopped the scan or an error ended it.
        /// </summary>
        public bool Aborted { get { return UserAborted || ErrorAborted; } }
        public int ScannerType { get; private set; }
    }

    public class AbstractCleaningCompleteEventArgs : EventArgs {
        public AbstractCleaningCompleteEventArgs(bool cleaningStopped) {
            CleaningStopped = cleaningStopped;
        }

        public bool CleaningStopped { get; set; }
    }
}
