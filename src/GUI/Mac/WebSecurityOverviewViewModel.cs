/*
 * Presents the Web Security group on the overview screen as a compound scan that counts issues
 * across its child scan items and shows "Available" as its progress title. It also relays paywall
 * requests: any child raising ShowPaywallView makes this model show the paywall, using the first
 * child's paywall content. The tip is visible by default, hidden while the paywall is up, and
 * shown again when the paywall closes.
 */
using System;
using AppKit;
using Model;
using Model.Boost;
using System.Linq;
using Engine.Mac;

namespace GUI.Mac
{
    public class WebSecurityOverviewViewModel : CompoundScanViewModel
    {
        public WebSecurityOverviewViewModel(PushChildView pushChild, params ScanItemViewModel[] items) : base(pushChild, GetText.L._("Web Security"), items)
        {
            Subtitle = GetText.L._("Stay safe whilst online");
            ShowTip = true;
            TipMessage = GetText.L._("The tools within Web Security will help keep you safe online.");

            // Forwards each child's ShowPaywallView event to ShowPaywall, so the paywall appears
            // at group level whichever item raised it.
            foreach(var i in items)
            {
                i.ShowPaywallView += (object sender, EventArgs e) => ShowPaywall();
            }
        }

        public override Util.AttributedString ScanningOverviewSubtitle
        {
            get
            {
                return GetCircleSubtitle(false);
            }
        }

        public override Util.AttributedString ScanningCompleteOverviewSubtitle
        {
            get
            {
                return GetCircleSubtitle(true);
            }
        }


        public override string CircularProgressIconFile
        {
            get
            {
                return "circle_progress_icon_web_security";
            }
        }

        public override ResultSummaryItem SmartScanResultsSummary
        {
            get
            {
                return new ResultSummaryItem
                {
                    ActionTitle = GetText.L._("Manage"),
                    Title = Title,
                    Result = GetCircleSubtitle(true),
                    Severity = (HasResults) ? 100 : 0,
                    Click = () => {
                        Menu.Instance.Select(MenuType.WebSecurity, true);
                    },
                };
            }
        }

        public override MenuType MenuType
        {
            get
            {
                return MenuType.WebSecurity;
            }
        }

        public override bool ShowSeverityResult
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The initial and completed progress titles are the same fixed "Available" text and do not
        /// depend on the result count.
        /// </summary>
        public override Util.AttributedString ProgressTitleInitialState
        {
            get
            {
                return new Util.AttributedString(GetText.L._("Available"));
            }
        }

        public override Util.AttributedString ProgressTitleScanCompleted
        {
            get
            {
                return new Util.AttributedString(GetText.L._("Available"));
            }
        }

        public override ViewController.PaywallViewModel PaywallVM
        {
            get
            {
                // Uses the first child's paywall content, so the group must be built with at least
                // one item; with none, indexing Items fails.
                return Items[0].PaywallVM;
            }
        }

        protected override void OnShowPaywallView()
        {
            base.OnShowPaywallView();
            // Hides the tip after the base class has shown the paywall; OnHidePaywall turns it
            // back on.
            ShowTip = false;
        }

        public override void OnHidePaywall()
        {
            base.OnHidePaywall();
            ShowTip = true;
        }

        /// <summary>
        /// Sums child ResultsCount into "{0} Issue(s)" text without group separators. Once
        /// finished, the span is bold, in IssuesColour above zero and green at zero.
        /// </summary>
        Util.AttributedString GetCircleSubtitle(bool finishedScanning)
        {

            var results = Items.Sum(p => p.ResultsCount);
            var text = GetText.L._p("{0} Issue", "{0} Issues", results, results);
            if (!finishedScanning)
            {
                return new Util.AttributedString(text);
            }

            return new Util.AttributedString(
                new Util.AttributedSpan(text, (results > 0) ? Style.Color.FromNSColor(IssuesColour) : Style.Color.FromNSColor(Util.ColorHelper.GREEN_COLOR),
                                        (finishedScanning) ? Util.AttributedSpan.SpanStyle.Bold : Util.AttributedSpan.SpanStyle.Normal));
        }
    }
}
