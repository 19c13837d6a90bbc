/*
 * Presents the antivirus group on the Mac overview screen as a compound scan over its child scan
 * items, adding their result counts into one threat headline. Both subtitle properties and the
 * smart-scan summary take their text from GetCircleSubtitle, so the same wording and colour appear
 * during and after scanning. When clicked, the summary opens the first child that has results, or
 * the antivirus menu when no child has any.
 */
using AppKit;
using Model;
using Model.Boost;
using Engine.Mac;
using System.Linq;

namespace GUI.Mac
{
    public class AVOverviewViewModel : CompoundScanViewModel
    {
        public AVOverviewViewModel(PushChildView pushChild, params ScanItemViewModel[] items) : base(pushChild, GetText.L._("Antivirus"), items)
        {
            Subtitle = GetText.L._("Select scan or view quarantined files");
            TipMessage = GetText.L._("Anti Virus provides you with two scan options, if you're in a hurry, use quick scan to perform a top level scan of your system, for full protection select System Scan. Any harmful or malicious threats will be quarantined.");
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
                return "circle_progress_icon_antivirus";
            }
        }

        public override ResultSummaryItem SmartScanResultsSummary
        {
            get
            {
                // When HasResults is true, severity is 100 and the action reads Resolve. Otherwise
                // severity is 0 and the action reads Manage. ResultValue repeats the summed count
                // that Result shows as text.
                return new ResultSummaryItem
                {
                    ActionTitle = (HasResults) ? GetText.L._("Resolve") : GetText.L._("Manage"),
                    Title = Title,
                    Result = GetCircleSubtitle(true),
                    Severity = (HasResults) ? 100 : 0,
                    Click = () => {
                        // Picks the first child, in Items order, whose ResultsCount is above zero.
                        // If no child qualifies, or there are no children, it falls back to the
                        // top-level antivirus menu.
                        var firstOrDefault = Items.FirstOrDefault(i => i.ResultsCount > 0);
                        if (firstOrDefault == null)
                        {
                            Model.Menu.Instance.Select(Model.MenuType.Antivirus, true);
                        }
                        else
                        {
                            Model.Menu.Instance.SafeSelect(firstOrDefault.SubMenuType, firstOrDefault.MenuType);
                        }
                    },
                    Weighting = 9999,
                    ResultValue = Items.Sum(p => p.ResultsCount),
                };
            }
        }

        public override Model.MenuType MenuType
        {
            get
            {
                return Model.MenuType.Antivirus;
            }
        }

        /// <summary>
        /// Sums ResultsCount over all children and pluralises the text: 3 gives "3 Threats Found"
        /// and 1 gives "1 Threat Found". While scanning, the text is plain. Once finished, it is a
        /// bold span in IssuesColour when the count is above zero and green at zero.
        /// </summary>
        Util.AttributedString GetCircleSubtitle(bool finishedScanning)
        {

            var results = Items.Sum(p => p.ResultsCount);
            var text = GetText.L._p("{0:N0} Threat Found", "{0:N0} Threats Found", results, results);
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
