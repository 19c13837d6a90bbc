namespace SharedDesktop.FileDuplicates
{
    public class FileDuplicateItemScannedEventArgs : FileDuplicateEventArgs
    {
        #region Constructor(s)

        /// <summary>
        /// The scanner passes its running scanned totals, covering every file counted so far,
        /// including empty ones.
        /// </summary>
        public FileDuplicateItemScannedEventArgs(long scannedCount, long scannedByteCount, IFileDuplicateItem newItem)
        {
            Total = scannedCount;
            TotalBytes = scannedByteCount;
            Item = newItem;
        }

        #endregion
    }
}
