/*
 * Runs a list of compound scans one after another as a single smart scan and exposes the combined
 * state to the dashboard. StartScanning resets every sub-scan and hands StartScanningImpl to
 * AsyncHelper.BeginExecute. That loop waits on each sub-scan in turn and routes progress titles,
 * colours and results through InvokeOnMainThread. AbortScan sets the shared Aborted flag, which is
 * checked before each sub-scan, after each one and before the final summary, so an aborted run
 * never reaches the complete state.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using AppKit;
using GetText;
using Model.Boost;
using CyleRia.User;
using Utilizr.Logging;
using View;
using ViewController;

#endregion

namespace Model
{
    public class SmartScanViewModel : SectionViewModel
    {
        public SmartScanViewModel(PushChildView pushChild, params CompoundScanViewModel[] includedScanVms) : base(pushChild)
        {
            _smartScanVms = includedScanVms.ToList();
            Title = L._("Smart Scan");
            Subtitle = L._("Click Start Scan Below To Launch");
        }

        public override PaywallViewModel PaywallVM => null;
        /// <summary>
        /// True only after a run has completed and at least one sub-scan reports results; while
        /// scanning or after an abort it is false.
        /// </summary>
        public override bool HasResults =>
            IsComplete && _smartScanVms.Any(p => p.HasResults);

        public override bool IsScanning => _isScanning;

        public override bool IsComplete => _isComplete;

        public override List<CircularProgressItem> ProgressItems
        {
            get
            {
                // Built on first read and then cached: sub-scans with a null OverviewProgressItem
                // are skipped, and later reads return the same list.
                if (_progressItems == null)
                {
                    _progressItems = new List<CircularProgressItem>();
                    _progressItems.AddRange(_smartScanVms
                        .Where(p => p.OverviewProgressItem != null)
                        .Select(p => p.OverviewProgressItem));
                }
                return _progressItems;
            }
        }

        public override List<Segment> ProgressSegments
        {
            get
            {
                if (_progressSegments == null)
                {
                    _progressSegments = new List<Segment>();
                    _progressSegments.AddRange(_smartScanVms
                        .Where(p => p.OverviewProgressSegment != null)
                        .Select(p => p.OverviewProgressSegment));
                }
                return _progressSegments;
            }
        }

        public override void StartScanning()
        {
            // Cleared before the background loop starts, otherwise a previous abort would make the
            // loop return at once.
            Aborted = false;
            _smartScanVms.ForEach(a =>
            {
                // Any running sub-scan is stopped and its overview progress reset, and circular
                // navigation stays disabled until the run completes or is aborted.
                a.AbortScan();
                a.DisableCircularNavigation = true;
                a.ResetOverviewSegmentAndOverviewCircularProgress();
            });
            Progress = 0;

            Utilizr.Async.AsyncHelper.BeginExecute(StartScanningImpl);
            _isScanning = true;
            _isComplete = false;
            OnPropertyChanged("IsScanning", "IsComplete");
            
            Title = L._("Smart Scan In Progress");
            Subtitle = L._("Please wait...");
            Menu.GetItem(MenuType.Dashboard).IsLoading = true;
            SetScanningState();
        }
        
        public override void AbortScan()
        {
            // Set first so the scan loop and its main-thread callbacks see the abort before each
            // sub-scan is stopped and reset.
            Aborted = true;
            Menu.GetItem(MenuType.Dashboard).IsLoading = false;
            _smartScanVms.ForEach(vm =>
            {
                vm.AbortScan();
                vm.DisableCircularNavigation = false;
                vm.ResetOverviewSegmentAndOverviewCircularProgress();
            });
            _isComplete = false;
            _isScanning = false;
            OnPropertyChanged("IsScanning", "IsComplete");
            
            SetDefaultState();
        }

        private void StartScanningImpl()
        {
            SeverityTableViewModel results = null;
            // Sub-scans run in list order, each blocking until finished; the abort check at the
            // top stops the loop before the next one starts and skips the final summary block
            // entirely.
            foreach (var scanVm in _smartScanVms)
            {
                if (Aborted) 
                {
                    return;	
                }
                try
                {
                    scanVm.StartScanningAndWait(title =>
                    {
                        InvokeOnMainThread(() => ProgressTitle = new Util.AttributedString(title));
                    });
                    
                    InvokeOnMainThread(() =>
                    {
                        // An abort during this sub-scan leaves its overview segment and item reset
                        // rather than coloured, and its summary is not collected.
                        if (Aborted)
                        {
                            ResetSegment(scanVm.OverviewProgressSegment);
                            ResetCircularProgressItem(scanVm.OverviewProgressItem);
                            return;
                        }
                        // A sub-scan with results takes its own issues colour, a clean one green;
                        // the same colour goes to both the circular item and the segment.
                        var smartScanColor = scanVm.HasResults ? scanVm.IssuesColour : Util.ColorHelper.GREEN_COLOR;
                        scanVm.OverviewProgressItem.ProgressColor = smartScanColor;
                        scanVm.OverviewProgressSegment.Color = smartScanColor;

                        // results is created on the first summary, so it stays null when no
                        // sub-scan reaches this point, for example when every one throws.
                        results = results ?? new SeverityTableViewModel();
                        results.Data.Add(scanVm.SmartScanResultsSummary);
                    });
                }
                catch (Exception ex)
                {
                    // A failing sub-scan is logged and the loop moves on to the next one.
                    Log.Exception(LogCat, ex);
                }
                finally
                {
                    // Raised for every sub-scan the loop reaches, whether it succeeded, threw or
                    // was aborted mid-run.
                    InvokeOnMainThread(() => CompoundScanCompleted?.Invoke(this, scanVm));
                }
            }

            // An abort that lands while the last sub-scan runs ends the loop normally, so it is
            // checked again here; an aborted run stays in the state AbortScan left.
            InvokeOnMainThread(() =>
            {
                if (Aborted)
                {
                    return;
                }
                _isScanning = false;
                _isComplete = true;
                OnPropertyChanged("IsScanning", "IsComplete");
                
                Menu.GetItem(MenuType.Dashboard).IsLoading = false;
                SetCompleteState();
                string stateString = HasResults ?
                    L._("Serious") :
                    L._("Secure");
                Title = L._("Your System Status is: {0}", stateString);
                // Trial accounts are pointed at Fix Issues and others at the sections, matching
                // the two branches of PushResultsView; with no results the subtitle is empty.
                if (Account.Instance.IsTrial) 
                {
                    Subtitle = HasResults ? L._("Click Fix Issues to resolve") : string.Empty;
                }
                else 
                {
                    Subtitle = HasResults ? L._("Click a section to resolve") : string.Empty;
                }
                var resultsStatusString = HasResults ?
                    L._("High Risk") :
                    L._("System Secure");
                ProgressTitle = new Util.AttributedString(new Util.AttributedSpan(resultsStatusString, Util.AttributedSpan.SpanStyle.Bold, size: 14));
                _smartScanResults = new GUI.Mac.SmartScanResultsViewModel(Title, Subtitle, results, ProgressSegments, ProgressTitle);
                _smartScanVms.ForEach(p => p.DisableCircularNavigation = false);
                
                Menu.Instance.Select(MenuType.Dashboard, true);
            });
        }

        internal override void PushResultsView()
        {
            if (!IsComplete || !HasResults || _smartScanResults == null) return;

            // Trial accounts get the results view pushed as a child; other accounts only see a tip
            // pointing at the sections.
            if (Account.Instance.IsTrial)
            {
                var resultsView = new GUI.Mac.SmartScanResultViewController();
                resultsView.SetViewModel(_smartScanResults);
                PushChild?.Invoke(resultsView, _smartScanResults);
                return;
            }
            else
            {
                TipMessage = L._("Click on a section above to manage or resolve any outstanding issues.");
                ShowTip = true;
            }
        }

        public event EventHandler<CompoundScanViewModel> CompoundScanCompleted;
        
        private readonly List<CompoundScanViewModel> _smartScanVms;
        private GUI.Mac.SmartScanResultsViewModel _smartScanResults;
        private bool _isScanning;
        private bool _isComplete;
        private List<CircularProgressItem> _progressItems;
        private List<Segment> _progressSegments;
    }
}
