/*
 * Presents installed applications as a checkable list and uninstalls the checked ones. The
 * constructor wraps each incoming item, and ProgressTitleIdle sums the checked rows' sizes.
 * ActionItems runs an UninstallCleaner on a worker task. As the cleaner reports each item, it
 * removes the row and calls the itemRemoved callback, while ActionProgress tracks the fraction
 * done. HandleGetView recycles the cells whose identifiers LoadColumns declares.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Utilizr.Logging;
using SystemToolsMac.Uninstall;
using System.IO;
using Model;
using Model.Boost;
using System.Collections.Generic;
using Util;
using SystemToolsMac;
using System.Linq;
using System.Collections.Concurrent;
using GetText;
using Engine.Mac;
using ViewController;
using AppKit;

namespace Model
{
	public class UninstallResultsViewModel: BoostPreviewResultViewModel<UninstallResultItem>
	{
		Action<IUninstallItem> ItemRemoved;

        public UninstallResultsViewModel (List<IUninstallItem> data, Action<IUninstallItem> itemRemoved, UninstallItemsViewModel parentViewModel) : base (parentViewModel)
		{

            ItemRemoved = itemRemoved;
            // The "as" cast leaves Item null for any entry that is not an UninstallItem.
            data.ForEach (a => StyledHelper.Data.Add (new UninstallResultItem { Item = a as UninstallItem}));

		    Title = L._("Uninstall Applications");
		    Subtitle = L._("Uninstall Applications that are slowing down your system");


		}

		public override string ButtonTitleDefault
		{
		    get
		    {
		        return L._("Uninstall");
		    }
		}

		public override string ButtonTitleRunning
		{
		    get
		    {
		        return L._("Uninstalling");
		    }
		}

		public override string ButtonTitleEmpty
		{
		    get
		    {
		        return L._("Select Application(s)");
		    }
		}

		public override string ProgressTitleEmpty
		{
		    get
		    {
		        return L._("No Applications Selected");
		    }
		}

		public override string ProgressTitleRunning
		{
		    get
		    {
		        return L._("Uninstalling Applications");
		    }
		}

		public override string ProgressTitleIdle
		{
		    get
		    {
                var items = StyledHelper.Data.Where (a => a.Checked);
                // Reading Bytes triggers the one-time directory walk for each checked row not yet
                // measured.
                var bytes = items.Sum (b => b.Bytes);
                return L._p ("{0} Application {1} Of Space", "{0} Applications {1} Of Space", items.Count (), items.Count(), bytes.ToBytesString ());
		    }
		}

        public override PaywallViewModel PaywallVM
        {
                get
                { 
                    return new PaywallViewModel { 
                        Title = L._ ("To uninstall programs you must upgrade"),
                        Subtitle = L._ ("Your system status is still SERIOUS"),
                    };  
                }
        }

        public override string ProgressTitleComplete (long processed)
        {
            return L._p ("{0} Application Uninstalled", "{0} Applications Uninstalled", processed, processed);
        }

        public override async Task<long> ActionItems (IEnumerable<UninstallResultItem> items)
		{
            // The whole clean runs on a worker task because that task blocks until the cleaner
            // reports completion.
            var count = await Task.Factory.StartNew (() =>
            { 
                // This is a lazy projection over items, so it is enumerated again at each use
                // below.
                var uninstallItems = items.Select (a => a.Item);
                foreach (var item in uninstallItems)
                {
                    // Every item is flagged for deletion before the cleaner receives the items.
                    item.DeletePending = true;
                }

				// Both files and directories are removed through DeleteAsRoot.
				var cleaner = new UninstallCleaner
                    (
                    file => FSExtensions.DeleteAsRoot (file),
                    dir => FSExtensions.DeleteAsRoot (dir)
                    );

				cleaner.SetResults (uninstallItems);
				// Progress events are marshalled to the main thread. There the reported item's row
				// is removed from the list and passed to the itemRemoved callback.
				cleaner.CleanerProgress += (sender, e) => InvokeOnMainThread (() => {
                    // Rows are matched by reference to the cleaner's item. An event whose item has
                    // no row only updates the progress.
                    var uninstallable = items.FirstOrDefault (a => a.Item == e.Item);
                    if (uninstallable != null)
                    {
                        StyledHelper.Data.Remove (uninstallable);
                        if (ItemRemoved != null)
                            ItemRemoved (uninstallable.Item);
                    }
					// ProcessingIndex is treated as zero-based, so index 1 of 4 gives (1 + 1) / 4
					// = 0.5.
					float progress = (e.ProcessingIndex + 1f) / (float)e.ProcessingTotal;
                    Log.Info ("progress: " + progress);
					ActionProgress = progress;
				});

                ManualResetEventSlim mre = new ManualResetEventSlim (false);
                // The completion handler is attached before starting, so a quick finish still
                // releases the wait below.
                cleaner.CleanerCompleted += (sender, e) => mre.Set ();
                cleaner.StartCleaningAsync ();
                // The worker thread blocks here until CleanerCompleted fires.
                mre.Wait ();

                // The result is the number of items handed to the cleaner, not a count of
                // successful removals.
                return uninstallItems.Count();
            });
            // This is set after the worker finishes, so the bar ends full whatever the last event
            // reported.
            ActionProgress = 1f;
            return count;
		}

		public override NSView HandleGetView(string columnId, UninstallResultItem item, NSTableView tableView)
		{
            if (columnId == "CheckCell")
            {
                var cell = tableView.MakeView (columnId, this) as View.CheckCell;
                if (cell == null)
                {
                    cell = new View.CheckCell { 
                        Identifier = columnId,
                    };
                    // The handler attached at creation reads cell.Item at click time, so recycled
                    // cells act on their current row.
                    cell.CheckBox.Activated += (e, a) => {
                        cell.Item.Checked = cell.CheckBox.State == NSCellStateValue.On;
                        OnSelectionChange ();
                    };
                }
                cell.BindItem (item);
                // The check state is set after binding because a recycled cell may still hold the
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
                }
                cell.BindItem(item);
                cell.Title.StringValue = item.Item.DisplayName;
                cell.Icon.Image = item.Icon;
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
                // The column shows "N/A" when no version string is found.
                cell.Title.StringValue = item.Version ?? L._ ("N/A");
                return cell;
            }

            // Unknown column identifiers get no view.
            return null;
		}

        public override ColumnDef[] LoadColumns()
        {
            return new [] { 
                new ColumnDef (string.Empty, "CheckCell", 40),
                new ColumnDef (L._ ("Application"), "SimpleIconCell", 200, true),
                new ColumnDef (L._ ("Version"), "SimpleCell", 140),
            };
        }

        public override PreviewInfo LoadPreview (UninstallResultItem item)
        {
            return new PreviewInfo
            {
                Title = new AttributedString (new AttributedSpan (item.Item.DisplayName + "  ", AttributedSpan.SpanStyle.Bold), new AttributedSpan (item.Size, AttributedSpan.SpanStyle.Normal)),
                Icon = item.Icon,
                Line1 = L._ ("Kind: Application"),
                Line2 = L._ ("Total Size: {0}", (item.Item.AppSize + item.Item.AssociatedFileSize).ToBytesString()),
                Line3 = L._ ("Version: {0}", item.Version),
                FooterTitle = L._ ("Path:"),
                Footer = item.Item.AppPath,
            };
		}
	}
}
