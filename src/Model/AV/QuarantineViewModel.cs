/*
 * Drives the quarantine list screen: it mirrors the shared Quarantine's items into
 * StyledHelper.Data, builds the table cells for each column, and offers two actions on the checked
 * rows. Restore is the base class's default action and reaches Quarantine.RestoreItems through
 * ActionItems. The added Destroy button calls DeleteItems, which purges through
 * Quarantine.PurgeItems. Both actions report progress by writing ActionProgress. Destroy is
 * disabled when no row is checked, during a purge, and when a restore begins.
 */
using System;
using System.Linq;
using AppKit;
using System.Collections.Generic;
using Engine.Mac;
using System.Threading.Tasks;
using Model.Boost;
using GUI.Mac;

namespace Model.AV
{
    public class QuarantineViewModel : BaseTypedListResultViewModel<QuarantineListItem>
    {
        private Quarantine Quarantine;
        public ContentButtonViewModel DeleteButton;

        private const string ColCheck = "Check";
        private const string ColLocation = "Location";
        private const string ColThreat = "Threat";
        private const string ColDetails = "Details";

        public QuarantineViewModel() : base(null)
        {
            Quarantine = Quarantine.Instance;

            // Seeds the table with the items already quarantined, then keeps it in step by adding
            // and removing rows as the shared Quarantine raises Added and Removed.
            Quarantine.Items.ForEach(a => StyledHelper.Data.Add(a));
            Quarantine.Added += (object sender, QuarantineListItem e) => StyledHelper.Data.Add(e);
            Quarantine.Removed += (object sender, QuarantineListItem e) => StyledHelper.Data.Remove(e);

            Title = GetText.L._("Quarantine");
            Subtitle = GetText.L._("Permanently remove threats from your system");

            DeleteButton = new ContentButtonViewModel
            {
                Title = GetText.L._("Destroy"),
                BackgroundColor = Style.Color.FromNSColor(Util.ColorHelper.RED_COLOR),
                Clicked = () => {
                    DeleteItems();
                }
            };

            Buttons.Add(DeleteButton);

            // Applies the selection state once for the seeded rows, before any user interaction.
            OnSelectionChange();
        }

        /// <summary>
        /// Disables Destroy and marks the view busy for the whole purge. It copies the checked rows
        /// into an array before awaiting, so check changes or Removed events during the purge do
        /// not alter the set being purged. Afterwards it clears busy and reports how many items
        /// PurgeItems returned: 2 gives "2 Threats Successfully Deleted".
        /// </summary>
        async Task DeleteItems()
        {
            DeleteButton.Disabled = true;

            IsBusy = true;
            var items = StyledHelper.Data.Where(a => a.Checked).ToArray();
            var list = await Quarantine.PurgeItems(obj => ActionProgress = obj, items);

            IsBusy = false;
            DeleteButton.Disabled = false;

            ProgressTitle = GetText.L._p("{0} Threat Successfully Deleted", "{0} Threats Successfully Deleted", list.Count, list.Count);
        }

        public override void OnHidePaywall()
        {
            base.OnHidePaywall();
            Buttons.Add(DeleteButton);
        }

        /// <summary>
        /// Destroy is enabled exactly when at least one row is checked; the null check skips this
        /// while DeleteButton is still unassigned.
        /// </summary>
        public override void UpdateCheckedInfo(int checkedCount)
        {
            base.UpdateCheckedInfo(checkedCount);

            if (DeleteButton != null) 
                DeleteButton.Disabled = (checkedCount == 0);
        }

        /// <summary>
        /// These labels describe restoring because the base action goes through ActionItems to
        /// RestoreItems; Destroy has its own title.
        /// </summary>
        public override string ButtonTitleDefault
        {
            get
            {
                return GetText.L._("Restore");
            }
        }

        public override string ButtonTitleEmpty
        {
            get
            {
                return GetText.L._("Select Threat(s)");
            }
        }

        public override string ButtonTitleRunning
        {
            get
            {
                return GetText.L._("Restoring");
            }
        }

        /// <summary>
        /// A new paywall model is built on every read.
        /// </summary>
        public override ViewController.PaywallViewModel PaywallVM
        {
            get
            {
                return new ViewController.PaywallViewModel
                {
                    Title = GetText.L._("To remove threats you must upgrade"),
                    Subtitle = GetText.L._("Your system status is still SERIOUS"),
                };
            }
        }

        public override string ProgressTitleEmpty
        {
            get
            {
                return GetText.L._("No Threats Selected");
            }
        }

        public override string ProgressTitleIdle
        {
            get
            {
                // Recounts the checked rows on every read: 1 gives "1 Threat Selected".
                var num = StyledHelper.Data.Count(a => a.Checked);
                return GetText.L._p("{0} Threat Selected", "{0} Threats Selected", num, num);
            }
        }

        public override string ProgressTitleRunning
        {
            get
            {
                return GetText.L._("Restoring items");
            }
        }

        protected override void OnWillFixItems()
        {
            base.OnWillFixItems();
            // Disables Destroy as a restore begins, so a purge cannot be started on the same rows
            // in the meantime.
            DeleteButton.Disabled = true;
        }

        /// <summary>
        /// Restores the given items as an array, forwarding progress to ActionProgress, and returns
        /// the count of the list RestoreItems gives back.
        /// </summary>
        public override async Task<long> ActionItems(IEnumerable<QuarantineListItem> items)
        {
            var list = await Quarantine.RestoreItems(a => ActionProgress = a, items.ToArray());
            return list.Count;
        }

        /// <summary>
        /// Each column reuses a cell from the table by column id and creates one only when none is
        /// available. Event handlers are attached only at creation, while BindItem runs every time
        /// so a reused cell points at the current row. Unknown column ids return null.
        /// </summary>
        public override NSView HandleGetView(string columnId, QuarantineListItem item, NSTableView tableView)
        {
            if (columnId == ColCheck)
            {
                var view = tableView.MakeView(columnId, this) as View.CheckCell;
                if (view == null)
                {
                    view = new View.CheckCell();
                    view.Highlightable = false;
                    view.Identifier = columnId;

                    view.CheckBox.Activated += (object e, System.EventArgs a) =>
                    {
                        OnSelectionChange();
                    };
                }

                view.BindItem(item);
                // The checkbox state is set on every bind because a reused cell may still show the
                // previous row's state.
                view.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;
                return view;
            }

            if (columnId == ColLocation)
            {
                var view = tableView.MakeView(columnId, this) as View.SimpleIconCell;
                if (view == null)
                {
                    view = new View.SimpleIconCell();
                    view.Highlightable = false;
                    view.Identifier = columnId;
                }

                view.BindItem(item);
                // A missing path falls back to N/A, and a missing malware name in the Threat
                // column falls back to Unknown.
                view.Title.StringValue = item.Item.OriginalPath ?? GetText.L._("N/A");
                view.Icon.Image = NSImage.ImageNamed("av_icon_skull");
                return view;
            }

            if (columnId == ColThreat)
            {
                var view = tableView.MakeView(columnId, this) as View.SimpleCell;
                if (view == null)
                {
                    view = new View.SimpleCell(false);
                    view.Highlightable = false;
                    view.Identifier = columnId;
                }

                view.BindItem(item);
                view.Title.StringValue = item.Item.MalwareName ?? GetText.L._("Unknown");
                return view;
            }

            if (columnId == ColDetails)
            {
                var view = tableView.MakeView(columnId, this) as View.InfoButtonCell;
                if (view == null)
                {
                    view = new View.InfoButtonCell();
                    view.Highlightable = false;
                    view.Identifier = columnId;

                    view.Button.Activated += (object sender, System.EventArgs e) =>
                    {
                        // Reads the item bound to the cell at click time rather than capturing
                        // item, because the cell is rebound to other rows as it is reused.
                        var quarantineItem = view.Item as QuarantineListItem;
                        if (quarantineItem != null)
                        {
                            OnInfo(quarantineItem, view.Button);
                        }
                    };
                }

                view.BindItem(item);
                return view;
            }

            return null;
        }

        void OnInfo(QuarantineListItem item, NSView source)
        {
            var view = View.PopupView.Create(item.Item.MalwareName, item.Item.AdditionalInfo, NSImage.ImageNamed("av_icon_skull"), GetText.L._("Got It"));
            view.ShowFromView(source, MainWindowController.Instance.Window);
        }

        /// <summary>
        /// Column ids double as translation keys for the headers. The checkbox column has an empty
        /// header, and the widths are 40, 200, 130 and 50.
        /// </summary>
        public override Util.ColumnDef[] LoadColumns()
        {
            return new Util.ColumnDef[]
            {
                new Util.ColumnDef(String.Empty, ColCheck, 40, false),
                new Util.ColumnDef(GetText.L._(ColLocation), ColLocation, 200, true),
                new Util.ColumnDef(GetText.L._(ColThreat), ColThreat, 130, false),
                new Util.ColumnDef(GetText.L._(ColDetails), ColDetails, 50, false),
            };
        }

        /// <summary>
        /// For example, 1 gives "1 Threat Successfully Restored".
        /// </summary>
        public override string ProgressTitleComplete(long processed)
        {
            return GetText.L._p("{0} Threat Successfully Restored", "{0} Threats Successfully Restored", processed, processed);
        }
    }
}
