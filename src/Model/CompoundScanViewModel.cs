/*
 * Groups several scan item view models into one section, runs their scans one after another, and
 * combines their state. The constructor subscribes to each child's PropertyChanged and maps
 * progress, completion, scanning and count changes onto one overview circular progress item and
 * one segment. Progress is the weight-averaged progress of the children, IsComplete needs every
 * child to be complete, and IsScanning follows the first child that is scanning but not complete.
 * Whenever IsComplete is raised while true, SetCompleteState builds a results summary with one row
 * per child. Aborting resets every child and every progress visual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Utilizr.Async;
using Utilizr.Logging;
using View;
using ViewController;
using SystemToolsMac;
using System.Threading;
using Util;
using Model.Boost;

namespace Model
{
    public abstract class CompoundScanViewModel: SectionViewModel
    {
        public CompoundScanViewModel(PushChildView pushChild, string title, params ScanItemViewModel[] items): base(pushChild)
        {
            Items = new List<ScanItemViewModel>();
            Items.AddRange(items);
            // Each child's notifications are relayed as this section's own and mirrored onto the
            // overview item and segment; the child that raised the event is available as a.
            Items.ForEach(a => a.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Progress")
                {
                    OnPropertyChanged("Progress");
                    // Progress here is the weighted aggregate over all children, not the value of
                    // the child that changed.
                    OverviewProgressItem.Progress = Progress;
                    OverviewProgressSegment.Progress = Progress;
                }
                else if (e.PropertyName == "IsComplete")
                {
                    OnPropertyChanged("IsComplete");
                    // When every child is done, the overview shows as finished. Otherwise, a child
                    // whose scan was not started by the sequential run, for example one started on
                    // its own, ends the busy state only if no other child is still scanning.
                    if (IsComplete)
                    {
                        OverviewProgressItem.Subtitle = ScanningCompleteOverviewSubtitle;
                        OverviewProgressItem.IsInProgress = false;
                        IsBusy = false;
                    }
                    else if (a.ScanStartSource != ScanStartSource.Sequence)
                    {
                        // Except drops the child that raised the event, so its own state does not
                        // count toward the check.
                        var allOtherItems = Items.Except(new[] {a});
                        var othersAreComplete = allOtherItems.All(c => !c.IsScanning);
                        if (othersAreComplete)
                        {
                            OverviewProgressItem.Subtitle = ScanningCompleteOverviewSubtitle;
                            OverviewProgressItem.IsInProgress = false;
                            IsBusy = false;
                        }
                    }

                    // The colour is recomputed after every completion change: the issues colour if
                    // any child has results, green otherwise.
                    var colour = HasResults ? IssuesColour : ColorHelper.GREEN_COLOR;
                    OverviewProgressItem.ProgressColor = colour;
                    OverviewProgressSegment.Color = colour;

                }
                else if (e.PropertyName == "IsScanning")
                {
                    // Only the move into scanning is handled here; the move out of scanning is
                    // handled through IsComplete.
                    if (IsScanning)
                    {
                        OverviewProgressItem.Subtitle = ScanningOverviewSubtitle;
                        OverviewProgressItem.IsInProgress = true;
                        IsBusy = true;
                    }
                }
                else if (e.PropertyName == "ScannedCount")
                {
                    UpdateScannedCount();
                }
                else if (e.PropertyName == "ResultsCount")
                {
                    // A change to the results count after a scan, such as items removed in a
                    // results view, refreshes the subtitle and colour, but only while neither this
                    // section nor the sending child is scanning.
                    if (!IsScanning && !a.IsScanning)
                    {
                        OverviewProgressItem.Subtitle = ScanningCompleteOverviewSubtitle;
                        OverviewProgressItem.ProgressColor = HasResults ? IssuesColour : ColorHelper.GREEN_COLOR;
                        OverviewProgressSegment.Color = OverviewProgressItem.ProgressColor;
                    }
                }
            });

            Title = title;

            OverviewProgressItem = new CircularProgressItem
            {
                Title = new AttributedString(new AttributedSpan(title, AttributedSpan.SpanStyle.Bold)),
                IconFile = CircularProgressIconFile,
                Subtitle = new AttributedString(GetText.L._("Pending Scan")),
                Clicked = () =>
                {
                    // A click opens this section's menu entry unless DisableCircularNavigation is
                    // set.
                    if (!DisableCircularNavigation)
                    {
                        Menu.Instance.Select(MenuType, true);
                    }
                }
            };

            OverviewProgressSegment = new Segment(title, 1f);

            // Children may already be scanning or complete when the section is built, so the
            // overview starts in the matching state.
            if (IsScanning)
            {
                OverviewProgressItem.IsInProgress = true;
                IsBusy = true;
            }

            if (IsComplete)
            {
                SetCompleteState();
            }

            // Every IsComplete notification that arrives while complete rebuilds the complete
            // state, including the one raised at the end of StartSequentialScan.
            PropertyChanged += (sender, e) =>
                               {
                                   if (e.PropertyName == "IsComplete" && IsComplete)
                                   {
                                       SetCompleteState();
                                   }
                               };
        }

        public abstract AttributedString ScanningOverviewSubtitle { get; }

        public abstract AttributedString ScanningCompleteOverviewSubtitle { get; }

        public abstract string CircularProgressIconFile { get; }

        public abstract ResultSummaryItem SmartScanResultsSummary { get; }

        public abstract MenuType MenuType { get; }

        private CircularProgressItem _overviewProgressItem = null;
        public CircularProgressItem OverviewProgressItem
        {
            get { return _overviewProgressItem; }
            set
            {
                if (_overviewProgressItem == value) return;
                _overviewProgressItem = value;
                OnPropertyChanged("OverviewProgressItem");
            }
        }

        private Segment _overviewProgressSegment = null;
        public Segment OverviewProgressSegment
        {
            get { return _overviewProgressSegment; }
            set
            {
                if (_overviewProgressSegment == value) return;
                _overviewProgressSegment = value;
                OnPropertyChanged("OverviewProgressSegment");
            }
        }

        private List<ScanItemViewModel> _items = null;
        public List<ScanItemViewModel> Items
        {
            get { return _items; }
            set
            {
                if (_items == value) return;
                _items = value;
                OnPropertyChanged("TotalWeight");
                OnPropertyChanged("Progress");
                OnPropertyChanged("ProgressItems");
                OnPropertyChanged("ProgressSegments");
                OnPropertyChanged("HasResults");
                OnPropertyChanged("IsComplete");
                OnPropertyChanged("CurrentItem");
                OnPropertyChanged("IsScanning");
                OnPropertyChanged("Items");
            }
        }

        public float TotalWeight => Items.Any() ? Items.Sum(a => a.GroupWeight) : 0;

        public override List<CircularProgressItem> ProgressItems => Items.Select(a => a.CircularProgress).ToList();

        public override List<Segment> ProgressSegments => Items.Select(a => a.Segment).ToList();

        public override bool HasResults => Items.Any(a => a.HasResults);

        public override bool IsScanning => CurrentItem?.IsScanning ?? false;

        public override bool IsComplete => Items.All(p => p.IsComplete);

        /// <summary>
        /// Example: two children with weights 1 and 3 and progress 1.0 and 0.0 give (1*1 + 0*3)/4 =
        /// 0.25. With no children the result is 0 and no division happens.
        /// </summary>
        public override float Progress => Items.Any() ? (Items.Sum(a => a.Progress*a.GroupWeight)/TotalWeight) : 0;

        public override PaywallViewModel PaywallVM => null;

        public virtual NSColor IssuesColour => ColorHelper.RED_COLOR;

        private bool _disableCircularNavigation;
        public bool DisableCircularNavigation
        {
            get { return _disableCircularNavigation; }
            set
            {
                if (Equals(_disableCircularNavigation, value)) return;
                _disableCircularNavigation = value;
                OnPropertyChanged("DisableCircularNavigation");
                OverviewProgressItem.DisableMouseOver = value;
            }
        }

        /// <summary>
        /// Returns the first child, in list order, that is scanning and not yet complete, or null
        /// if there is none; IsScanning is false when this returns null.
        /// </summary>
        private ScanItemViewModel CurrentItem
        {
            get
            {
                foreach (var item in Items)
                {
                    if (!item.IsComplete && item.IsScanning) return item;
                }
                return null;
            }
        }

        private void UpdateScannedCount()
        {
            // The sub-subtitle is cleared when nothing is scanning or no child reports a count.
            // Otherwise null counts add as zero: counts of 120, null and 30 show 150.
            if (!IsScanning || !Items.Any(a => a.ScannedCount != null))
            {
                InvokeOnMainThread(() => OverviewProgressItem.SubSubtitle = null);
                return;
            }
            
            var scannedCount = Items.Sum(a => a.ScannedCount ?? 0);
            InvokeOnMainThread(() => OverviewProgressItem.SubSubtitle = FormatScannedCount(scannedCount));

        }

        public void ResetOverviewSegmentAndOverviewCircularProgress()
        {
            ResetSegment(OverviewProgressSegment);
            ResetCircularProgressItem(OverviewProgressItem);
        }

        protected virtual string FormatScannedCount(long count)
        {
            return GetText.L._p("Scanned {0:N0} File", "Scanned {0:N0} Files", count, count);
        }

        /// <summary>
        /// A new SeverityTableViewModel is created on each call, so repeated completion replaces
        /// the summary rows instead of adding more.
        /// </summary>
        protected override void SetCompleteState()
        {
            base.SetCompleteState();
            UpdateScannedCount();
            ProgressTitle = ProgressTitleScanCompleted;
            ShowTip = true;

            ResultsSummary = new SeverityTableViewModel();
            OverviewProgressItem.IsInProgress = false;
            IsBusy = false;
            foreach (var item in Items)
            {
                ResultsSummary.Data.Add(new ResultSummaryItem
                {
                    ActionTitle = item.ResultsActionTitle,
                    Title = item.SegmentTitle,
                    Result = new AttributedString(item.ResultsCountSummary),
                    Severity = item.ResultSeverity,
                    Click = item.ResultsAction
                });
            }
        }

        internal override void DoAction()
        {
            base.DoAction();
        }

        /// <summary>
        /// Returns at once; the sequential scan runs through AsyncHelper.BeginExecute.
        /// StartScanningAndWait instead blocks its caller until the loop ends.
        /// </summary>
        public override void StartScanning()
        {
            ResetOverviewSegmentAndOverviewCircularProgress();
            AsyncHelper.BeginExecute(() => StartSequentialScan());
        }

        public override void AbortScan()
        {
            // Aborted is set first so the sequential loop skips the children that remain once the
            // current wait returns.
            Aborted = true;
            Items.ForEach(i => i.AbortScan());
            ShowTip = false;
            IsBusy = false;
            Menu.GetItem(MenuType).IsLoading = false;
            ProgressSegments.ForEach(p => ResetSegment(p));
            ProgressItems.ForEach(p => ResetCircularProgressItem(p));
            ResetSegment(OverviewProgressSegment);
            ResetCircularProgressItem(OverviewProgressItem);
            SetDefaultState();
        }

        public void StartScanningAndWait(Action<string> newSection)
        {
            StartSequentialScan(newSection);
        }

        private void StartSequentialScan(Action<string> newSection = null)
        {
            Aborted = false;
            foreach (var item in Items)
            {
                // continue is used, not break, so the remaining children are skipped but
                // IsComplete is still raised after the loop.
                if (Aborted) continue;
                EventHandler completedHandler = null;
                try
                {
                    // The AutoResetEvent is set by the child's ScanCompleted, and WaitOne blocks
                    // this thread until then. Marking the child as started by Sequence keeps the
                    // IsComplete handler above from ending the busy state between children.
                    var scanWait = new AutoResetEvent(false);
                    completedHandler = (s, e) => scanWait.Set();
                    item.ScanStartSource = ScanStartSource.Sequence;
                    item.ScanCompleted += completedHandler;
                    item.StartScanning();
                    SetScanningState();
                    // newSection receives the child's progress title so the caller can label the
                    // section now being scanned.
                    newSection?.Invoke(item.SmartScanSectionProgressTitle);
                    scanWait.WaitOne();
                }
                catch (Exception e)
                {
                    Log.Exception(LogCat, e);
                }
                finally
                {
                    // The handler is removed in finally, so a child that throws is logged and the
                    // loop moves on to the next child without leaving a subscription behind.
                    item.ScanCompleted -= completedHandler;
                }
            }

            // Raised once after the loop so listeners re-evaluate completion, which triggers
            // SetCompleteState when every child is complete.
            OnPropertyChanged("IsComplete");
        }

        internal override void PushResultsView()
        {
            if (IsComplete)
            {
                // This pushes the first child with results. FirstOrDefault returns null when none
                // has any, and then nothing is pushed.
                var viewModel = Items.FirstOrDefault(a => a.HasResults);
                viewModel?.PushResultsView();
            }
        }
    }
}
