/*
 * Base for a Boost section page: it holds the progress title, progress value and results view
 * hook, and offers three button layouts (default, scanning, complete) that subclasses switch
 * between as a scan moves on. DoAction is the shared click handler that either opens results or
 * starts a scan, depending on the abstract state members. The constructor applies the default
 * layout at once and ties logout to AbortScan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using AppKit;
using CoreGraphics;
using CyleRia;
using Util;
using View;
using Engine.Mac;
using SharedDesktop;

namespace Model.Boost
{
    /// <summary>
    /// Each Boost feature in Manager.
    /// </summary>
    public abstract class SectionViewModel : BaseContentPageViewModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AttributedString _progressTitle = new AttributedString(GetText.L._("Pending Scan"));

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float _progress;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PushChildView _pushChild;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ViewController.SeverityTableViewModel _resultsSummary;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _aborted;

        private static Action _demoFinishScan;

        public SectionViewModel(PushChildView pushChild)
        {
            PushChild = pushChild;
            // Runs before any derived constructor body and reads the virtual
            // ProgressTitleInitialState; the logout hook below calls the abstract AbortScan on
            // each instance, whatever its state.
            SetDefaultState();
            Engine.Mac.SSApp.AppState.LoggedOut += delegate
            {
                AbortScan();
            };
        }

        public virtual AttributedString ProgressTitle
        {
            get { return _progressTitle; }
            set
            {
                // Compared by reference: the title getters build a new AttributedString on each
                // read, so assigning one always raises a change even when the text matches.
                if (ReferenceEquals(_progressTitle, value))
                {
                    // Not changed
                    return;
                }

                _progressTitle = value;
                OnPropertyChanged();
            }
        }

        public virtual AttributedString ProgressTitleInitialState
        {
            get
            {
                return new AttributedString(GetText.L._("Pending Scan"));
            }
        }

        public virtual AttributedString ProgressTitleScanning
        {
            get
            {
                return new AttributedString(GetText.L._("Scanning"));
            }
        }

        public virtual float Progress
        {
            get { return _progress; }
            set
            {
                // Assigning the current value raises no change, so listeners such as the segment
                // handler in ScanItemViewModel only see real changes.
                if (object.Equals(_progress, value))
                {
                    return;
                }

                _progress = value;
                OnPropertyChanged();
            }
        }

        public virtual AttributedString ProgressTitleScanCompleted
        {
            get
            {
                // Follows HasResults at read time, so it reflects results only once they are
                // known.
                return new AttributedString((HasResults ? GetText.L._("Optimizations Available") : GetText.L._("No Optimization Available")));
            }
        }

        public PushChildView PushChild
        {
            get { return _pushChild; }
            set
            {
                if (ReferenceEquals(_pushChild, value))
                {
                    // Not changed
                    return;
                }

                _pushChild = value;
                OnPropertyChanged();
            }
        }

        public ViewController.SeverityTableViewModel ResultsSummary
        {
            get { return _resultsSummary; }
            set
            {
                if (ReferenceEquals(_resultsSummary, value))
                {
                    return;
                }

                _resultsSummary = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether to show the scan result in the circular progress item as a progress bar colored by
        /// severity between 0-100 for how many results have been found (e.g. Dupes)
        /// </summary>
        /// <value>
        /// <c>true</c> if show severity result; otherwise, <c>false</c>.
        /// </value>
        public virtual bool ShowSeverityResult
        {
            get { return false; }
        }

        public bool Aborted
        {
            get { return _aborted; }
            // Only subclasses set this; ScanItemViewModel clears it before each scan start.
            protected set
            {
                if (object.Equals(_aborted, value))
                {
                    return;
                }

                _aborted = value;
                OnPropertyChanged();
            }
        }

        public virtual bool BadgeCountUsesExclamation
        {
            get { return false; }
        }

        public abstract bool HasResults { get; }
        public abstract bool IsScanning { get; }
        public abstract bool IsComplete { get; }
        public abstract List<View.CircularProgressItem> ProgressItems { get; }
        public abstract List<View.Segment> ProgressSegments { get; }

        public abstract void StartScanning();

        public abstract void AbortScan();

        /// <summary>
        /// Virtual so subclasses can record the click before the shared DoAction runs.
        /// </summary>
        protected virtual void OnActionButtonClicked()
        {
            DoAction();
        }

        protected void SetDefaultState()
        {
            // Each layout method replaces Buttons wholesale inside InvokeOnMainThread, leaving one
            // button; this one starts a scan through OnActionButtonClicked.
            InvokeOnMainThread(delegate
            {
                ProgressTitle = ProgressTitleInitialState;
                Progress = 0;
                Buttons.Clear();
                Buttons.Add(new ContentButtonViewModel
                {
                    Title = GetText.L._("Start Scan"),
                    BackgroundColor = Style.Color.FromNSColor(ColorHelper.GREEN_COLOR),
                    Clicked = OnActionButtonClicked
                });
            });
        }

        protected void SetScanningState()
        {
            InvokeOnMainThread(delegate
            {
                ProgressTitle = ProgressTitleScanning;
                Buttons.Clear();
                // The empty click handler leaves the button inert while scanning.
                Buttons.Add(new ContentButtonViewModel
                {
                    Title = GetText.L._("Scanning"),
                    BackgroundColor = Style.Color.FromNSColor(NSColor.LightGray),
                    Clicked = delegate
                    {

                    }
                });
            });
        }

        protected virtual void SetCompleteState()
        {
            InvokeOnMainThread(delegate
            {
                // Progress goes to 1, and the button reads Fix Issues when there are results,
                // otherwise Re-run Scan, both routed to DoAction.
                this.ButtonPanelBackgroundColor = "#ebebeb";
                Progress = 1;

                Buttons.Clear();
                Buttons.Add(new ContentButtonViewModel
                {
                    Title = HasResults ? GetText.L._("Fix Issues") : GetText.L._("Re-run Scan"),
                    BackgroundColor = Style.Color.FromNSColor(ColorHelper.GREEN_COLOR),
                    Clicked = DoAction,
                });
            });
        }

        internal virtual void DoAction()
        {
            // Results win over rescanning: complete with 5 results opens the results view;
            // complete with 0 results, or never scanned, starts a scan; while scanning, nothing
            // happens.
            if (IsComplete && HasResults)
            {
                PushResultsView();
            }
            else if (!IsScanning)
            {
                StartScanning();
            }
        }

        internal abstract void PushResultsView();

        protected void ResetSegment(View.Segment segment)
        {
            // Returns a segment to its zero-progress blue look, the same colour used while
            // scanning.
            segment.Progress = 0;
            segment.Color = ColorHelper.BLUE_COLOR;
        }

        protected void ResetCircularProgressItem(CircularProgressItem circularProgressItem)
        {
            // Restores the Pending Scan look of a circular item; AbortScan raises
            // CircularProgressSubtitle afterwards, which replaces this subtitle with the computed
            // one.
            circularProgressItem.Progress = 0;
            circularProgressItem.Subtitle = new AttributedString(GetText.L._("Pending Scan"));
            circularProgressItem.SubSubtitle = null;
            circularProgressItem.ProgressColor = ColorHelper.BLUE_COLOR;
            circularProgressItem.IsInProgress = false;
        }
    }
}
