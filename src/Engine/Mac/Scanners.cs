/*
 * Keeps one shared set of six scanners and records, for each scanner type key, whether its last
 * run finished without being aborted and its latest progress fraction. The constructor creates the
 * scanners and attaches handlers that write into two dictionaries keyed by each scanner's
 * ScannerType, and the query methods read back by that same int key.
 */
using System;
using System.Collections.Generic;
using FileDuplicates;
using ixvaZo;
using Model.AV;
using CyleRia;
using SystemToolsMac.StartupItems;
using SystemToolsMac.Uninstall;
using Utilizr;

namespace Engine.Mac
{
    public class Scanners
    {
        private static Scanners _instance;
        /// <summary>
        /// Created on first access, but the public constructor still allows separate instances with
        /// their own state.
        /// </summary>
        public static Scanners Instance => _instance ?? (_instance = new Scanners());
        
        /// <summary>
        /// Raised with null event args whenever the helper client reports an interruption.
        /// </summary>
        public event EventHandler HelperInterrupted;

        
        public StartupItemsScanner StartupItemsScanner { get; private set; }
        public DuplicatesScanner DuplicatesScanner { get; private set; }
        public UninstallScanner UninstallScanner { get; private set; }
        public JunkShredderScanner JunkScanner { get; private set; }
        public AVScanner QAntivirus { get; private set; }
        public AVScanner SAntivirus { get; private set; }

        /// <summary>
        /// True only after a completion event that was not aborted.
        /// </summary>
        private readonly Dictionary<int, bool> _completedIndex = new Dictionary<int, bool>();
        /// <summary>
        /// Progress fraction from 0 to 1; a type has no entry until it reports progress or, for
        /// startup items, completes.
        /// </summary>
        private readonly Dictionary<int, float> _progressIndex = new Dictionary<int, float>();

        public Scanners()
        {
            SSApp.HelperClient.AddInterruptedCallback(() => HelperInterrupted?.Invoke(this, null));

            DuplicatesScanner = new DuplicatesScanner();
            DuplicatesScanner.ScannerCompleted += (s, e) => SetCompleted(DuplicatesScanner.ScannerType, !e.Aborted);
            
            JunkScanner = new JunkShredderScanner();
            JunkScanner.ScannerCompleted += (s, e) => SetCompleted(JunkScanner.ScannerType, !e.Aborted);

            StartupItemsScanner = new StartupItemsScanner();
            StartupItemsScanner.ScannerCompleted += (sender, e) =>
            {
                SetCompleted(StartupItemsScanner.ScannerType, !e.Aborted);
                // Set to 1 on completion even when the run was aborted.
                _progressIndex[StartupItemsScanner.ScannerType] = 1;
            };
            
            UninstallScanner = new UninstallScanner();
            UninstallScanner.ScannerCompleted += (sender, e) => SetCompleted(UninstallScanner.ScannerType, !e.Aborted);
            // For example, index 3 of total 12 stores 0.25; a total of 0 yields NaN or infinity
            // rather than an exception.
            UninstallScanner.ScannerProgress += (sender, e) => _progressIndex[UninstallScanner.ScannerType] = (float)e.ProcessingIndex / (float)e.ProcessingTotal;

            QAntivirus = new AVScanner(Antivirus.Instance, true);
            QAntivirus.ScannerCompleted += (sender, e) => SetCompleted(QAntivirus.ScannerType, !e.Aborted);
            // Any progress event stores a fixed 0.5, not a measured fraction.
            QAntivirus.ScannerProgress += (sender, e) => _progressIndex[QAntivirus.ScannerType] = 0.5f;
            
            SAntivirus = new AVScanner(Antivirus.Instance, false);
            SAntivirus.ScannerCompleted += (sender, e) => SetCompleted(SAntivirus.ScannerType, !e.Aborted);
            SAntivirus.ScannerProgress += (sender, e) => _progressIndex[SAntivirus.ScannerType] = 0.5f;

            // Seeding false lets HasCompleted answer for these types before their first run.
            _completedIndex[DuplicatesScanner.ScannerType] = false;
            _completedIndex[JunkScanner.ScannerType] = false;
            _completedIndex[StartupItemsScanner.ScannerType] = false;
            _completedIndex[UninstallScanner.ScannerType] = false;
            _completedIndex[QAntivirus.ScannerType] = false;
            _completedIndex[SAntivirus.ScannerType] = false;
        }

        public float? GetLatestProgressPercent(int scannerType)
        {
            if (_progressIndex.ContainsKey(scannerType))
                return _progressIndex[scannerType];
            // Null means no progress has been recorded for this type yet.
            return null;
        }


        /// <summary>
        /// Throws KeyNotFoundException for a type not seeded in the constructor.
        /// </summary>
        public bool HasCompleted(int scannerType) => _completedIndex[scannerType];

        /// <summary>
        /// Clears only the completion flag; the stored progress value stays.
        /// </summary>
        public void ResetScanner(int scannerType) => SetCompleted(scannerType, false);
        
        private void SetCompleted(int scannerType, bool complete)
        {
            _completedIndex[scannerType] = complete;
        }
    }
}
