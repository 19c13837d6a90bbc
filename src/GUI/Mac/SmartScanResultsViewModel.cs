/*
 * Holds the values a finished smart scan hands over for its results page and exposes them as
 * bindable properties. The constructor stores them through the setters, which raise change
 * notifications, then hides the tip and rebuilds the button list. Each setter skips the
 * notification only when the same instance is assigned again.
 */
#region

using AppKit;
using GetText;
using Model;
using System.Collections.Generic;
using Style;
using Util;
using View;
using ViewController;
using Engine.Mac;
using CyleRia.User;

#endregion

namespace GUI.Mac
{
    /// <summary>
    /// Read-only snapshot of a finished smart scan: status text, per-scan severity summaries and
    /// the segment ring.
    /// </summary>
    public class SmartScanResultsViewModel : BaseContentPageViewModel
    {
        /// <summary>
        /// severityData is stored as given, so it stays null when the smart scan passes no
        /// summaries.
        /// </summary>
        public SmartScanResultsViewModel(string title, string subtitle, SeverityTableViewModel severityData, List<Segment> progressSegments, AttributedString progressTitle)
        {
            Title = title;
            Subtitle = subtitle;
            SeverityData = severityData;
            ProgressTitle = progressTitle;
            ProgressSegments = progressSegments;

            ShowTip = false;
            // The list is cleared first so it holds only what this constructor adds, which is at
            // most one button.
            Buttons.Clear();
            // The only button, Fix Issues, is offered to trial accounts only; other accounts get
            // no buttons.
            if (Account.Instance.IsTrial)
            {
                Buttons.Add(new ContentButtonViewModel
                {
                    Title = L._("Fix Issues"),
                    BackgroundColor = Color.FromNSColor(ColorHelper.GREEN_COLOR),
                    Clicked = () => Engine.Mac.SSApp.AppState.WebsiteLinks.LoginToWebsite(SharedDesktop.Website.SS_URL.UPGRADE)
                });
            }
        }

        public override PaywallViewModel PaywallVM { get { return null; } }

        public AttributedString ProgressTitle
        {
            get { return _progressTitle; }
            set
            {
                // Reference comparison, so assigning an equal but separate instance still raises a
                // change.
                if (ReferenceEquals(_progressTitle, value))
                    return;

                _progressTitle = value;
                OnPropertyChanged(nameof(ProgressTitle));
            }
        }

        /// <summary>
        /// The smart scan passes its cached segment list, so both objects share one instance;
        /// changes made inside that list raise no notification here.
        /// </summary>
        public List<Segment> ProgressSegments
        {
            get { return _progressSegments; }
            set
            {
                if (ReferenceEquals(_progressSegments, value))
                    return;

                _progressSegments = value;
                OnPropertyChanged(nameof(ProgressSegments));
            }
        }

        public SeverityTableViewModel SeverityData
        {
            get { return _severityData; }
            set
            {
                if (ReferenceEquals(_severityData, value))
                    return;

                _severityData = value;
                OnPropertyChanged(nameof(SeverityData));
            }
        }

        /// <summary>
        /// These fields are written only through the property setters above.
        /// </summary>
        private AttributedString _progressTitle;
        private List<Segment> _progressSegments;
        private SeverityTableViewModel _severityData;
    }
}
