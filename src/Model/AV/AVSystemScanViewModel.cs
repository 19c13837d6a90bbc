/*
 * System-scan variant of the antivirus scan model: it returns the SAntivirus scanner, its segment
 * title, icon name and results subtitle, while AVScanViewModel handles progress, result filtering
 * and the results view.
 */
using SystemToolsMac;
using Model.Boost;
using Engine.Mac;
using GetText;

namespace Model.AV
{
	public class AVSystemScanViewModel : AVScanViewModel
	{
		public AVSystemScanViewModel (PushChildView pushChild) : base(pushChild)
		{
		}

		public override MenuSubType SubMenuType {
			get {
				return MenuSubType.SystemScan;
			}
		}

		public override string SegmentTitle {
			get {
				return L._("System Scan");
			}
		}

		public override string Icon {
			get {
				return "circle_progress_icon_system_scan";
			}
		}

		public override AbstractScanner Scanner {
			get {
				return Scanners.Instance.SAntivirus;
			}
		}

		public override string ResultsSubtitle {
			get {
				return L._("System Scan has identified several issues affecting your system");
			}
		}
	}
}
