/*
 * Carries progress data for system junk scans and cleans. The scanner fills the scanned totals for
 * ScannerScanned and the found totals for ScannerProgress. The cleaner fills the cleaning index,
 * total and cumulative bytes. Any field not passed stays zero, so a handler should read only the
 * fields its event sets.
 */
namespace SystemToolsMac.SystemJunk
{
	public class SystemJunkItemEventArgs : System.EventArgs
	{
		public ISystemJunkItem Item { get; private set; }
		public long TotalScanned { get; private set; }
		public long TotalScannedBytes { get; private set; }
		public long TotalFound { get; private set; }
		public long TotalFoundBytes { get; private set; }
		public long CleaningIndex { get; private set; }
		public long CleaningTotal { get; private set; }
		public long CleaningBytes { get; private set; }

		public SystemJunkItemEventArgs(ISystemJunkItem item, long totalScanned = 0, long totalScannedBytes = 0, long totalFound = 0, long totalFoundBytes = 0
			, long cleaningIndex = 0, long cleaningTotal = 0, long cleaningBytes = 0)
		{
			Item = item;
			TotalScanned = totalScanned;
			TotalScannedBytes = totalScannedBytes;
			TotalFound = totalFound;
			TotalFoundBytes = totalFoundBytes;
			CleaningIndex = cleaningIndex;
			CleaningTotal = cleaningTotal;
			CleaningBytes = cleaningBytes;
		}
	}

}
