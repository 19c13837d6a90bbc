/*
 * Presents the Disk Cleaner group on the overview screen as a compound scan whose headline is the
 * total number of files found by its child scan items. The subtitles and the smart-scan summary
 * share GetCircleSubtitle, issues use the amber IssuesColour, and clicking the summary always
 * opens the Disk Cleaner menu.
 */
using AppKit;
using Model;
using Model.Boost;
using Utilizr;
using Engine.Mac;
using System.Linq;
using Style;

namespace GUI.Mac
{
    public class DiskOverviewViewModel : CompoundScanViewModel
    {
        
        public DiskOverviewViewModel(PushChildView pushChild, params ScanItemViewModel[] items) : base(pushChild, GetText.L._("Disk Cleaner"), items)
        {
            Subtitle = GetText.L._("Clear redundant files to free up disk space");
            TipMessage = GetText.L._("The tools within the Disk Cleaner manager will locate unnecessary files to help you reclaim valuable disk space.");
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
                return "circle_progress_icon_disk_cleaner";
            }
        }

        public override AppKit.NSColor IssuesColour
        {
            get
            {
                return Util.ColorHelper.AMBER_COLOR;
            }
        }

        public override ResultSummaryItem SmartScanResultsSummary
        {
            get
            {
                // Weighting and ResultValue are not set here, so they keep whatever values
                // ResultSummaryItem starts with.
                return new ResultSummaryItem
                {
                    ActionTitle = GetText.L._("Manage"),
                    Title = Title,
                    Result = GetCircleSubtitle(true),
                    Severity = (HasResults) ? 70 : 0,
                    Click = () => {
                        Menu.Instance.Select(MenuType.DiskCleaner, true);
                    },
                };
            }
        }

        public override MenuType MenuType
        {
            get
            {
                return MenuType.DiskCleaner;
            }
        }


        /// <summary>
        /// Sums ResultsCount across children and formats it with plain {0}, so no group separator
        /// is added: 1500 shows as "1500 Files". The finished form is bold, amber above zero and
        /// green at zero; the unfinished form has no styling.
        /// </summary>
        Util.AttributedString GetCircleSubtitle(bool finishedScanning)
        {

            var results = Items.Sum(p => p.ResultsCount);
            var text = GetText.L._p("{0} File", "{0} Files", results, results);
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
