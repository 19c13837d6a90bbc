/*
 * Shows antivirus scan results as a checkable table and acts on the checked rows, either
 * quarantining or repairing them, or adding their paths to the whitelist. The constructor fills
 * the list with each result whose file path is not already whitelisted. It then adds the Allow
 * button and runs the selection update once. Both the Allow path and ActionItems remove handled
 * rows from the shared list and report each removed result through the callback given at
 * construction. ActionItems quarantines the items that need no repair, then repairs the rest on a
 * background task, posting progress to the main thread. HandleGetView builds one cell per column
 * id, reusing views the table already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Util;
using Style;
using View;
using ViewController;
using Model.Boost;
using Engine.Mac;
using GUI.Mac;
using ixvaZo;

namespace Model.AV
{
    public class AVResultViewModel : BaseTypedListResultViewModel<AVResultListItem>
    {
        /// <summary>
        /// Called once for each result removed from the list, whether whitelisted or fixed; it may
        /// be null, so every call site checks it first.
        /// </summary>
        Action<ScanFileResult> ItemRemoved;
        public ContentButtonViewModel AllowButton;

        /// <summary>
        /// HandleGetView matches on these column identifiers, and LoadColumns also passes the last
        /// three through localization as header titles.
        /// </summary>
        const string ColCheck = "Check";
        const string ColLocation = "Location";
        const string ColThreat = "Threat";
        const string ColDetails = "Details";
  
        public AVResultViewModel (List<ScanFileResult> results, Action<ScanFileResult> itemRemoved, AVScanViewModel parentViewModel) : base(parentViewModel)
        {
            ItemRemoved = itemRemoved;

            // Results whose path is already whitelisted are dropped here, so previously allowed
            // files never show up in the table.
            results.ForEach(a => {
                if (!Engine.Mac.WhiteList.Instance.Items.Contains(a.FilePath))
                    StyledHelper.Data.Add(new AVResultListItem(a));
            });

            AllowButton = new ContentButtonViewModel {
                Title = GetText.L._("Allow"),
                BackgroundColor = Color.FromNSColor(ColorHelper.GREY_TEXT_COLOR),
                Clicked = () => {
                    WhitelistItems();
                }
            };
            Buttons.Add(AllowButton);
            
            // Runs after the list and AllowButton exist, so the selection-dependent state starts
            // from the initial rows.
            OnSelectionChange();
        }
        
        void WhitelistItems ()
        {
            // The checked rows are copied into a list first, so removing them from Data inside the
            // loop does not disturb the enumeration.
            var checkedItems = StyledHelper.Data.Where(a => a.Checked).ToList();

            foreach (var item in checkedItems) {
                // The Contains check keeps duplicate paths out of the whitelist.
                if (!Engine.Mac.WhiteList.Instance.Items.Contains(item.Item.FilePath))
                    Engine.Mac.WhiteList.Instance.Items.Add(item.Item.FilePath);

                StyledHelper.Data.Remove(item);
                if (ItemRemoved != null)
                    ItemRemoved(item.Item);
            }

            // The whitelist is saved once after the loop rather than once per item.
            Engine.Mac.WhiteList.SaveInstance();
            // The plural form is chosen by count: 1 gives "Whitelisted 1 item" and 3 gives
            // "Whitelisted 3 items".
            ProgressTitle = GetText.L._p("Whitelisted {0:N0} item", "Whitelisted {0:N0} items", checkedItems.Count, checkedItems.Count);
            // All checked rows have just been removed, so the main button falls back to its
            // empty-selection title.
            Button.Title = ButtonTitleEmpty;
        }


        public override void OnHidePaywall()
        {
            base.OnHidePaywall();
            // Puts the Allow button back into Buttons once the paywall is hidden.
            Buttons.Add (AllowButton);
        }

        public override void UpdateCheckedInfo(int checkedCount)
        {
            base.UpdateCheckedInfo(checkedCount);

            // AllowButton is only assigned partway through the constructor, so this guard covers
            // any call made before that point.
            if (AllowButton != null)
                AllowButton.Disabled = checkedCount == 0;
        }

        protected override void OnWillFixItems ()
        {
            base.OnWillFixItems();
            // Allow stays disabled while a fix runs, so rows being quarantined cannot be
            // whitelisted at the same time.
            AllowButton.Disabled = true;
        }

        public override string ButtonTitleDefault { get {
            return GetText.L._("Quarantine");
        } }

        public override string ButtonTitleEmpty {
            get { return GetText.L._("Select Threat(s)"); }
        }

        public override string ButtonTitleRunning {
            get { return GetText.L._("Quarantining"); }
        }

        public override PaywallViewModel PaywallVM => new PaywallViewModel {
            Title = GetText.L._("To remove threats you must upgrade"),
            Subtitle = GetText.L._("Your system status is still SERIOUS")
        };

        public override string ProgressTitleEmpty { get { return GetText.L._("No Threats Selected"); } }

        public override string ProgressTitleIdle {
            get { 
                // The count is taken on every read, so the title follows checkbox changes without
                // any cached state.
                var checkedCount = StyledHelper.Data.Count(a => a.Checked);
                return GetText.L._p("{0} Threat Selected", "{0} Threats Selected", checkedCount, checkedCount); }
        }

        public override string ProgressTitleRunning {
            get { return GetText.L._("Moving To Quarantine"); }
        }
        

        public async override Task<long> ActionItems(IEnumerable<AVResultListItem> items)
        {
            var listItems = items.Select(i => i.Item).ToList();
            // These two filters split the input by RepairRequired, so each item goes either to
            // repair or to quarantine, never both.
            var itemsToRepair = listItems.Where(a => a.RepairRequired).ToArray();
            var itemsToQuarantine = listItems.Where(a => !a.RepairRequired).ToArray();

            // This is the share of the bar given to quarantine. For example, 3 of 4 items to
            // quarantine gives 0.75, so quarantine progress from 0 to 1 maps to 0 to 0.75.
            var quarantineProgressFactor = (float)itemsToQuarantine.Length / listItems.Count;

            // Keeps the last scaled quarantine progress, so the repair loop continues the bar from
            // where quarantine stopped.
            float lastProgress = 0;
            var successfullyQuarantined = await Engine.Mac.Quarantine.Instance.QuarantineItems(progress => {
                // Progress callbacks are posted to the main thread, so ActionProgress is only
                // written there.
                InvokeOnMainThread(() => {
                    ActionProgress = lastProgress = progress * quarantineProgressFactor;
                });
            }, itemsToQuarantine);

            var successfullyRepaired = new List<ScanFileResult> ();
            // Repairs run one file at a time on a background task; successfullyRepaired is only
            // read after this await completes.
            await Task.Factory.StartNew(() => {
                for (int i = 0; i < itemsToRepair.Length; i++) {
                    // An item counts as repaired only when AttemptFileRepair returns true; failed
                    // items stay in the list.
                    if (Engine.Mac.Antivirus.Instance.AttemptFileRepair(itemsToRepair[i].FilePath)) {
                        successfullyRepaired.Add(itemsToRepair[i]);
                    }

                    // Counts the repair just done, so the bar is full after the last repair.
                    var newProgress = lastProgress + ((float)(i + 1) / listItems.Count);
                    // newProgress is declared inside the loop, so each queued update posts its own
                    // value rather than the final one.
                    InvokeOnMainThread(() => {
                        ActionProgress = newProgress;
                    });
                }
            });
            
            // This filters the original list items, which are the objects held in Data. Anything
            // neither quarantined nor repaired stays visible.
            var successfullyFixed = items.Where(a => successfullyQuarantined.Contains(a.Item) || successfullyRepaired.Contains(a.Item)).ToList();
            foreach (var item in successfullyFixed) {
                StyledHelper.Data.Remove(item);
                if (ItemRemoved != null)
                    ItemRemoved(item.Item);
            }


            // Returns the number of rows actually fixed, not the number attempted.
            return successfullyFixed.Count;
        }

        protected override void OnFixedItems()
        {
            base.OnFixedItems();

            Model.Menu.Instance.SafeSelect(ParentViewModel.SubMenuType, ParentViewModel.MenuType);
        }

        /// <summary>
        /// For each column id, asks the table for a reusable view with that identifier. A new cell
        /// is built, and given the Identifier so it can be reused later, only when none exists.
        /// Unknown ids return null.
        /// </summary>
        public override NSView HandleGetView(string columnId, AVResultListItem item, NSTableView tableView)
        {
            if (columnId == ColCheck) {
                var view = tableView.MakeView(columnId, this) as CheckCell;
                if (view == null) {
                    view = new CheckCell { Highlightable = false };
                    view.Identifier = columnId;
                    // The handler is attached only when the cell is created, so reused cells do
                    // not pile up duplicate handlers.
                    view.CheckBox.Activated += (sender, e) => {
                        OnSelectionChange();
                    };
                }
                view.BindItem(item);

                // The state is set on every bind, because a reused cell would otherwise keep the
                // previous row's checkbox state.
                view.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;

                return view;
            } else if (columnId == ColLocation) {
                var fileCell = tableView.MakeView(columnId, this) as SimpleIconCell;
                if (fileCell == null) {
                    fileCell = new SimpleIconCell { Highlightable = false };
                    fileCell.Identifier = columnId;
                }

                fileCell.BindItem(item);

                var filePath = item.Item.FilePath;
                // A null path is shown as a localized "N/A".
                fileCell.Title.StringValue = filePath ?? GetText.L._("N/A");
                fileCell.Icon.Image = NSImage.ImageNamed("av_icon_skull");

                return fileCell;
            } else if (columnId == ColThreat) {
                var cell = tableView.MakeView(columnId, this) as SimpleCell;
                if (cell == null) {
                    cell = new SimpleCell(false){ Highlightable = false };
                    cell.Identifier = columnId;
                }

                cell.BindItem(item);
                cell.Title.StringValue = item.Item.MalwareName ?? GetText.L._("Unknown");
                return cell;

            } else if (columnId == ColDetails) {
                var view = tableView.MakeView(columnId, this) as InfoButtonCell;
                if (view == null) {
                    view = new InfoButtonCell { Highlightable = false };
                    view.Identifier = columnId;

                    // The handler reads view.Item at click time instead of capturing item, because
                    // the cell is rebound to other rows as it is reused.
                    view.Button.Activated += (object sender, EventArgs e) => {
                        var resultItem = view.Item as AVResultListItem;
                        if (resultItem != null)
                            OnInfo(resultItem, view.Button);
                    };
                }

                view.BindItem(item);
                return view;
            }

            return null;
        }
        void OnInfo (AVResultListItem item, NSView source)
        {
            // The popup takes the malware name as its title and AdditionalInfo as its body text.
            var popup = PopupView.Create(item.Item.MalwareName, item.Item.AdditionalInfo, NSImage.ImageNamed("av_icon_skull"), GetText.L._("Got It"));
            popup.ShowFromView(source, MainWindowController.Instance.Window);
        }

        public override ColumnDef[] LoadColumns()
        {
            return new ColumnDef[] {
                new ColumnDef(string.Empty, ColCheck, 40, false),
                new ColumnDef(GetText.L._(ColLocation), ColLocation, 200, true),
                new ColumnDef(GetText.L._(ColThreat), ColThreat, 130, false),
                new ColumnDef(GetText.L._(ColDetails), ColDetails, 50, false),
            };
        }

        public override string ProgressTitleComplete(long processed)
        {
            return GetText.L._p("{0} Threat Successfully Moved to Quarantine", "{0} Threats Successfully Moved to Quarantine", processed, processed);
        }
    }

    public class AVResultListItem : BaseListItem
    {
        ScanFileResult item;
        public ScanFileResult Item
        {
            get { return item; }
            private set
            {
                // Assigning the same value raises no change notification; the setter is private,
                // so only the constructor sets Item.
                if (this.item == value)
                    return;

                this.item = value;
                OnPropertyChanged("Item");
            }
        }

        public AVResultListItem (ScanFileResult item)
        {          
            this.Item = item;
        }
    }
}
