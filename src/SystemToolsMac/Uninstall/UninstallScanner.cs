/*
 * Finds installed applications with a Spotlight metadata query and turns each into an
 * UninstallItem with its size and associated files. A scan, started through the base class, runs
 * SearchForApps on a background thread. It disposes and clears earlier results, waits up to 90
 * seconds for the query to gather, drops blacklisted paths, then processes the apps in
 * display-name order. Cancellation is checked between apps and between associated-file scanners.
 * Progress fires once per associated item found and once more per finished app.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using AppKit;
using Foundation;
using Utilizr.Conversion;
using Utilizr.Logging;
using SystemToolsMac.Uninstall.AssociatedFiles;
using System.IO;
using SystemToolsMac.Wrappers;

namespace SystemToolsMac.Uninstall {
    /// <summary>
    /// Scanner for applications installed on the system.
    /// </summary>
    public class UninstallScanner : AbstractScanner {
        private readonly List<IUninstallItem> _results;

        /// <summary>
        /// Matched as substrings: any path containing one of these entries is skipped.
        /// </summary>
        public virtual List<string> Blacklist { get; set; } = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public UninstallScanner() {
            _results = new List<IUninstallItem>();
        }

        #region Events
        /// <summary>
        /// Invoked each time an item is scanned
        /// </summary>
        public event EventHandler<UninstallItemEventArgs> ScannerProgress;
        /// <summary>
        /// Invoked when an item is found for a given application.
        /// </summary>
        public event EventHandler<AssociatedItemEventArgs> AssociatedItemFound;
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the live list, which each scan clears and refills item by item.
        /// </summary>
        public virtual IReadOnlyList<IUninstallItem> Results
        {
            get { return _results; }
        }

        /// <summary>
        /// Matched as prefixes, so /System/Library and everything under it is skipped; the list is
        /// rebuilt on each access.
        /// </summary>
        public virtual List<string> BlacklistSearchingLocations
        {
            get
            {
                return new List<string>()
                {
                    "/System/Library"
                };
            }
        }

        public override int ScannerType
        {
            get { return ScannerID.Uninstaller; }
        }
        #endregion

        public bool StartScanningAsync() {
            return StartScanningAsync(ScannerType);
        }

        protected internal override void Implementation() {
            SearchForApps();
        }

        internal virtual void SearchForApps() {
            // Walks backwards so RemoveAt never shifts an entry not yet visited, disposing each
            // old item before dropping it.
            for (int i = _results.Count - 1; i >= 0; --i)
            {
                _results[i].Dispose();
                _results.RemoveAt(i);
            }

            //had to use NSMetadataQuery over other options https://forums.xamarin.com/discussion/32219/accessing-iscloud-placeholders-post-osx-10-9#latest
            NSObject handleDidFinishGatheringNotification = null;
            try
            {
                //tested using name predicates ("** like[c] `**` "), but it performs a query for individual letters, resulting in a lot of data and results
                var query = new NSMetadataQuery { Predicate  = NSPredicate.FromFormat("kMDItemKind == 'Application'"), SortDescriptors = new[] { new NSSortDescriptor("kMDItemDisplayName", true) }};
                using(var completeNotification = new ManualResetEvent(false))
                {
                    var timeout = true;

                    // The observer is registered before the query starts, so a quick finish still
                    // sets the event.
                    handleDidFinishGatheringNotification = NSMetadataQuery.Notifications.ObserveDidFinishGathering((s, e) =>
                    {
                        timeout = false;
                        completeNotification.Set();
                    });

                    // The query is started on the main thread while this thread blocks on the wait
                    // below.
                    NSApplication.SharedApplication.InvokeOnMainThread(() => {
                        query.StartQuery();
                    });

                    // Waits at most 90 seconds for the gathering to finish; after that the query
                    // is stopped and the scan fails with an exception.
                    completeNotification.WaitOne(TimeSpan.FromSeconds(90));
                    // The query is stopped either way; if the notification never came, the
                    // exception is caught below and the scan ends with no results.
                    query.StopQuery();
                    if(timeout)
                        throw new Exception("Timed out when searching for application locations");
                }

                // The total passed to progress counts only kept items, e.g. 120 found with 20
                // blacklisted gives 100.
                var queryResults = FilterBlacklistedQueryItems(query.Results);

                int processingIndex = 0;
                // Cancellation stops before the next app; apps already processed stay in Results.
                foreach (NSMetadataItem entry in queryResults) {
                    if (cancelToken.IsCancellationRequested) {
                        break;
                    }
                    try {
                        ProcessApp((string)entry.Path, entry.ValueForAttribute("kMDItemDisplayName").Description, processingIndex, queryResults.Count);
                    }
                    catch (Exception e) {
                        Log.Exception(e);
                    }
                    finally {
                        processingIndex += 1;
                    }
                }
            }
            catch (Exception e) {
                Log.Exception(e);
            }
            finally {
                if (handleDidFinishGatheringNotification != null)
                    handleDidFinishGatheringNotification.Dispose();
            }
        }

        internal virtual List<NSMetadataItem> FilterBlacklistedQueryItems(NSMetadataItem[] queryItems) {
            List<NSMetadataItem> items = new List<NSMetadataItem>();

            foreach (NSMetadataItem item in queryItems) {
                if (IsBlackListedItem((string)item.Path)) 
                    continue;

                items.Add (item);
            }

            return items;
        }

        internal bool IsBlackListedItem(string path) {
            // Prefixes are checked first, then substrings; either match blacklists the path.
            if (BlacklistSearchingLocations.Any(path.StartsWith))
                return true;
            
            if (Blacklist.Any(path.Contains))
                return true;

            return false;
        }

        internal void ProcessApp(string path, string displayName, int processingIndex, int totalToProcess) {
            // Checked before any work, so a cancelled app adds no result.
            if (cancelToken.IsCancellationRequested) {
                return;
            }

            long appSize = CalculateAppSize(path);
            // The item is added to Results before the associated-file search runs, so a stop
            // during that search still leaves it listed.
            IUninstallItem app = AddApplicationResult(path, displayName, appSize);

            int scannedItemTotal = 0;
            SearchForAssociatedFiles(app, processingIndex, totalToProcess, out scannedItemTotal);

            //Complete the count, no longer need to track the scanned items count.
            OnScannerProgress(new UninstallItemEventArgs(app, processingIndex, totalToProcess, scannedItemTotal));
        }

        internal virtual long CalculateAppSize(string appPath) {

            DirectoryInfoWrapper dir = new DirectoryInfoWrapper(appPath);
            return dir.CalculateSize(cancelToken);
        }

        internal virtual IUninstallItem AddApplicationResult(string path, string displayName, long appSize) {
            UninstallItem app = new UninstallItem(path, displayName, appSize);
            _results.Add(app);
            return app;
        }

        internal virtual void SearchForAssociatedFiles(IUninstallItem app, int processingIndex, int totalToProcess, out int scannedFilesTotal) {
            // Nine scanners run in this fixed order, each given the same app item.
            var associatedScanners = new List<AbstractAssociatedFileScanner> {
                new ApplicationSupportScanner(app),
                new CrashReportedScanner(app),
                new PreferencesScanner(app),
                new CacheScanner(app),
                new LaunchAgentsScanner(app),
                new LaunchDaemonsScanner(app),
                new ContainersScanner(app),
                new SavedApplicationStateScanner(app),
                new LogsScanner(app)
            };

            // Counts each associated item found, so the progress events report the running total.
            int scannedTotal = 0;
            // One shared handler counts every found item across all nine scanners, raises progress
            // with the running count, then forwards the event unchanged.
            EventHandler<AssociatedItemEventArgs> associatedAggregatedCounter = (s, e) =>
            {
                scannedTotal++;
                OnScannerProgress(new UninstallItemEventArgs(app, processingIndex, totalToProcess, scannedTotal));
                OnAssociatedItemFound(s, e);
            };

            foreach (var associatedScanner in associatedScanners) {
                
                try {
                    // Checked inside the try so the finally still runs; removing a handler that
                    // was never added does nothing.
                    if (cancelToken.IsCancellationRequested) {
                        break;
                    }
                    associatedScanner.AssociatedItemFound += associatedAggregatedCounter;
                    associatedScanner.FindAssociates();
                }
                catch (Exception e) {
                    Log.Exception(e);
                }
                finally {
                    // Detaches the shared handler whether FindAssociates succeeded or threw.
                    associatedScanner.AssociatedItemFound -= associatedAggregatedCounter;
                }
            }

            // E.g. 4 items from one scanner and 2 from another give 6, the same value as the last
            // progress event.
            scannedFilesTotal = scannedTotal;
        }

        #region Events
        /// <summary>
        /// Forwards the original sender, so subscribers receive the associated-file scanner rather
        /// than this scanner.
        /// </summary>
        protected virtual void OnAssociatedItemFound(object sender, AssociatedItemEventArgs e)
        {
            if (AssociatedItemFound != null)
                AssociatedItemFound(sender, e);
        }

        protected virtual void OnScannerProgress(UninstallItemEventArgs args) {
            if (ScannerProgress != null)
                ScannerProgress(this, args);
        }
        #endregion
    }
}
