/*
 * Carries progress data for large-or-old-file work: the item, found counts, and the cleaning
 * index, total and cumulative bytes. Any value not passed stays zero. The cleaner fills only the
 * item and the cleaning fields.
 */
using System;

namespace SystemToolsMac.LargeOldFiles
{
	public class LargeOldFileEventArgs : EventArgs
	{
		public ILargeOldFileItem Item { get; private set; }
		public long TotalFound { get; private set; }
		public long TotalFoundBytes { get; private set; }
		public long CleaningIndex { get; private set; }
		public long CleaningTotal { get; private set; }
		public long CleaningBytes { get; private set; }

		public LargeOldFileEventArgs(ILargeOldFileItem item, long totalFound = 0,
			 long totalBytes = 0, long cleaningIndex = 0, long cleaningTotal = 0, long cleaningBytes = 0)
		{
			Item = item;
			TotalFound = totalFound;
			TotalFoundBytes = totalBytes;
			CleaningIndex = cleaningIndex;
			CleaningBytes = cleaningBytes;
			CleaningTotal = cleaningTotal;
		}
	}
}
