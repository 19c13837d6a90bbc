/*
 * Finds duplicate files through a native search and turns each reported file into a list item
 * while keeping running totals of count and size. SetScope stores the folders to search: either
 * five default home folders or the active rows of a chosen directory list. Implementation passes
 * those stored paths to the native search and, for each file the search reports, appends an item,
 * raises ScannerProgress and then adds that file and its copies to the totals. StartScanningAsync
 * starts the scan through the base class, and a scan stopped by its cancel token ends without an
 * error.
 */
using System;
using System.Collections.Generic;
using SystemToolsMac.Interfaces;
using Foundation;
using System.Linq;
using SystemToolsMac.DuplicatedFiles;
using SystemToolsNative;

namespace SystemToolsMac.DuplicatedFiles
{
    public class DuplicatedFilesScanner : AbstractScanner
    {
        /// <summary>
        /// Holds one item per original file reported by the native search; that file's copies are
        /// passed into the item rather than added as separate entries.
        /// </summary>
        private List<IDuplicatedFilesItem> _results;
        private NSMutableArray _resultsDuplicated;
        private List<string> listPaths = new List<string>();
        private string[] _customPaths;
        /// <summary>
        /// Counts originals plus copies, so each reported file adds 1 + NumDuplicates.
        /// </summary>
        public int DuplicatedFilesNumber;
        public long DuplicatedFilesSize;
        private NSMutableArray _directories = new NSMutableArray();
        public string userHomeDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Implementation casts this to nuint, where -1 wraps to the largest nuint value, so a
        /// reset previousClickedRow never equals a real row index.
        /// </summary>
        public int resetClickValue = -1;

        public DuplicatedFilesScanner()
        {
            _customPaths = null;
            _results = new List<IDuplicatedFilesItem>();
            _resultsDuplicated = new NSMutableArray();
            // Both files and folders are deleted through DeleteAsRoot.
            Cleaner = new DuplicatedFilesCleaner(file => file.DeleteAsRoot(), dir => dir.DeleteAsRoot());
        }

        public event EventHandler<DuplicatedFilesEventArgs> ScannerProgress;

        public DuplicatedFilesCleaner Cleaner { get; set; }
        public IReadOnlyList<IDuplicatedFilesItem> Results => _results;
        public NSArray ResultsDuplicated => _resultsDuplicated;
        public string[] CustomPaths => _customPaths;
        public List<string> ListPaths => listPaths;
        public bool CustomScan { get; set; }
        public nuint previousClickedRow { get; set; }

        public override int ScannerType => ScannerID.DuplicateFiles;

        public void CleanSelected()
        {
            _results.Clear();
            _resultsDuplicated.RemoveAllObjects();
            DuplicatedFilesNumber = 0;
            DuplicatedFilesSize = 0;
            _directories = null;
        }

        public void SetScope(NSMutableArray directoriesArray, bool customScan)
        {
            // Clearing first makes each call replace the previous scope instead of adding to it.
            if (listPaths != null)
                listPaths.Clear();

            CustomScan = customScan;
            // quick scan path
            if (directoriesArray == null)
            {
                listPaths.Add(userHomeDirectory + "/Applications/");
                listPaths.Add(userHomeDirectory + "/Documents/");
                listPaths.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
                listPaths.Add(userHomeDirectory + "/Movies/");
                listPaths.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));

                _customPaths = listPaths.ToArray();
                return;
            }

            // custom scan paths
            for (nuint index = 0; index < directoriesArray.Count; index++)
            {
                DuplicatedFilesItem activeDir = directoriesArray.GetItem<DuplicatedFilesItem>(index);
                // Only rows whose IsActiveRealState is set become search roots, and a list with no
                // active rows leaves the path array empty.
                if (activeDir.IsActiveRealState)
                    listPaths.Add(activeDir.AppPath);
            }
            _customPaths = listPaths.ToArray();

        }

        protected internal override void Implementation()
        {
            duplicateFile df = new duplicateFile();
            var indexNumber = 0;
            // Clears the results and totals so that a rerun does not add to the previous scan's
            // numbers.
            CleanSelected();
            previousClickedRow = (nuint)resetClickValue;
            try
            {
                df.GetDuplicateFiles(CustomPaths, (pFile) =>
                {
                    var duplicatedFile = new DuplicatedFilesItem(pFile.Name, pFile.Path, pFile.Size, pFile.TotalDupSize, false, pFile.Dupfile, pFile.ItemIcon, pFile.NumDuplicates, indexNumber);
                    _results.Add(duplicatedFile);
                    // The event fires before the totals are updated, so it carries the totals of
                    // earlier files only. For example, a first file with 2 copies and a
                    // TotalDupSize of 300 raises the event with 0 and 0, and afterwards the count
                    // is 3 and the size is 300.
                    OnScannerProgress(new DuplicatedFilesEventArgs(duplicatedFile, DuplicatedFilesNumber, DuplicatedFilesSize));
                    DuplicatedFilesNumber++;
                    DuplicatedFilesNumber += pFile.NumDuplicates;
                    // indexNumber starts at 0 with the cleared list, so it matches each item's
                    // position in _results.
                    indexNumber++;
                    DuplicatedFilesSize += pFile.TotalDupSize;
                    // Throwing out of the callback is the only way to stop the native scan. The
                    // catch below ends a stopped scan quietly; any other failure is left to the
                    // base class, which reports it as an error.
                    if (cancelToken.IsCancellationRequested) throw new Exception("Scanner Stopped");
                });
            }
            catch (Exception) when (cancelToken.IsCancellationRequested)
            {
            }
        }

        protected virtual void OnScannerProgress(DuplicatedFilesEventArgs args)
        {
            ScannerProgress?.Invoke(this, args);
        }

        /// <summary>
        /// Passes this scanner's type to the base overload and returns that overload's result.
        /// </summary>
        public bool StartScanningAsync()
        {
            return StartScanningAsync(ScannerType);
        }
    }
}
