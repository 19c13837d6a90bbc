/*
 * Shows a duplicate-file scan as a two-level outline and deletes the files the user checks. Each
 * scanner group becomes a DuplicateResultGroup, and its file copies become DuplicateResultItem
 * children. Selection is stored on each file's IsDeletePending flag: the child checkbox sets it,
 * SelectedItems filters on it, and the titles and totals are computed from it. Deletion starts
 * with CheckBeforeFixItems, which opens a confirmation lightbox whose Yes button calls FixItems.
 * ActionItems then hands the files to the scanner's asynchronous clean, waits for it to finish off
 * the UI thread, removes the rows, and reports each group that ends up empty through the
 * constructor callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Model.Boost;
using System.Linq;
using Utilizr.Conversion;
using ByteConverter = Utilizr.Conversion.ByteConverter;
using Util;
using View;
using Style;
using AppKit;
using GUI.Mac;
using SharedDesktop.FileDuplicates;
using Engine.Mac;
using System.Threading;
using System.Threading.Tasks;
using Utilizr;
using System.ComponentModel;
using GetText;
using ViewController;

namespace Model
{
    /// <summary>
    /// A ViewModel for displaying Duplicates Scanner results.
    /// </summary>
    public class DuplicatesResultsViewModel : CleanerResultViewModel<DuplicateResultGroup, DuplicateResultItem>
    {
        /// <summary>
        /// These column ids appear both in LoadColumns and in the HandleGet*View switches, and two
        /// of them also serve as cell reuse identifiers. The first column reuses cells under its
        /// own ids instead, "groupCount" for groups and "childCheck" for children.
        /// </summary>
        const string GroupedCountOrDupColumn = "GroupedCountOrDupColumn";
        const string TitleColumn = "TitleColumn";
        const string SizeColumn = "SizeColumn";

        /// <summary>
        /// This callback receives the underlying scanner group after its last visible row has been
        /// removed in ActionItems. It may be null, and the call site checks for that.
        /// </summary>
        readonly Action<IFileDuplicateGroup> _itemRemoved;

        public DuplicatesResultsViewModel(List<IFileDuplicateGroup> data, Action<IFileDuplicateGroup> itemRemoved) : base()
        {
            _itemRemoved = itemRemoved;
            // Assigning Item on each new group runs LoadSubItems, which builds the children and
            // the byte total before the group is added. Groups appear in the same order as the
            // input list.
            data.ForEach(a => StyledHelper.Data.Add(new DuplicateResultGroup { Item = a }));
            Title = L._("Duplicates");
            Subtitle = L._("Delete duplicate files to release valuable memory");
        }

        public override IEnumerable<DuplicateResultItem> SelectedItems
        {
            get
            {
                // This lazy query is re-run on every enumeration and reads IsDeletePending, not
                // checkbox state. Callers that change rows while iterating must copy it first.
                return StyledHelper.Data.SelectMany(a => a.SubItems).Where(b => b.Item.IsDeletePending);
            }
        }

        public override string ButtonTitleDefault
        {
            get
            {
                return L._("Delete");
            }
        }
        public override string ButtonTitleRunning
        {
            get
            {
                return L._("Deleting");
            }
        }
        public override string ButtonTitleEmpty
        {
            get
            {
                return L._("Select File(s)");
            }
        }

        public override string ProgressTitleEmpty
        {
            get
            {
                return L._("No Files Selected");
            }
        }
        public override string ProgressTitleRunning
        {
            get
            {
                return L._("Deleting Duplicate Files");
            }
        }
        public override string ProgressTitleIdle
        {
            get
            {
                // Example: two selected files of 1,048,576 and 524,288 bytes give a count of 2,
                // which picks the plural text. The sum of 1,572,864 bytes is formatted with two
                // decimal places.
                var selected = this.SelectedItems;
                long sum = selected.Sum(b => b.Bytes);
                return L._p("{0} Duplicate {1} Of Space", "{0} Duplicates {1} Of Space",
                            selected.Count(),
                            selected.Count(),
                            ByteConverter.ToBytesString(sum, decimalPlaces: 2));
            }
        }
        public override PaywallViewModel PaywallVM
        {
            get
            {
                return new PaywallViewModel
                {
                    Title = L._("To delete duplicate files you must upgrade"),
                    Subtitle = L._("Your system status is still SERIOUS"),
                };
            }
        }

        public override string ProgressTitleComplete(long processed)
        {
            // The processed value both picks the singular or plural form and fills the {0}
            // placeholder.
            return L._p("{0} Duplicate Deleted", "{0} Duplicates Deleted", processed, processed);
        }

        public override NSView HandleGetView(string columnId, DuplicateResultGroup item, NSOutlineView tableView)
        {
            // In group rows this column shows the number of copies, followed by how many are
            // pending delete. For example, 3 copies with 2 checked reads "x3 (2)", and 3 with none
            // checked reads "x3". When every copy is marked, the text becomes bold red with a
            // trailing "!".
            if(columnId == GroupedCountOrDupColumn)
            {
                SimpleCell view = tableView.MakeView("groupCount", this) as SimpleCell;
                if(view == null) {
                    view = new SimpleCell(false);
                    view.Identifier = "groupCount";
                }

				view.BindItem(item);
                int deletingCount = item.SubItems.Count(p => p.Item.IsDeletePending);
                string groupCount = deletingCount > 0 ? L._("x{0:N0} ({1:N0})", item.SubItems.Count, deletingCount) : L._("x{0:N0}", item.SubItems.Count);
                AttributedString str = item.Item.DeletingAllCopies ? new AttributedString(new AttributedSpan(string.Format("{0}!", groupCount), AttributedSpan.SpanStyle.Bold, null) { Color = Color.FromNSColor(ColorHelper.RED_COLOR) }) : new AttributedString(groupCount);
				view.Title.AttributedStringValue = str.ToAttributedString(view.Title.Font, view.Title.Alignment);
                return view;
            }
            else if(columnId == TitleColumn)
            {
                SimpleIconCell view = tableView.MakeView(columnId, this) as SimpleIconCell;
                if(view == null) {
                    view = new SimpleIconCell();
                    view.Identifier = columnId;
                }

				// The group row takes its name and icon from its first child. This relies on the
				// group still having a child, and ActionItems removes groups once their last child
				// is gone.
				var fileItem = item.SubItems[0].Item;

				view.BindItem(item);
                view.Title.StringValue = fileItem.FileName;
                view.Icon.Image = AppsHelper.GetIconForFile(fileItem.FilePath);

                return view;
            }
            else if(columnId == SizeColumn)
            {
                SimpleCell view = tableView.MakeView(columnId, this) as SimpleCell;
                if(view == null) {
                    view = new SimpleCell(false);
                    view.Identifier = columnId;
                }

				view.BindItem(item);
                // Size is derived from Bytes, which is the sum over the remaining children, so it
                // shrinks as children are removed.
                view.Title.StringValue = item.Size;

                return view;
            }

            return null;
        }

        public override NSView HandleGetChildView(string columnId, DuplicateResultItem item, NSOutlineView tableView)
        {
            if(columnId == GroupedCountOrDupColumn)
            {
                CheckCell view = tableView.MakeView("childCheck", this) as CheckCell;
                if(view == null) {
                    view = new CheckCell();
                    view.Identifier = "childCheck";
                    // The handler is attached only when a new cell is created, so a reused cell
                    // never gets a second handler. It writes to e.Item rather than a captured row,
                    // so a recycled cell updates whichever row it is currently bound to.
                    view.CheckBoxActivated += (s, e) =>
                    {
                        ((DuplicateResultItem)e.Item).Item.IsDeletePending = e.IsChecked == true;
                        // Reloading refreshes the parent's "x3 (2)" text and red warning.
                        // OnSelectionChange lets the totals and button titles be recomputed.
                        tableView.ReloadData();
                        this.OnSelectionChange();
                    };
                }

				view.BindItem(item);
                view.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;

                return view;
            }
            else if(columnId == TitleColumn)
            {
                SimpleIconCell view = tableView.MakeView(columnId, this) as SimpleIconCell;
                if(view == null) {
                    view = new SimpleIconCell();
                    view.Identifier = columnId;
                }

				var fileItem = item.Item;

				view.BindItem(item);
                view.Title.StringValue = fileItem.FileName;
                view.Icon.Image = AppsHelper.GetIconForFile(fileItem.FilePath);

                return view;
            }
            else if(columnId == SizeColumn)
            {
                SimpleCell view = tableView.MakeView(columnId, this) as SimpleCell;
                if(view == null) {
                    view = new SimpleCell(false);
                    view.Identifier = columnId;
                }

				view.BindItem(item);
                view.Title.StringValue = item.Size;

                return view;
            }

            return null;
        }

        public override Util.ColumnDef[] LoadColumns()
        {
            // The first column has an empty header because its cells show either the copy count or
            // a checkbox.
            return new Util.ColumnDef[]
            {
                new Util.ColumnDef(string.Empty, GroupedCountOrDupColumn, 50f, false),
                new Util.ColumnDef(L._("File"), TitleColumn, 200f, true),
                new Util.ColumnDef(L._("Size"), SizeColumn, 120, false),
            };
        }

        public override PreviewInfo LoadPreview(BaseListItem item)
        {
            // A child preview shows one file with its full path in the footer. A group preview
            // uses the group's OriginalItem and replaces the path with a count of its remaining
            // children.
            if(item is DuplicateResultItem) {
				DuplicateResultItem dri = item as DuplicateResultItem;
                PreviewInfo data = new PreviewInfo
                {
                    Title = new AttributedString(
                        new AttributedSpan(dri.Item.FileName + "  ", AttributedSpan.SpanStyle.Bold, null),
                        new AttributedSpan(dri.Size, AttributedSpan.SpanStyle.Normal, null)
                    ),
                    Icon = AppsHelper.GetIconForFile(dri.Item.FilePath),
                    Line1 = L._("Kind: {0}", AppsHelper.GetKindForFile(dri.Item.FilePath)),
                    Line2 = L._("Size: {0} bytes", dri.Bytes),
                    FooterTitle = L._("Path:"),
                    Footer = dri.Item.FilePath,
                };

                return data;
            }
            else if(item is DuplicateResultGroup) {
                DuplicateResultGroup drg = item as DuplicateResultGroup;
                PreviewInfo data = new PreviewInfo
                {
                    Title = new AttributedString(
                        new AttributedSpan(drg.Item.OriginalItem.FileName + "  ", AttributedSpan.SpanStyle.Bold, null),
                        new AttributedSpan(drg.Size, AttributedSpan.SpanStyle.Normal, null)
                    ),
                    Icon = AppsHelper.GetIconForFile(drg.Item.OriginalItem.FilePath),
                    Line1 = L._("Kind: {0}", AppsHelper.GetKindForFile(drg.Item.OriginalItem.FilePath)),
                    Line2 = L._("Total Size: {0} bytes", drg.Bytes),
                    FooterTitle = L._p("{0} item", "{0} items", (long)drg.SubItems.Count, drg.SubItems.Count),
                };

                return data;
            }

            return null;
        }

        protected override bool CheckBeforeFixItems()
        {
            // This check covers every group, not only those with selected files, and decides
            // whether the extra red-row warning is added to the message.
            bool warnAllCopies = StyledHelper.Data.Any(p => p.Item.DeletingAllCopies);

            string message1 = L._("Are you sure you wish to delete the following files? You won't be able to undo this action.");
            string message2 = L._("Warning: You are deleting all copies of at least one file. These have been shown in red.");

            var confirmListVm = new GenericConfirmListViewModel<DuplicateResultItem>(
                L._("Confirm Selection"),
                (warnAllCopies ? $"{message1}{Environment.NewLine}{Environment.NewLine}{message2}" : message1),
                SelectedItems.ToList().ConvertAll(p => new GenericConfirmListItem<DuplicateResultItem>(p)
                {
                    ItemDescription = p.Item.FilePath,
                    ItemDescriptionForeground = p.Item.WarnAllCopiesPendingDelete ? ColorHelper.RED_COLOR : null
                }),
                new ContentButtonViewModel[]
                {
                    new ContentButtonViewModel
                    {
                        Title = L._("Yes"),
                        Clicked = () =>
                        {
                            // The lightbox reference is cleared before FixItems runs, and the No
                            // button clears it the same way without deleting anything.
                            LightBoxViewController = null;
                            FixItems();
                        },
                        BackgroundColor = Color.FromNSColor(ColorHelper.GREEN_COLOR),
                    },
                    new ContentButtonViewModel
                    {
                        Title = L._("No"),
                        Clicked = () => {LightBoxViewController = null;},
                        BackgroundColor = Color.FromNSColor(ColorHelper.GREEN_COLOR),
                    }
                }
            );

            LightBoxViewController = new GenericConfirmListController<DuplicateResultItem>(confirmListVm);
            // This returns true once the dialog is shown. Deletion happens only later, from the
            // Yes handler.
            return true;
        }

        public override async Task<long> ActionItems(IEnumerable<DuplicateResultItem> items)
        {
            //wait for the clean to complete, updating progress as items are deleted
            int processedCount = 0;
            int deletedCount = 0;
            var itemsToDelete = items.Select(a => a.Item);
            // The blocking wait runs inside a task on a worker thread, so awaiting it does not
            // block the UI thread while the scanner deletes files.
            await Task.Factory.StartNew(new Action(() =>
            {
                // The handlers are subscribed before StartCleanAsync so that no ItemDeleted or
                // CleanCompleted event is missed. The wait returns once CleanCompleted sets the
                // event.
                ManualResetEventSlim mre = new ManualResetEventSlim(false);
                try
                {
                    EventHandler onCleanCompleted = (sender, e) => mre.Set();
                    EventHandler<FileDuplicateItemDeletedEventArgs> onItemDeleted = (sender, e) =>
                    {
                        // Runs on the worker thread that waits below; processedCount and deletedCount
                        // are only read after the wait returns, so their final values are complete by
                        // then.
                        processedCount++;
                        if(e.SuccessfullyDeleted) {
                            deletedCount++;
                        }

                        // Progress is the number processed divided by the number of items, so with
                        // 4 items the third event reports 0.75. The UI update is rate limited, and
                        // items.Count() re-enumerates the input each time.
                        InvokeUIRateLimited(() => ActionProgress = (float) processedCount / items.Count(), true);
                    };

                    Scanners.Instance.DuplicatesScanner.CleanCompleted += onCleanCompleted;
                    Scanners.Instance.DuplicatesScanner.ItemDeleted += onItemDeleted;
                    Scanners.Instance.DuplicatesScanner.StartCleanAsync(itemsToDelete.ToList());
                    mre.Wait();
                    // Unsubscribing after the wait stops later cleans on the shared scanner from
                    // updating this method's counters or progress.
                    Scanners.Instance.DuplicatesScanner.CleanCompleted -= onCleanCompleted;
                    Scanners.Instance.DuplicatesScanner.ItemDeleted -= onItemDeleted;
                }
                finally
                {
                    if(mre != null) {
                        mre.Dispose();
                    }
                }
            }));

            // Progress is forced to 1 whether or not one event arrived for each item.
            ActionProgress = 1;

            //clear the duplicates from the view
            // ToList copies items first because it can be the lazy SelectedItems query. Removing
            // rows would otherwise change the sequence while it is enumerated.
            items.ToList().ForEach(b =>
            {
                // Every item passed in is removed from its group, including files whose deletion
                // was not reported as successful.
                var parent = b.Parent;
                // Remove marks the file as pending delete and recomputes the group's byte total.
                parent.Remove(b);
                // Once a group has no children left, it is removed from the outline data and
                // passed to the callback.
                if(parent.SubItems.Count == 0) {
                    StyledHelper.Data.Remove(parent);
                    if(_itemRemoved != null) {
                        _itemRemoved(parent.Item);
                    }
                }
            });

            //uncheck every group
            foreach(var group in this.StyledHelper.Data) {
                // Group checkmarks are cleared so the surviving groups start unselected.
                group.GroupChecked = false;
            }

            // The method returns only the count of successful deletions, not the number of files
            // processed.
            return deletedCount;
        }
    }

    /// <summary>
    /// Duplicate Group. Is a wrapper for a <see cref="IFileDuplicateGroup"/>, which the root item of this object will represent. The SubItems property
    /// will contain records of <see cref="DuplicateResultItem"/>.
    /// </summary>
    public class DuplicateResultGroup : Model.Base.BaseOutlineItem<DuplicateResultItem>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long _Bytes;
        /// <summary>
        /// The setter is private, so the total changes only through LoadSubItems and Remove.
        /// </summary>
        public long Bytes
        {
            get
            {
                return _Bytes;
            }
            private set
            {
                // Returning on an unchanged value avoids redundant notifications. Size is raised
                // as well because it is formatted from Bytes.
                if (object.Equals(_Bytes, value))
                    return;
                _Bytes = value;
                OnPropertyChanged(nameof(Size));
                OnPropertyChanged(nameof(Bytes));
            }
        }
        public string Size
        {
            get
            {
                return ByteConverter.ToBytesString(this.Bytes, decimalPlaces: 2);
            }
        }

        private IFileDuplicateGroup _Item;
        /// <summary>
        /// Assigning a different group calls LoadSubItems, which appends the group's files to
        /// SubItems and sets the total.
        /// </summary>
        public IFileDuplicateGroup Item
        {
            get
            {
                return _Item;
            }
            set
            {
                if (_Item == value)
                    return;
                _Item = value;
                OnPropertyChanged(nameof(Item));
                LoadSubItems();
            }
        }

        private void LoadSubItems()
        {
            // Each child is created with Parent set to this group, which ActionItems uses to find
            // the row to remove it from.
            var items = Item.AllItems.ToList().ConvertAll(
                a => new DuplicateResultItem() { Item = a, Parent = this }
            );

            // Files already flagged as pending delete are skipped. For example, a group of 3
            // copies with one flagged shows 2 rows, and Bytes is the sum of those 2.
            items.ForEach(a => { if (!a.Item.IsDeletePending) { this.SubItems.Add(a); } });
            Bytes = SubItems.Sum(a => a.Bytes);
        }

        public void Remove(DuplicateResultItem subItem)
        {
            // The file is flagged before it is removed, so rebuilding this group's children later
            // will skip it again.
            subItem.Item.IsDeletePending = true;
            this.SubItems.Remove(subItem);
            // The total is recomputed from the remaining children rather than adjusted by
            // subtraction.
            Bytes = this.SubItems.Sum(a => a.Bytes);
        }
    }

    /// <summary>
    /// Duplicates Item. A wrapper for a single <see cref="IFileDuplicateItem"/>, which is a child of a parent <see cref="DuplicateResultGroup"/> item.
    /// </summary>
    public class DuplicateResultItem : BaseListItem
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IFileDuplicateItem _Item;
        public IFileDuplicateItem Item
        {
            get
            {
                return _Item;
            }
            set
            {
                // Only a different object triggers notifications. Bytes and Size are raised too
                // because both are read from Item.
                if (_Item == value)
                    return;
                _Item = value;
                this.OnPropertyChanged(nameof(Bytes));
                this.OnPropertyChanged(nameof(Size));
                this.OnPropertyChanged(nameof(Item));
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DuplicateResultGroup _Parent;
        public DuplicateResultGroup Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                if (_Parent == value)
                    return;
                _Parent = value;
                this.OnPropertyChanged(nameof(Parent));
            }
        }

        public long Bytes
        {
            get
            {
                // This value is not cached: it reads Item.Size each time, so it requires Item to
                // be set.
                return Item.Size;
            }
        }
        public string Size
        {
            get
            {
                // This is formatted to two decimal places, the same way as the group's Size.
                return ByteConverter.ToBytesString(this.Bytes, decimalPlaces: 2);
            }
        }
    }
}
