/*
 * Presents the System Boost group on the overview screen as a compound scan whose headline counts
 * the issues found across its child scan items. Both subtitles and the smart-scan summary take
 * their text from GetCircleSubtitle, and issues appear in amber because IssuesColour is
 * overridden. Clicking the summary always opens the System Boost menu, whichever children found
 * anything.
 */
using AppKit;
using Model;
using Model.Boost;
using Engine.Mac;
using System.Linq;
using Style;
namespace GUI.Mac
{
    public class BoostOverviewViewModel : CompoundScanViewModel
    {
        public BoostOverviewViewModel(PushChildView pushChild, params ScanItemViewModel[] items) : base(pushChild, GetText.L._("System Boost"), items)
        {
            Subtitle = GetText.L._("Boost your system performance and reboot time");
            TipMessage = GetText.L._("The tools within the System Boost manager will help you improve your systems running speed, startup time and overall performance.");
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

        /// <summary>
        /// Replaces the base scanned-count wording so progress is reported in applications: 1 gives
        /// "Scanned 1 Application", and 1200 gives "Scanned 1,200 Applications" in a culture that
        /// groups with commas.
        /// </summary>
        protected override string FormatScannedCount(long count)
        {
            return GetText.L._p("Scanned {0:N0} Application", "Scanned {0:N0} Applications", count, count);
        }

        public override string CircularProgressIconFile
        {
            get
            {
                return "circle_progress_icon_system_boost";
            }
        }


        public override AppKit.NSColor IssuesColour
        {
            get
            {
                return Util.ColorHelper.AMBER_COLOR;
            }
        }

        public override MenuType MenuType
        {
            get
            {
                return MenuType.SystemBoost;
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
                    Severity = (HasResults) ? 70 : 0,
                    Click = () => {
                        Menu.Instance.Select(MenuType.SystemBoost, true);
                    },
                };
            }
        }

        /// <summary>
        /// Adds up ResultsCount across all children. During scanning the count is returned as plain
        /// text. Once finished, it becomes a bold span, amber through IssuesColour when above zero
        /// and green at zero.
        /// </summary>
        Util.AttributedString GetCircleSubtitle(bool finishedScanning)
        {

            var results = Items.Sum(p => p.ResultsCount);
            var text = GetText.L._p("{0:N0} Issue", "{0:N0} Issues", results, results);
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
