/*
 * Drives one scan section of the Boost screen: it wraps a scanner, mirrors its state into a single
 * progress segment and a circular progress item, and turns clicks into either starting a scan or
 * opening results. The constructor builds both view items, picks the scanning or complete look
 * from the scanner's current state, and relays the scanner's start and completion events through
 * InvokeOnMainThread to OnScanStarted and OnScanComplete. A PropertyChanged handler on the view
 * model itself copies Progress, SegmentTitle, ScannedCount, Disabled and CircularProgressSubtitle
 * changes onto those items, so raising these properties is how the view items get refreshed.
 * AbortScan returns everything to the default state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AppKit;
using CyleRia;
using ViewController;
using Util;
using Engine.Mac;
using SharedDesktop; 
using Utilizr.Logging;

namespace Model.Boost
{
    public abstract class ScanItemViewModel : SectionViewModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float _groupWeight = 1f;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ScanStartSource _scanStartSource;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private View.CircularProgressItem _circularProgress;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private View.Segment _segment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MenuItem _menu;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long? _badgeCount;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _disabled;

        public abstract string SegmentTitle { get; }

        public abstract string Icon { get; }

        public abstract long ResultsCount { get; }

        public abstract long? ScannedCount { get; }

        public abstract string ResultsCountSummary { get; }
        public abstract string SmartScanSectionProgressTitle { get; }

        public event EventHandler ScanStarted;

        public event EventHandler ScanCompleted;

        public ScanStartSource ScanStartSource
        {
            get { return _scanStartSource; }
            set
            {
                if (object.Equals(_scanStartSource, value))
                {
                    // Not changed
                    return;
                }

                _scanStartSource = value;
                OnPropertyChanged();
            }
        }

        public virtual string ProgressSubtitleInitialState => GetText.L._("Click To Start");
        public virtual string ProgressSubtitleScanning => GetText.L._("Scanning...");
        public virtual string ProgressSubtitleDisabled => GetText.L._("Please wait...");

        /// <summary>
        /// A prompt to manage when there are results (ResultsCount above zero unless HasResults is
        /// overridden), otherwise a prompt to scan again.
        /// </summary>
        public virtual string ProgressSubtitleScanCompleted
        {
            get
            {
                if (HasResults)
                {
                    return GetText.L._("Click To Manage");
                }
                else
                {
                    return GetText.L._("Re-run Scan");
                }
            }
        }

        /// <summary>
        /// Chosen in priority order: Disabled wins over everything, then a finished scan (bold,
        /// blue), then a running scan, then the initial prompt. It is rebuilt on every read, so the
        /// circular item only changes when a CircularProgressSubtitle change is raised and the
        /// handler copies it across.
        /// </summary>
        public virtual AttributedString CircularProgressSubtitle
        {
            get
            {
                if (Disabled)
                {
                    return new AttributedString(ProgressSubtitleDisabled);
                }
                if (IsComplete)
                {
                    return new AttributedString(new AttributedSpan[]
                    {
                        new AttributedSpan(ProgressSubtitleScanCompleted, AttributedSpan.SpanStyle.Bold, null)
                        {
                            Color = Style.Color.FromNSColor(ColorHelper.BLUE_COLOR),
                        }
                    });
                }
                else if (IsScanning)
                {
                    return new AttributedString(ProgressSubtitleScanning);
                }
                return new AttributedString(ProgressSubtitleInitialState);

            }
        }

        /// <summary>
        /// Same HasResults split as the completed subtitle, used for the results action label.
        /// </summary>
        public virtual string ResultsActionTitle
        {
            get
            {
                if (HasResults)
                {
                    return GetText.L._("Resolve");
                }
                else
                {
                    return GetText.L._("Re-run Scan");
                }
            }
        }

        public override bool IsScanning => Scanner.IsScanning;
        /// <summary>
        /// Complete only when the scanner is idle and the shared Scanners registry reports this
        /// scanner type as finished; AbortScan resets that registry entry, which turns this back to
        /// false.
        /// </summary>
        public override bool IsComplete
        {
            get { return !Scanner.IsScanning && Scanners.Instance.HasCompleted(Scanner.ScannerType); }
        }
        
        /// <summary>
        /// Percentage form of RelativeSeverity, not clamped: 30 results against a threshold of 120
        /// gives 0.25, so 25; 240 results gives 200.
        /// </summary>
        public double ResultSeverity => RelativeSeverity() * 100;

        public View.CircularProgressItem CircularProgress
        {
            get { return _circularProgress; }
            set
            {
                if (ReferenceEquals(_circularProgress, value))
                {
                    // Not changed
                    return;
                }

                _circularProgress = value;
                // ProgressItems builds its list from this property on each read, so listeners of
                // that list are told as well.
                OnPropertyChanged("ProgressItems");
                OnPropertyChanged();
            }
        }

        public View.Segment Segment
        {
            get { return _segment; }
            set
            {
                if (ReferenceEquals(_segment, value))
                {
                    // Not changed
                    return;
                }

                _segment = value;
                // Same pairing as CircularProgress: ProgressSegments wraps this value.
                OnPropertyChanged("ProgressSegments");
                OnPropertyChanged();
            }
        }

        public MenuItem Menu
        {
            get { return _menu; }
            set
            {
                if (ReferenceEquals(_menu, value))
                {
                    return;
                }

                _menu = value;
                OnPropertyChanged();
            }
        }

        public float GroupWeight
        {
            get { return _groupWeight; }
            set
            {
                if (object.Equals(_groupWeight, value))
                {
                    return;
                }

                _groupWeight = value;
                OnPropertyChanged();
            }
        }

        public virtual long? BadgeCount
        {
            get { return _badgeCount; }
            protected set
            {
                if (object.Equals(_badgeCount, value))
                {
                    return;
                }

                _badgeCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A fresh one-element list on every read, so changes made to a returned list are not kept.
        /// </summary>
        public override List<View.CircularProgressItem> ProgressItems => new List<View.CircularProgressItem>()
        {
            CircularProgress,
        };

        public override List<View.Segment> ProgressSegments => new List<View.Segment>()
        {
            Segment,
        };

        public override PaywallViewModel PaywallVM => null;

        /// <summary>
        /// Override in an inherited class if there can be results after scanning multiple items.
        /// </summary>
        public override bool HasResults
        {
            get { return ResultsCount > 0; }
        }

        public virtual NSColor IssuesColour => ColorHelper.RED_COLOR;

        public bool Disabled
        {
            get { return _disabled; }
            // Raises CircularProgressSubtitle before Disabled; the handler for Disabled then
            // updates the click and hover flags and raises the subtitle change again.
            set
            {
                if (object.Equals(_disabled, value))
                {
                    return;
                }

                _disabled = value;
                OnPropertyChanged("CircularProgressSubtitle");
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The base constructor has already run SetDefaultState and hooked logout to AbortScan.
        /// Abstract members such as SegmentTitle, Icon and Scanner are read here, so overrides must
        /// return usable values before a derived constructor body runs.
        /// </summary>
        public ScanItemViewModel(PushChildView pushChild)
             : base(pushChild)
        {
            // The base constructor already stored this reference, so the setter returns early
            // without raising a change.
            PushChild = pushChild;
            Segment = new View.Segment(this.SegmentTitle, 1f);

            // Subtitle is a snapshot taken now; later changes reach it only through the
            // CircularProgressSubtitle branch of the handler below.
            CircularProgress = new View.CircularProgressItem()
            {
                Title = new AttributedString(new AttributedSpan[]
                {
                    new AttributedSpan(SegmentTitle, AttributedSpan.SpanStyle.Bold, null)
                }),
                Subtitle = CircularProgressSubtitle,
                Clicked = OnCircularProgressClick,
                IconFile = Icon
            };

            // Handler on this object's own change notifications that keeps the segment and
            // circular item in step with the model; any path that changes these properties must
            // raise them through OnPropertyChanged for the view items to follow.
            PropertyChanged += delegate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Progress")
                {
                    Segment.Progress = Progress;
                }
                else if (e.PropertyName == "SegmentTitle")
                {
                    Segment.Title = SegmentTitle;
                }
                else if (e.PropertyName == "ScannedCount")
                {
                    // Only a known count is shown; a null ScannedCount leaves the previous line in
                    // place.
                    if (this.ScannedCount.HasValue)
                    {
                        // The text update goes through InvokeUIRateLimited; a count of 1 picks the
                        // singular form and any other count the plural, e.g. 1234 gives Scanned
                        // 1,234 Files with N0 digit grouping.
                        InvokeUIRateLimited(delegate
                        {
                            CircularProgress.SubSubtitle = GetText.L._p(
                                "Scanned {0:N0} File",
                                "Scanned {0:N0} Files",
                                this.ScannedCount.Value,
                                this.ScannedCount.Value
                            );
                        }, true);
                    }
                }
                else if (e.PropertyName == "Disabled")
                {
                    CircularProgress.DisableClick = Disabled;
                    CircularProgress.DisableMouseOver = Disabled;
                    OnPropertyChanged("CircularProgressSubtitle");
                }
                else if (e.PropertyName == "CircularProgressSubtitle")
                {
                    CircularProgress.Subtitle = CircularProgressSubtitle;
                }
            };

            // Picks the starting look from the scanner's state at construction; if it is neither
            // scanning nor complete, the default state set by the base constructor stays.
            if (IsScanning)
            {
                ActivateScanningState();
            }
            else if (IsComplete)
            {
                ActivateCompleteState();
            }

            if (Scanner != null)
            {
                // Scanner events are relayed through InvokeOnMainThread so the state methods run
                // there, with the abort flag passed on from the completion arguments.
                Scanner.ScannerStarted += delegate 
                {
                    InvokeOnMainThread(OnScanStarted); 
                };
                Scanner.ScannerCompleted += delegate(object sender, SystemToolsMac.AbstractScanningCompleteEventArgs e)
                {
                    InvokeOnMainThread(delegate 
                    { 
                        OnScanComplete(e.Aborted);
                    });
                };
            }

        }

        public abstract SystemToolsMac.AbstractScanner Scanner { get; }

        public abstract MenuType MenuType { get; }

        public abstract MenuSubType SubMenuType { get; }

        public abstract long SeverityThreshold { get; }

        public override void StartScanning()
        {
            // A second call while a scan runs is ignored. Aborted is cleared before starting; the
            // scan proceeds asynchronously and reports back through the ScannerStarted and
            // ScannerCompleted handlers.
            if (IsScanning)
            {
                return;
            }
            Aborted = false;
            Scanner.StartScanningAsync(Scanner.ScannerType);
        }

        protected override void OnActionButtonClicked()
        {
            // Recorded before the base handler, which reaches DoAction through virtual dispatch,
            // so the Disabled check below still applies.
            this.ScanStartSource = ScanStartSource.ActionButton;
            base.OnActionButtonClicked();
        }

        protected virtual void OnCircularProgressClick()
        {
            this.ScanStartSource = ScanStartSource.CircularProgress;
            DoAction();
        }

        /// <summary>
        /// Gate for both click paths; when Disabled nothing happens, otherwise the base decides
        /// between opening results and starting a scan.
        /// </summary>
        internal override void DoAction()
        {
            if (!this.Disabled)
            {
                base.DoAction();
            }
        }

        protected virtual void OnScanStarted()
        {
            // Raising IsScanning and IsComplete makes bound views re-read the scanner-backed
            // values; IsBusy is set once the visuals have switched to scanning.
            OnPropertyChanged("IsScanning");
            OnPropertyChanged("IsComplete");
            ActivateScanningState();
            IsBusy = true;
            if (ScanStarted != null)
                ScanStarted(this, new EventArgs());
        }

        protected virtual void OnScanComplete(bool scanAborted)
        {
            IsBusy = false;
            OnPropertyChanged("IsScanning");
            OnPropertyChanged("IsComplete");
            OnPropertyChanged("ResultsCount");
            OnPropertyChanged("ScannedCount");

            // A finished scan gets the completion look; an aborted one goes back to the blue,
            // zero-progress look and clears the menu entry's loading flag. The badge follows: 12
            // results with no abort gives 12, an abort gives null.
            if (!scanAborted)
            {
                ActivateCompleteState();
            }
            else
            {
                ResetSegment(Segment);
                ResetCircularProgressItem(CircularProgress);
                Model.Menu.GetItem(MenuType).IsLoading = false;
            }

            this.BadgeCount = HasResults && !scanAborted ? (long?)ResultsCount : null;

            if (ScanCompleted != null)
                ScanCompleted(this, new EventArgs());
        }

        private void ActivateScanningState()
        {
            // SetScanningState queues its own main-thread call for the title and buttons, inside
            // this one.
            InvokeOnMainThread(delegate
            {
                SetScanningState();
                OnPropertyChanged("CircularProgressSubtitle");
                CircularProgress.IsInProgress = true;
                var blue = ColorHelper.BLUE_COLOR;
                Segment.Color = blue;
                CircularProgress.ProgressColor = blue;
            });
        }

        public void ActivateCompleteState()
        {
            // UI Updates
            InvokeOnMainThread(delegate
            {
                ShowTip = true;
                OnPropertyChanged("CircularProgressSubtitle");
                // Setting Progress to 1 below also reaches Segment.Progress through the
                // constructor's handler.
                CircularProgress.Progress = 1;
                CircularProgress.SubSubtitle = null;
                // IssuesColour (red unless overridden) when there are results, green otherwise,
                // applied to both view items; the single button then offers Fix Issues or Start
                // Scan, both wired to DoAction.
                var colour = HasResults ? IssuesColour : ColorHelper.GREEN_COLOR; 
                CircularProgress.ProgressColor = colour;
                CircularProgress.IsInProgress = false;
                Segment.Color = colour;
                Progress = 1;
                ProgressTitle = ProgressTitleScanCompleted;
                Buttons.Clear();
                Buttons.Add(new ContentButtonViewModel
                {
                    Title = HasResults ? GetText.L._("Fix Issues") : GetText.L._("Start Scan"),
                    BackgroundColor = Style.Color.FromNSColor(ColorHelper.GREEN_COLOR),
                    Clicked = DoAction,
                });
            }
            );
        }

        public virtual void ResultsAction()
        {            
            DoAction();
        }

        public double RelativeSeverity()
        {
            // Plain double division, so a SeverityThreshold of 0 yields infinity, or NaN when
            // ResultsCount is also 0, rather than an exception.
            return (double)ResultsCount / (double) SeverityThreshold;
        }

        public override void AbortScan()
        {
            // Order: stop the scanner, finish any progress estimator as unsuccessful, zero
            // Progress (which the handler copies to the segment), reset the shared registry entry
            // so IsComplete becomes false, reset both view items, recompute the subtitle, clear
            // the badge and restore the Start Scan button.
            Scanner.StopScanning();
            if (_progressEstimator != null)
            {
                _progressEstimator.Finished(false);
            }
            Progress = 0;
            Scanners.Instance.ResetScanner(Scanner.ScannerType);
            ResetSegment(Segment);
            ResetCircularProgressItem(CircularProgress);
            OnPropertyChanged("CircularProgressSubtitle");
            BadgeCount = null;
            SetDefaultState();
        }
    }
}
