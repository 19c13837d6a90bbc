/*
 * Shows the antivirus whitelist as a two-column table, a checkbox and a file path with its icon,
 * and removes the checked paths from the whitelist. The constructor fills the rows from
 * WhiteList.Instance.Items and subscribes to the whitelist's Saved event, so every save rebuilds
 * the rows on the main thread. ActionItems saves after removing paths, which means each removal
 * also triggers that rebuild. HandleGetView reuses table cells by column identifier and sets their
 * contents from the row each time. Toggling a checkbox calls OnSelectionChange, and the base class
 * draws button and progress text from the title overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Engine.Mac;
using GetText;
using Model;
using Model.Boost;
using Util;
using ViewController;

namespace Model.AV
{
    public class WhitelistViewModel : BaseTypedListResultViewModel<WhitelistItem>
    {
        /// <summary>
        /// Column identifiers shared by LoadColumns and HandleGetView; ColLocation also serves as
        /// the localized header text of the path column.
        /// </summary>
        private const string ColCheck = "Check";
        private const string ColLocation = "File";

        public WhitelistViewModel() : base(null)
        {
            Title = L._("Whitelist");
            Subtitle = L._("Manually exclude files from Antivirus Scans");
            TipMessage = L._("Files that you \"Allow\" from Antivirus scan results appear here, and are ignored by future scans. When you remove an item from this list, they will not be ignored by subsequent antivirus scans.");

            // Rows are loaded before the Saved subscription and before OnSelectionChange, so the
            // first selection update already counts the loaded rows.
            LoadWhitelist();

            // The reload clears and refills the table data, so it is marshalled to the main thread
            // whichever thread raises Saved.
            WhiteList.Instance.Saved += (sender, e) => InvokeOnMainThread(LoadWhitelist);

            OnSelectionChange();
        }

        public override string ButtonTitleDefault
        {
            get { return L._("Remove"); }
        }

        public override string ButtonTitleEmpty
        {
            get { return L._("Select Items(s)"); }
        }

        public override string ButtonTitleRunning
        {
            get { return L._("Removing"); }
        }

        public override PaywallViewModel PaywallVM
        {
            get { return null; }
        }

        public override string ProgressTitleEmpty
        {
            get { return L._("No Items Selected"); }
        }

        public override string ProgressTitleRunning
        {
            get { return L._("Moving To Quarantine"); }
        }

        public override string ProgressTitleIdle
        {
            get
            {
                // Counts the checked rows: 1 selects the singular form "1 Item Selected", and 3
                // gives "3 Items Selected".
                var count = StyledHelper.Data.Count(a => a.Checked);
                return L._p("{0} Item Selected", "{0} Items Selected", count, count);
            }
        }

        private void LoadWhitelist()
        {
            // Each load creates new WhitelistItem objects, so the checked flags from before a
            // reload are lost.
            StyledHelper.Data.Clear();
            
            WhiteList.Instance.Items.ForEach(obj => StyledHelper.Data.Add(new WhitelistItem{FilePath = obj}));

            // The tip appears only when the whitelist has no entries.
            this.ShowTip = StyledHelper.Data.Count == 0;
        }

        /// <summary>
        /// Removes each path, saves the list once, and reports how many items were passed in. The
        /// items sequence is enumerated twice, once here and once by Count(), so a lazy sequence is
        /// evaluated twice.
        /// </summary>
        public override System.Threading.Tasks.Task<long> ActionItems(IEnumerable<WhitelistItem> items)
        {
            foreach (var item in items)
            {
                WhiteList.Instance.Items.Remove(item.FilePath);
            }
            WhiteList.SaveInstance();

            return System.Threading.Tasks.Task.FromResult((long)items.Count());
        }

        public override AppKit.NSView HandleGetView(string columnId, WhitelistItem item, AppKit.NSTableView tableView)
        {
            if (columnId == ColCheck)
            {
                // MakeView returns a queued cell with this identifier, or null when none exists.
                // The Activated handler is attached only when a new cell is created, so a reused
                // cell never gains a second handler.
                View.CheckCell view = tableView.MakeView(columnId, this) as View.CheckCell;

                if (view == null)
                {
                    view = new View.CheckCell
                    {
                        Highlightable = false,
                        Identifier = columnId
                    };

                    view.CheckBox.Activated += (e, a) => this.OnSelectionChange();
                }

                // A reused cell can still hold another row, so it is rebound to this item.
                view.BindItem(item);

                // The checkbox is set from the item on every call, so a reused cell does not show
                // the checked state of the row it held before.
                view.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;

                return view;
            }
            else if (columnId == ColLocation)
            {
                View.SimpleIconCell view = tableView.MakeView(columnId, this) as View.SimpleIconCell;

                if (view == null)
                {
                    view = new View.SimpleIconCell
                    {
                        Highlightable = false,
                        Identifier = columnId
                    };
                }

                view.BindItem(item);

                view.Title.StringValue = item.FilePath;
                view.Icon.Image = item.Icon;

                return view;
            }

            // Any column identifier other than the two constants gets no view.
            return null;
        }

        public override ColumnDef[] LoadColumns()
        {
            // The checkbox column has an empty header and a width of 40, and the path column has a
            // width of 200.
            return new ColumnDef[]{
                new ColumnDef(string.Empty, ColCheck, 40, false),
                new ColumnDef(L._(ColLocation), ColLocation, 200, true)
            };
        }

        public override string ProgressTitleComplete(long processed)
        {
            // L._p picks the form from processed: 1 gives "1 Item Successfully Removed from
            // Whitelist", and 2 gives the plural wording.
            return L._p("{0} Item Successfully Removed from Whitelist", "{0} Items Successfully Removed from Whitelist", processed, processed);
        }
    }

    public class WhitelistItem : BaseListItem
    {
        private string _filePath;

        public string FilePath
        {
            get
            {
                return this._filePath;
            }
            set
            {
                // Assigning an equal path, with an ordinal comparison and null equal to null,
                // returns early and raises no notifications.
                if (string.Equals(_filePath, value, StringComparison.Ordinal))
                    return;

                this._filePath = value;
                // Icon is derived from FilePath, so it is announced as changed as well.
                OnPropertyChanged("Icon");
                OnPropertyChanged("FilePath");
            }
        }

        public AppKit.NSImage Icon
        {
            get
            {
                // The icon is looked up again on every read rather than cached.
                return AppsHelper.GetIconForFile(FilePath);
            }
        }
    }
}
