/*
 * Reports a file whose content hash matches an earlier file. Total and TotalBytes count only the
 * second and later files for each hash, and DuplicateGroup is the scanner's group object, which
 * already contains Item.
 */
namespace SharedDesktop.FileDuplicates
{
    public class FileDuplicateItemFoundEventArgs : FileDuplicateEventArgs
    {
        #region Constructor(s)

        public FileDuplicateItemFoundEventArgs(long foundCount, long foundByteCount, string hash, IFileDuplicateItem newItem, IFileDuplicateGroup duplicateGroup)
        {
            Total = foundCount;
            TotalBytes = foundByteCount;
            Hash = hash;
            Item = newItem;
            DuplicateGroup = duplicateGroup;
        }

        #endregion

        #region Properties

        public IFileDuplicateGroup DuplicateGroup { get; protected set; }
        public string Hash { get; protected set; }

        #endregion
    }
}
