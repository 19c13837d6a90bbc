/*
 * Holds the text, gauge state and ring values for the paywall panel, each property raising
 * PropertyChanged only when its stored value changes. The constructor subscribes to every scan
 * view model listed by the main window's side menu and reruns UpdateScansInfo whenever one of them
 * reports a ResultsCount change. UpdateScansInfo pairs scan models into three rings with a count
 * and a severity each, keeps the security ring fixed, turns the average severity of scans with
 * results into the gauge state, and builds a comment whose item count is bold and red.
 */
#region Using Directives

using System;
using Model;
using CyleRia.User;
using Utilizr;
using Foundation;
using GetText;
using Util;
using AppKit;
using System.Linq;
using Model.Boost;

#endregion

namespace ViewController
{
    public class PaywallViewModel : ViewModel
    {
        public PaywallViewModel()
        {
            this.Bullet1 = L._("Advanced Antivirus Security");
            this.Bullet2 = L._("Advanced System Booster");
            this.Bullet3 = L._("Ultimate Disk Cleaner");
            
            // Requires the main window controller and its side menu to exist before construction;
            // the scan models keep references to this object through these event subscriptions.
            var items = GUI.Mac.MainWindowController.Instance.SideMenu.ScanViewModels;
            foreach (var item in items)
                item.PropertyChanged += Item_PropertyChanged;

            UpdateScansInfo();
        }

        void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only ResultsCount changes trigger a recompute; changes reported under any other
            // property name leave every value as it is.
            if (e.PropertyName == "ResultsCount")
                UpdateScansInfo();
        }

        #region general

        private string title;
        /// <summary>
        /// Each string setter compares ordinally and returns early on equal text, so reassigning
        /// the same value raises no PropertyChanged and causes no refresh in the controller.
        /// </summary>
        public string Title { get { return title; } set { if (String.Equals(this.title, value, StringComparison.Ordinal)) return; this.title = value; OnPropertyChanged("Title"); } }
        private string subtitle;
        public string Subtitle { get { return subtitle; } set { if (String.Equals(this.subtitle, value, StringComparison.Ordinal)) return; this.subtitle = value; OnPropertyChanged("Subtitle"); } }
        private NSAttributedString comment;
        /// <summary>
        /// Compared by reference: UpdateScansInfo builds a new attributed string each time, so
        /// Comment raises PropertyChanged on every recompute even when the text is unchanged.
        /// </summary>
        public NSAttributedString Comment { get { return comment; } set { if((object)this.comment == (object)value) return; this.comment = value; OnPropertyChanged("Comment"); } }
        private string bullet1;
        public string Bullet1 { get { return bullet1; } set { if (String.Equals(this.bullet1, value, StringComparison.Ordinal)) return; this.bullet1 = value; OnPropertyChanged("Bullet1"); } }
        private string bullet2;
        public string Bullet2 { get { return bullet2; } set { if (String.Equals(this.bullet2, value, StringComparison.Ordinal)) return; this.bullet2 = value; OnPropertyChanged("Bullet2"); } }
        private string bullet3;
        public string Bullet3 { get { return bullet3; } set { if (String.Equals(this.bullet3, value, StringComparison.Ordinal)) return; this.bullet3 = value; OnPropertyChanged("Bullet3"); } }

        private string gaugeOk = L._("EXCELLENT");
        public string GaugeOk { get { return gaugeOk; } set { if (String.Equals(this.gaugeOk, value, StringComparison.Ordinal)) return; this.gaugeOk = value; OnPropertyChanged("GaugeOk"); } }
        private string gaugeDanger = L._("SERIOUS");
        public string GaugeDanger { get { return gaugeDanger; } set { if (String.Equals(this.gaugeDanger, value, StringComparison.Ordinal)) return; this.gaugeDanger = value; OnPropertyChanged("GaugeDanger"); } }

        private WarningState gaugeState;
        /// <summary>
        /// object.Equals boxes both enum values and compares them by value, so setting the same
        /// state raises no PropertyChanged.
        /// </summary>
        public WarningState GaugeState { get { return gaugeState; } set { if (object.Equals(this.gaugeState, value)) return; this.gaugeState = value; OnPropertyChanged("GaugeState"); } }

        private string avProgressTitle = L._("Antivirus");
        public string AVProgressTitle { get { return avProgressTitle; } set { if (String.Equals(this.avProgressTitle, value, StringComparison.Ordinal)) return; this.avProgressTitle = value; OnPropertyChanged("AVProgressTitle"); } }
        private string boostProgressTitle = L._("Boost");
        public string BoostProgressTitle { get { return boostProgressTitle; } set { if (String.Equals(this.boostProgressTitle, value, StringComparison.Ordinal)) return; this.boostProgressTitle = value; OnPropertyChanged("BoostProgressTitle"); } }
        private string cleanerProgressTitle = L._("Cleaner");
        public string CleanerProgressTitle { get { return cleanerProgressTitle; } set { if (String.Equals(this.cleanerProgressTitle, value, StringComparison.Ordinal)) return; this.cleanerProgressTitle = value; OnPropertyChanged("CleanerProgressTitle"); } }
        private string securityProgressTitle = L._("Security");
        public string SecurityProgressTitle { get { return securityProgressTitle; } set { if (String.Equals(this.securityProgressTitle, value, StringComparison.Ordinal)) return; this.securityProgressTitle = value; OnPropertyChanged("SecurityProgressTitle"); } }
    
        /// <summary>
        /// Shared by the controller's base font for Comment and by the bold count run in
        /// UpdateScansInfo, so both parts of the comment have the same size.
        /// </summary>
        public const float CommentFontSize = 13f;

        private void UpdateScansInfo()
        {
            this.AVProgressValue = GenerateChartString(GUI.Mac.MainWindowController.Instance.SideMenu.QuickScanViewModel, GUI.Mac.MainWindowController.Instance.SideMenu.SystemScanViewModel);
            this.BoostProgressValue = GenerateChartString(GUI.Mac.MainWindowController.Instance.SideMenu.StartupViewModel, GUI.Mac.MainWindowController.Instance.SideMenu.UninstallViewModel);
            this.CleanerProgressValue = GenerateChartString(GUI.Mac.MainWindowController.Instance.SideMenu.JunkShredderViewModel, GUI.Mac.MainWindowController.Instance.SideMenu.DuplicatesViewModel);
            // The security ring has no scans behind it: its text is always the dash string and its
            // amount is always 0.
            this.SecurityProgressValue = L._("-");

            this.AVProgressAmount = GenerateChartValue(GUI.Mac.MainWindowController.Instance.SideMenu.QuickScanViewModel, GUI.Mac.MainWindowController.Instance.SideMenu.SystemScanViewModel);
            this.BoostProgressAmount = GenerateChartValue(GUI.Mac.MainWindowController.Instance.SideMenu.StartupViewModel, GUI.Mac.MainWindowController.Instance.SideMenu.UninstallViewModel);
            this.CleanerProgressAmount = GenerateChartValue(GUI.Mac.MainWindowController.Instance.SideMenu.JunkShredderViewModel, GUI.Mac.MainWindowController.Instance.SideMenu.DuplicatesViewModel);
            this.SecurityProgressAmount = 0f;

            // The total sums ResultsCount over all scans, including those whose HasResults is
            // false.
            long count = GUI.Mac.MainWindowController.Instance.SideMenu.ScanViewModels.Sum(a => a.ResultsCount);
            var scans = GUI.Mac.MainWindowController.Instance.SideMenu.ScanViewModels.Where(a => a.HasResults);
            // Only scans with HasResults enter the average; with none, severity falls back to 0
            // because Average throws on an empty sequence. E.g. two scans with results at 0.2 and
            // 0.6 give 0.4.
            double relativeSeverity = scans.Any() ? scans.Average(b => b.RelativeSeverity()) : 0;
            GaugeState = Util.WarningStateExtensions.ToState(relativeSeverity);

            // The formatted count, such as "1,234 items" under the N0 format, is kept on its own
            // so its position in the finished sentence can be found.
            var issueCount = L._p("{0:N0} item", "{0:N0} items", count, count);
            var comment = L._("To fix the remaining {0}, click \"Instant Activation\"", issueCount);
            // Searching the finished sentence for issueCount gives the start of the run to
            // embolden, whatever word order the sentence format places it in.
            var index = comment.IndexOf(issueCount, StringComparison.InvariantCulture);

            var att = new NSMutableAttributedString(comment);
            // Bold red is applied only to the count run; the rest of the string carries no
            // attributes of its own and takes the label's font and colour.
            att.AddAttributes(new NSStringAttributes() { Font = NSFont.BoldSystemFontOfSize(PaywallViewModel.CommentFontSize), ForegroundColor = ColorHelper.RED_COLOR }, new NSRange(index, issueCount.Length));
            this.Comment = att;
        }

        #endregion

        #region circle charts

        private string avProgressValue;
        public string AVProgressValue { get { return avProgressValue; } set { if (String.Equals(this.avProgressValue, value, StringComparison.Ordinal)) return; this.avProgressValue = value; OnPropertyChanged("AVProgressValue"); } }
        private string boostProgressValue;
        public string BoostProgressValue { get { return boostProgressValue; } set { if (String.Equals(this.boostProgressValue, value, StringComparison.Ordinal)) return; this.boostProgressValue = value; OnPropertyChanged("BoostProgressValue"); } }
        private string cleanerProgressValue;
        public string CleanerProgressValue { get { return cleanerProgressValue; } set { if (String.Equals(this.cleanerProgressValue, value, StringComparison.Ordinal)) return; this.cleanerProgressValue = value; OnPropertyChanged("CleanerProgressValue"); } }
        private string securityProgressValue;
        public string SecurityProgressValue { get { return securityProgressValue; } set { if (String.Equals(this.securityProgressValue, value, StringComparison.Ordinal)) return; this.securityProgressValue = value; OnPropertyChanged("SecurityProgressValue"); } }

        private float avProgressAmount;
        public float AVProgressAmount { get { return avProgressAmount; } set { if (object.Equals(this.avProgressAmount, value)) return; this.avProgressAmount = value; OnPropertyChanged("AVProgressAmount"); } }
        private float boostProgressAmount;
        public float BoostProgressAmount { get { return boostProgressAmount; } set { if (object.Equals(this.boostProgressAmount, value)) return; this.boostProgressAmount = value; OnPropertyChanged("BoostProgressAmount"); } }
        private float cleanerProgressAmount;
        public float CleanerProgressAmount { get { return cleanerProgressAmount; } set { if (object.Equals(this.cleanerProgressAmount, value)) return; this.cleanerProgressAmount = value; OnPropertyChanged("CleanerProgressAmount"); } }
        private float securityProgressAmount;
        public float SecurityProgressAmount { get { return securityProgressAmount; } set { if (object.Equals(this.securityProgressAmount, value)) return; this.securityProgressAmount = value; OnPropertyChanged("SecurityProgressAmount"); } }

        /// <summary>
        /// Generates a string for charts
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        private static string GenerateChartString(params ScanItemViewModel[] models)
        {
            // The summed count is shown only when at least one model has results, and it includes
            // models without results; otherwise the dash string is returned instead of 0. E.g.
            // counts 3 and 1200 with one HasResults give "1,203".
            if (models.Any(a => a.HasResults))
            {
                long value = models.Sum(a => a.ResultsCount);
                return string.Format("{0:N0}", value);
            }
            return L._("-");
        }

        /// <summary>
        /// Generates a float form 0-1 for the progress value of the charts
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        private static float GenerateChartValue(params ScanItemViewModel[] models)
        {
            // Averages RelativeSeverity over all given models, including those without results,
            // then caps the result at 1. E.g. severities 0.9 and 0.5 give 1.4 / 2 = 0.7, while 1.2
            // and 1.0 give 1.1, capped to 1; no lower bound is applied.
            double severity = models.Sum(a => a.RelativeSeverity());
            return Math.Min(1f, (float)severity / models.Count());
        }
        
        #endregion
    }
}
