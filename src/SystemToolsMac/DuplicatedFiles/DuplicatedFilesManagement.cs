/*
 * Keeps an observable collection of duplicate-file items next to a scanner that is created with
 * the object. AddItem appends to Items, which notifies any CollectionChanged subscribers, and
 * StartScan calls the scanner's StartScanningAsync.
 */
using System.Collections.ObjectModel;

namespace SystemToolsMac.DuplicatedFiles
{
    public class DuplicatedFilesManagement
    {
        ObservableCollection<DuplicatedFilesItem> _items;
        DuplicatedFilesScanner _scanner = new DuplicatedFilesScanner();
        #region S& G
        public DuplicatedFilesScanner Scanner
        {
            get { return _scanner; }
            set { _scanner = value; }
        }

        /// <summary>
        /// The setter replaces the whole collection, so observers bound to the previous instance no
        /// longer see additions.
        /// </summary>
        public ObservableCollection<DuplicatedFilesItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        #endregion S& G

        public DuplicatedFilesManagement()
        {
            Items = new ObservableCollection<DuplicatedFilesItem>();
        }

        public void AddItem(DuplicatedFilesItem item)
        {
            _AddItem(item);
        }

        void _AddItem(DuplicatedFilesItem item)
        {
            Items.Add(item);
        }

        void StartScan()
        {
            Scanner.StartScanningAsync();
        }
    }
}
