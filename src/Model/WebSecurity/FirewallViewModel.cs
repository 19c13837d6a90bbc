/*
 * Treats the firewall as a single pass/fail scan item: an inactive firewall counts as one threat
 * and an active one counts as none. The state is read from HelperClient on every access. Setting
 * IsFirewallActive asks HelperClient to enable or disable the firewall, and HandleError routes a
 * failed callback to FirewallOnError or FirewallOffError, whose handlers are attached in the
 * constructor and show modal alerts. A "scan" only plays a timer-driven progress animation and
 * then repaints colors and subtitles from the current state through ActivateFirewallState.
 * DoAction flips the firewall after the same animation, unless the paywall gate applies. The
 * constructor repaints the view model on the main thread whenever IsFirewallActive is announced.
 */
using System;
using System.Threading;
using AppKit;
using static Engine.Mac.SSApp;
using Foundation;
using GetText;
using Model;
using Model.Boost;
using SystemToolsMac;
using Util;
using Utilizr.Logging;
using ViewController;

namespace Model.WebSecurity
{
    public class FirewallViewModel : ScanItemViewModel
    {
        /// <summary>
        /// These flags back IsScanning and IsComplete; only OnScanStarted and OnScanComplete change
        /// them.
        /// </summary>
        private bool _isScanning = false;
        private bool _isComplete = false;
        /// <summary>
        /// Captured once in the constructor. A trial account whose firewall was off when this
        /// instance was created is sent to the paywall on every toggle, even after the state
        /// changes.
        /// </summary>
        private readonly bool _originalDisabled;

        public FirewallViewModel(PushChildView pushChild)
            : base(pushChild)
        {
            Title = L._("Firewall");
            Subtitle = L._("Ensure all incoming connections to this system are safe");
            ShowTip = true;
            TipMessage = L._("Firewall monitors all incoming connections to this computer, turn Firewall on to prevent any harmful connections.");

            // Setup
            CircularProgress.Subtitle = IsFirewallActive
                ? new AttributedString(L._("Click To Disable"))
                : new AttributedString(L._("Click To Enable"));
            CircularProgress.Title = new AttributedString(L._("Firewall"));

            // Set the title to indicate firewall states
            PropertyChanged += (sender, e) =>
            {
                // IsFirewallActive is announced by the setter and again by HandleError when the
                // helper calls back, so the repaint runs after each of these.
                if (e.PropertyName == "IsFirewallActive")
                {
                    InvokeOnMainThread(ActivateFirewallState);
                }
            };

            this.FirewallOnError += (sender, e) =>
            {
                // Oh no we can't set the Firewall... what now?
                var alert = new NSAlert
                {
                    InformativeText = e.ToString(),
                    MessageText = L._("There was an error enabling the Firewall.")
                };
                alert.AddButton(L._("OK"));
                alert.RunModal();
            };
            this.FirewallOffError += (sender, e) =>
            {
                // Oh no we can't set the Firewall... what now?
                var alert = new NSAlert
                {
                    InformativeText = e.ToString(),
                    MessageText = L._("There was an error disabling the Firewall.")
                };
                alert.AddButton(L._("OK"));
                alert.RunModal();
            };

            _originalDisabled = !IsFirewallActive;

            // Colors the widgets and fills the progress at once, so the current state shows before
            // any scan runs.
            ActivateFirewallState();
        }

        public event EventHandler<NSError> FirewallOnError;

        public override MenuType MenuType
        {
            get { return MenuType.WebSecurity; }
        }

        public override MenuSubType SubMenuType
        {
            get { return MenuSubType.Firewall; }
        }

        public override string SegmentTitle
        {
            get { return IsFirewallActive ? L._("Firewall Active") : L._("Firewall Inactive"); }
        }

        public override string Icon
        {
            get { return "circle_progress_icon_firewall"; }
        }

        public override string SmartScanSectionProgressTitle
        {
            get { return L._("Checking firewall"); }
        }

        public override bool ShowSeverityResult
        {
            get { return false; }
        }

        public override string ResultsActionTitle
        {
            get { return L._("Resolve"); }
        }

        public override string ResultsCountSummary
        {
            get { return L._p("{0} Threat Found", "{0} Threats Found", ResultsCount, ResultsCount); }
        }

        public override long ResultsCount
        {
            // The result count is 0 or 1 and mirrors HasResults and BadgeCount.
            get { return IsFirewallActive ? 0 : 1; }
        }

        public override long SeverityThreshold
        {
            get { return 1; }
        }

        public override bool HasResults
        {
            get { return !IsFirewallActive; }
        }

        public override long? BadgeCount
        {
            get { return IsFirewallActive ? 0 : 1; }
        }

        public override AbstractScanner Scanner
        {
            get { return null; }
        }

        public override bool IsScanning
        {
            get { return _isScanning; }
        }

        public override bool IsComplete
        {
            get { return _isComplete; }
        }

        public override long? ScannedCount
        {
            get { return null; }
        }

        public override bool BadgeCountUsesExclamation
        {
            get { return true; }
        }

        public override AttributedString ProgressTitleScanning
        {
            get { return new AttributedString(L._("Available")); }
        }

        public override AttributedString ProgressTitleScanCompleted
        {
            get { return new AttributedString(L._("Available")); }
        }

        public override string ProgressSubtitleScanning
        {
            get { return IsFirewallActive ? L._("Deactivating") : L._("Activating"); }
        }

        public override string ProgressSubtitleScanCompleted
        {
            get { return IsFirewallActive ? L._("Click To Deactivate") : L._("Click to Activate"); }
        }

        private void OnFirewallError(bool turningOn, NSError error)
        {
            if (turningOn)
            {
                // The null checks make a direction with no subscribers a no-op.
                if (this.FirewallOnError != null)
                {
                    FirewallOnError(this, error);
                }
            }
            else
            {
                if (this.FirewallOffError != null)
                {
                    FirewallOffError(this, error);
                }
            }
        }

        public bool IsFirewallActive
        {
            get
            {
                // The helper state is read up to twice: 0 means off, a positive value means on,
                // and anything else is logged and reported as inactive.
                if (HelperClient.GetFirewallState == 0)
                    return false;
                
                if (HelperClient.GetFirewallState > 0)
                    return true;

                Log.Info("Firewall is Error");
                return false;
            }
            set
            {
                // The setter compares against the state read fresh from the helper, so it does
                // nothing when the firewall is already in the requested state.
                if(Equals(IsFirewallActive, value)) return;

                if (value)
                {
                    // The listed notifications go out right after the request is issued.
                    // HandleError announces IsFirewallActive again when the callback runs, so
                    // listeners read the state a second time.
                    HelperClient.EnableFirewallWithCallback(err => HandleError(err, true));
                }
                else
                {
                    HelperClient.DisableFirewallWithCallback(err => HandleError(err, false));
                }

                OnPropertyChanged("SegmentTitle");
                OnPropertyChanged("ResultsCount");
                OnPropertyChanged("HasResults");
                OnPropertyChanged("BadgeCount");
                OnPropertyChanged("ProgressSubtitleScanning");
                OnPropertyChanged("ProgressSubtitleScanCompleted");
                OnPropertyChanged("IsFirewallActive");
            }
        }

        private void HandleError(NSError error, bool turningOn)
        {
            // The method name is used only in the log messages.
            var method = (turningOn ? "EnableFirewallWithCallback" : "DisableFirewallWithCallback");
            Log.Info(string.Format("{0} called back", method));
            if (error != null)
            {
                Log.Info(string.Format("{0} received error", method));
                // The handlers show a modal alert, which must run on the main thread.
                InvokeOnMainThread(() => OnFirewallError(turningOn, error));
            }
            // The notification is raised with or without an error, so listeners repaint from
            // whatever state the helper now reports.
            OnPropertyChanged("IsFirewallActive");
        }

        internal override void DoAction()
        {
            ChangeState();
        }

        public override void StartScanning()
        {
            Aborted = false;
            // AnimateProgress blocks here by default until its final frame has run, so the repaint
            // and completion queued below follow the animation.
            AnimateProgress();

            InvokeOnMainThread(() =>
            {
                ActivateFirewallState();
                OnScanComplete(false);
            });
        }

        public override void AbortScan()
        {
            
        }

        public override PaywallViewModel PaywallVM
        {
            get
            {
                return new PaywallViewModel
                {
                    Title = L._("To enable the firewall you must upgrade"),
                    Subtitle = L._("Your system status is still SERIOUS")
                };
            }
        }

        private void ChangeState()
        {
            // A trial account whose firewall was off at construction gets the paywall instead of a
            // toggle.
            if (_originalDisabled && Utilizr.Loadable<CyleRia.User.Account>.Instance.IsTrial)
            {
                ShowPaywall();
                return;
            }
                
            // store for use in callback
            var firewallState = IsFirewallActive;

            // Before the animation, progress is reset to 0 and the subtitle shows "Activating" or
            // "Deactivating". firewallState was read before this point, so the toggle target is
            // fixed before the animation starts.
            InvokeOnMainThread(() =>
            {
                Progress = 0;
                CircularProgress.Progress = 0;
                Segment.Progress = 0;
                ProgressTitle = ProgressTitleScanning;
                CircularProgress.Subtitle = new AttributedString(new AttributedSpan(ProgressSubtitleScanning, AttributedSpan.SpanStyle.Bold, null));
            });

            // Runs without blocking; the callback runs from the final frame on the main thread and
            // sets the opposite of the captured state.
            AnimateProgress(false, () =>
            {
                IsFirewallActive = !firewallState;

                OnScanComplete(false);
            });        
        }

        protected override void OnScanStarted()
        {
            // The flags are set on the calling thread, and only the base notification is sent to
            // the main thread.
            _isScanning = true;
            _isComplete = false;

            InvokeOnMainThread(() =>
            {
                base.OnScanStarted();
            });
        }

        protected override void OnScanComplete(bool scanAborted)
        {
            // An aborted scan leaves IsComplete false.
            _isComplete = !scanAborted;
            _isScanning = false;

            InvokeOnMainThread(() =>
            {
                base.OnScanComplete(scanAborted);
            });
        }

        void AnimateProgress(bool blocking = true, Action callback = null)
        {
            const int totalAnimationTime = 1500;
            const int frameRate = 20;
            // 1500 / 1000 is integer division and gives 1, so frames = 20 and interval = 1000 / 20
            // = 50 ms, which is about one second of ticks.
            int frames = (totalAnimationTime / 1000) * frameRate;
            int interval = 1000 / frameRate;
            int counter = 0;

            OnScanStarted();

            // In non-blocking mode the event is disposed as soon as the method returns, and the
            // final frame touches it only when blocking is true.
            using (var complete = new AutoResetEvent(false))
            {
                var t = new System.Timers.Timer(interval);
                t.AutoReset = true;
                t.Elapsed += (sender, e) =>
                {
                    // Each tick takes its own frame number; ticks past the last frame, which can
                    // arrive before the stop takes effect, are dropped, so the last frame runs once.
                    var frame = Interlocked.Increment(ref counter);
                    if (frame > frames)
                        return;
                    InvokeOnMainThread(() =>
                    {
                        // Frame 10 of 20 gives a progress of 0.5, and the last frame gives exactly
                        // 1.
                        float progress = frame / (float)frames;

                        Progress = progress;
                        CircularProgress.Progress = progress;
                        Segment.Progress = progress;

                        // On the final frame the timer stops, any blocked caller is released, and
                        // then the callback runs, still on the main thread.
                        if (frame == frames)
                        {
                            // Stops the timer on the main thread.
                            t.AutoReset = false;
                            t.Stop();

                            if (blocking)
                                complete.Set();

                            if (callback != null)
                                callback();
                        }
                    });
                };
                t.Start();

                if (blocking)
                    complete.WaitOne();
            }
        }

        protected override void OnProgressPercentUpdated()
        {
            base.OnProgressPercentUpdated();

            InvokeOnMainThread(() =>
            {
                // Mirrors the base percentage into all three progress values on the main thread.
                Progress = (float)ProgressPercent;
                CircularProgress.Progress = ProgressPercent;
                Segment.Progress = (float)ProgressPercent;
            });
        }

        private void ActivateFirewallState()
        {
            // Called directly by the constructor; the state-change handler and StartScanning call
            // it through the main thread.
            ProgressTitle = ProgressTitleScanCompleted;

            // get the fw state
            bool firewallState = IsFirewallActive;

            // Green marks an active firewall and IssuesColour an inactive one, and the subtitle
            // below uses the same color.
            if (firewallState)
            {
                Segment.Color = ColorHelper.GREEN_COLOR;
                CircularProgress.ProgressColor = ColorHelper.GREEN_COLOR;
            }
            else
            {
                Segment.Color = IssuesColour;
                CircularProgress.ProgressColor = IssuesColour;
            }

            CircularProgress.Subtitle = new AttributedString(new AttributedSpan(ProgressSubtitleScanCompleted, AttributedSpan.SpanStyle.Bold, null)
            {
                Color = firewallState ? Style.Color.FromNSColor(ColorHelper.GREEN_COLOR) : Style.Color.FromNSColor(IssuesColour)
            });

            // The state is known at this point, so every progress value is filled.
            CircularProgress.Progress = 1;
            Progress = 1;
            Segment.Progress = 1;

            // SegmentTitle depends on the firewall state and is announced after each repaint.
            OnPropertyChanged("SegmentTitle");
        }

        internal override void PushResultsView()
        {
            // do nothing - no results to show...
        }

        public event EventHandler<NSError> FirewallOffError;
    }
}
