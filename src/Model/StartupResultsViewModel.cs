/*
 * Presents startup programs as a checkable list where ticking records a desired enabled state and
 * the action saves each pending change through LoginItems. The constructor wraps each incoming
 * item in a StartupResultItem. UpdateCheckedInfo sets the button and progress title from the count
 * of pending changes. HandleGetView builds and recycles the three table cells named in
 * LoadColumns. ActionItems writes the changes one by one and raises Title so that rows drop their
 * modified marker.
 */
using System;
using System.Threading.Tasks;
using SystemToolsNative;
using Utilizr.Logging;
using System.IO;
using SystemToolsMac.Uninstall;
using Model.Boost;
using System.Collections.Generic;
using Util;
using SystemToolsMac;
using System.Linq;
using GetText;
using Engine.Mac;
using Utilizr.Conversion;
using ViewController;
using Foundation;
using AppKit;
using Utilizr;
using Utilizr.Info;


namespace Model
{
	public class StartupResultsViewModel: BoostPreviewResultViewModel<StartupResultItem>
	{
		LoginItems LoginItems;
		Action<SystemToolsMac.StartupItems.StartupItemsItem> ItemRemoved;

		public StartupResultsViewModel (List<SystemToolsMac.StartupItems.StartupItemsItem> data, Action<SystemToolsMac.StartupItems.StartupItemsItem> itemRemoved, Model.Boost.StartupItemsViewModel parentViewModel) : base (parentViewModel)
		{
			// The login items helper is created and pointed at the app's data directory once,
			// before any save uses it.
			LoginItems = new LoginItems ();
			LoginItems.SetAppPath (AppInfo.DataDirectory);

            ItemRemoved = itemRemoved;
			// One row is added per item, in the order of the given list.
			data.ForEach (a => StyledHelper.Data.Add (new StartupResultItem { Item = a}));

    		Title = L._("Startup Programs");
    		Subtitle = L._("Disable startup programs to improve your system reboot time");

		}

        public override string ButtonTitleDefault
        {
            get
            {
                return L._("Save Changes");
            }
        }

        public override string ButtonTitleRunning
        {
            get
            {
                return L._("Saving Changes");
            }
        }

        public override string ButtonTitleEmpty
        {
            get
            {
                return L._("No Pending Changes");
            }
        }

        public override string ProgressTitleEmpty
        {
            get
            {
                return L._("No Changes Made");
            }
        }

        public override string ProgressTitleRunning
        {
            get
            {
                return L._("Updating Startup Programs");
            }
        }

        protected override IEnumerable<StartupResultItem> ItemsToFix()
        {
            // ToList fixes which rows are considered, but ChangesPending is still read each time
            // the result is enumerated, which is why ActionItems copies it again.
            return StyledHelper.Data.ToList ().Where (a => a.Item.ChangesPending);
        }

        public override string ProgressTitleIdle
        {
            get
            {
                // ItemsToFix is enumerated three times here: twice by Count and once by Sum. For
                // example, two pending rows of 1,000 and 3,000 bytes give a count of 2, which
                // selects the plural form, and 4,000 bytes formatted by ToBytesString.
                var items = ItemsToFix ();
                var bytes = items.Sum (b => b.Item.Size);
                return L._p ("{0} Application {1} Of Space", "{0} Applications {1} Of Space", items.Count (), items.Count (), bytes.ToBytesString ());
            }
        }
            
        public override string ProgressTitleComplete (long processed)
        {
            return L._p ("{0} Application Updated", "{0} Applications Updated", processed, processed);
        }

        public override void UpdateCheckedInfo (int checkedCount)
        {
            // The checkedCount argument is not used. The button follows pending changes, so
            // unticking an enabled item or ticking a disabled one both enable Save.
            var count = StyledHelper.Data.Count (a => a.Item.ChangesPending);
            if (count > 0)
            {
                ProgressTitle = ProgressTitleIdle;
                Button.Title = ButtonTitleDefault;
                Button.Disabled = false;
            } 
            else
            {
                Button.Title = ButtonTitleEmpty;
                Button.Disabled = true;
                ProgressTitle = ProgressTitleEmpty;
            }   
        }

        public override PaywallViewModel PaywallVM
        {
            get { 
                // A new paywall model is built on each read.
                return new PaywallViewModel {
                    Title = L._ ("To disable startup programs you must upgrade"),
                    Subtitle = L._ ("Your system status is still SERIOUS"),
                };  
            }
        }

        public override NSView HandleGetView(string columnId, StartupResultItem item, NSTableView tableView)
        {
            if (columnId == "CheckCell")
            {
                var cell = tableView.MakeView (columnId, this) as View.CheckCell;
                if (cell == null)
                {
                    cell = new View.CheckCell { 
                        Identifier = columnId,
                    };
                    // The handler is attached only when a cell is first created, and it reads
                    // cell.Item at click time, so a recycled cell acts on whatever row it is bound
                    // to now.
                    cell.CheckBox.Activated += (e, a) => {
                        cell.Item.Checked = cell.CheckBox.State == NSCellStateValue.On;
                        OnSelectionChange ();
                    };
                }
                cell.BindItem (item);
                // The check state is set after binding because a recycled cell may still show the
                // previous row's state.
                cell.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;
                return cell;                
            }

            if (columnId == "SimpleIconCell")
            {
                var cell = tableView.MakeView (columnId, this) as View.SimpleIconCell;
                if (cell == null)
                {
                    cell = new View.SimpleIconCell { Identifier = columnId, };
                    // Refreshing the title on any property change of the bound item lets the
                    // "(Modified)" suffix appear or disappear after a tick or a save.
                    cell.ItemPropertyChanged += (obj) => {
                        cell.Title.StringValue = ((StartupResultItem) cell.Item).Title;
                    };
                }
                cell.BindItem(item);
                cell.Title.StringValue = item.Title;
                cell.Icon.Image = item.Item.Icon;
                return cell;
            }

            if (columnId == "SimpleCell")
            {
                var cell = tableView.MakeView (columnId, this) as View.SimpleCell;
                if (cell == null)
                {
                    cell = new View.SimpleCell (false) { Identifier = columnId, };
                }
                cell.BindItem(item);
                // This column shows the formatted size.
                cell.Title.StringValue = item.Size;
                return cell;
            }

            // Column identifiers other than the three in LoadColumns get no view.
            return null;
        }

        public override ColumnDef[] LoadColumns()
        {
            // These identifiers must match the ones HandleGetView tests. The unnamed first column,
            // 40 wide, holds the checkbox.
            return new [] { new ColumnDef (string.Empty, "CheckCell", 40),
                new ColumnDef(L._ ("Application"), "SimpleIconCell", 200, true),
                new ColumnDef (L._ ("Size"), "SimpleCell", 120),
            };
        }

        public override PreviewInfo LoadPreview (StartupResultItem item)
        {
            // Line2 uses the N0 format, so a size of 1234567 shows as "1,234,567 bytes" under a
            // culture with comma grouping.
            return new PreviewInfo
            {
                Title = new AttributedString (new AttributedSpan (item.Item.DisplayName + "  ", AttributedSpan.SpanStyle.Bold), new AttributedSpan (item.Size, AttributedSpan.SpanStyle.Normal)),
                Icon = item.Item.Icon,
                Line1 = L._ ("Kind: Application"),
                Line2 = L._ ("Size: {0:N0} bytes", item.Item.Size),
                Line3 = L._ ("Version: {0}", item.Version),

            };
		}

        public override async Task<long> ActionItems (IEnumerable<StartupResultItem> items)
        {
            // The rows are taken once: saving clears ChangesPending, which the filter reads.
            items = items.ToList ();
            // Items are saved one at a time, each on a worker task. Changes already saved stay
            // in place if a later one throws.
            foreach (var item in items)
            {
                await Task.Factory.StartNew (() => {
                    // Disabling records the item with its path in the program's list, from which
                    // the scanner lists it as disabled, and removes it from the user's login items.
                    // Enabling adds it back to the login items.
                    if (!item.Item.IsActiveDesiredState)                    
                    {
                        LoginItems.SetAppPathToPlist (item.Item.DisplayName, item.Item.AppPath);
                        LoginItems.RemoveItem (item.Item.DisplayName);
                    }
                    else
                    {
                        LoginItems.AddItem (item.Item.DisplayName);
                    }
                    // The saved state is now the real one, so the change is no longer pending.
                    item.Item.IsActiveRealState = item.Item.IsActiveDesiredState;
                    // The title change is raised on the main thread because it updates table cells
                    // through the SimpleIconCell handler.
                    item.InvokeOnMainThread (() => item.OnPropertyChanged ("Title"));
                });

            }
            // This is the number of items passed in.
            return items.Count ();
        }
	}
}
