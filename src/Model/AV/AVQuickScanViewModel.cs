/*
 * Quick-scan variant of the antivirus scan model: it returns the QAntivirus scanner, its segment
 * title, icon name and results subtitle, while AVScanViewModel handles progress, result filtering
 * and the results view.
 */
using SystemToolsMac;
using Model.Boost;
using Engine.Mac;
using GetText;
using ixvaZo;

namespace Model.AV
{
	public class AVQuickScanViewModel : AVScanViewModel
	{
		public AVQuickScanViewModel(PushChildView pushChild) : base (pushChild)
		{
		}

		public override MenuSubType SubMenuType {
			get {
				return MenuSubType.QuickScan;
			}
		}

		public override string SegmentTitle {
			get {
				return L._("Quick Scan");
			}
		}

		public override string Icon {
			get {
				return "circle_progress_icon_quick_scan";
			}
		}

		public override AbstractScanner Scanner {
			get {
				return Scanners.Instance.QAntivirus;
			}
		}
		
		public override string ResultsSubtitle {
			get {
				return L._("Quick Scan has identified several issues affecting your system");
			}
		}
	}
}
