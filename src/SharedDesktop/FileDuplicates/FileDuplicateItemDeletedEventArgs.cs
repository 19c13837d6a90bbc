/*
 * Reports one delete attempt during a clean, with the running totals taken right after that
 * attempt was counted. Total and TotalBytes hold only successful deletes, while failures,
 * including files that were already gone, are counted in TotalFailed and TotalBytesFailed.
 */
namespace SharedDesktop.FileDuplicates
{
    public class FileDuplicateItemDeletedEventArgs : FileDuplicateEventArgs
    {
        #region Constructor(s)

        public FileDuplicateItemDeletedEventArgs(long deletedCount, long deletedByteCount, long deletedCountFailed, long deletedByteCountFailed, IFileDuplicateItem deletedItem, bool successfullyDeleted)
        {
            Total = deletedCount;
            TotalBytes = deletedByteCount;
            TotalFailed = deletedCountFailed;
            TotalBytesFailed = deletedByteCountFailed;
            Item = deletedItem;
            SuccessfullyDeleted = successfullyDeleted;
        }

        #endregion

        #region Properties

        public bool SuccessfullyDeleted { get; protected set; }

        public long TotalFailed { get; protected set; }
        public long TotalBytesFailed { get; protected set; }

        #endregion
    }
}
