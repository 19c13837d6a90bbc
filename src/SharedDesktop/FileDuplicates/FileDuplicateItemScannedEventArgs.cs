namespace SharedDesktop.FileDuplicates
{
    public class FileDuplicateItemScannedEventArgs : FileDuplicateEventArgs
    {
        #region Constructor(s)

        /// <summary>
        /// Despite the parameter names, the scanner passes its running scanned totals, covering
        /// every file counted so far, including empty ones.
        /// </summary>
        public FileDuplicateItemScannedEventArgs(long foundCount, long foundByteCount, IFileDuplicateItem newItem)
        {
            Total = foundCount;
            TotalBytes = foundByteCount;
            Item = newItem;
        }

        #endregion
    }
}
