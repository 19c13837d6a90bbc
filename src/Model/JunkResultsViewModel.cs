/*
 * Shows the junk scan's results as one row per group, with a checkbox, name and icon, file count,
 * total size and an info button, and deletes the files of the checked groups. Every group starts
 * checked and marked for deletion. ActionItems flags each file, runs a JunkShredderCleaner on a
 * pool thread and blocks that thread until the cleaner completes. It then resets the groups on the
 * main thread and returns the bytes the cleaner last reported. OnFixedItems forwards to
 * ItemsModified so the parent scan view can refresh its count and badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Boost;
using ViewController;
using View;
using Engine.Mac;
using Util;
using AppKit;
using Utilizr.Conversion;
using Utilizr.Logging;
using SystemToolsMac;
using System.Threading.Tasks;
using GUI.Mac;

namespace Model
{
    public class JunkResultsViewModel : BaseTypedListResultViewModel<GroupedJunkShredderItem>
    {
        /// <summary>
        /// Raised with null arguments from OnFixedItems; ShredderViewModel subscribes to refresh
        /// its result count and badge.
        /// </summary>
        public EventHandler ItemsModified;

        #region Constants ------------------------------------------------------------

        /// <summary>
        /// These ids serve both as column ids in LoadColumns and as cell reuse identifiers in
        /// HandleGetView, so both places must use the same values.
        /// </summary>
        const string ColCheck = "ColCheck";
        const string ColGroup = "ColGroup";
        const string ColItems = "ColItems";
        const string ColTotalSize = "ColTotalSize";
        const string ColDetails = "ColDetails";

#endregion

        #region Constructors ------------------------------------------------------------

        public JunkResultsViewModel(List<GroupedJunkShredderItem> data, DiskCleaner.ShredderViewModel parentViewModel)
            : base(parentViewModel)
        {
            // Copies the group references into the list's data; the groups themselves stay shared
            // with the parent's result dictionary.
            data.ForEach(a => StyledHelper.Data.Add(a));

	        // OnSelectionChange runs after each group is checked, so when the loop ends the
	        // selection state reflects every group checked.
	        foreach(var item in StyledHelper.Data)
	        {
		        item.IsPendingDelete = true;
		        item.Checked = true;
		        OnSelectionChange();
	        }
			
			Title = GetText.L._("Junk");
            Subtitle = GetText.L._("Shred redundant files that clog up your hard drive");
        }

        #endregion

        public override string ButtonTitleDefault
        {
            get
            {
                return GetText.L._("Remove");
            }
        }

        public override string ButtonTitleRunning
        {
            get
            {
                return GetText.L._("Removing");
            }
        }

        public override string ButtonTitleEmpty
        {
            get
            {
                return GetText.L._("Select Group(s)");
            }
        }

        public override string ProgressTitleEmpty
        {
            get
            {
                return GetText.L._("No Groups Selected");
            }
        }

        public override string ProgressTitleRunning
        {
            get
            {
                return GetText.L._("Removing Files");
            }
        }

        public override string ProgressTitleIdle
        {
            get
            {
                // Sums only checked groups; with none checked the total is 0.
                var items = StyledHelper.Data.Where(a => a.Checked);
                var size = items.Sum(b => b.TotalSizeBytes);
                return GetText.L._("Potential Space Recovery {0}", size.ToBytesString());
            }
        }

        public override PaywallViewModel PaywallVM
        {
            get
            {
                // A new popup model is built each time the property is read.
                return new PaywallViewModel()
                {
                    Title = GetText.L._("To delete junk files you must upgrade"),
                    Subtitle = GetText.L._("Your system status is still SERIOUS")
                };
            }
        }

        public override string ProgressTitleComplete(long processed)
        {
            return GetText.L._("{0} Space Successfully Removed", processed.ToBytesString());
        }

        public async override Task<long> ActionItems(IEnumerable<GroupedJunkShredderItem> items)
        {
            // Flattened to single files so each can be flagged pending before cleaning starts; the
            // cleaner itself is given the groups.
            var itemsToClean = items.SelectMany(a => a.SubItems).ToList();

            // Runs on a pool thread because the body blocks on the reset event until cleaning
            // finishes.
            var bytesDeleted = await Task.Factory.StartNew<long>(() =>
            {
				foreach (var item in itemsToClean)
				{
                    item.DeletePending = true;
				}

	            long bytesDeletedInner = 0;
                JunkShredderCleaner cleaner = new JunkShredderCleaner(items);

                cleaner.CleanerProgress += (sender, e) =>
				{
                    // CleaningBytes replaces the previous value instead of adding to it, so the
                    // figure from the last progress event is what gets returned.
                    bytesDeletedInner = e.CleaningBytes;

                    InvokeUIRateLimited(() =>
					{
                        // Float division with +1 on the index: index 0 of 4 gives 0.25, and index
                        // 3 of 4 gives 1.0.
                        float pct = ((float)e.CleaningIndex + 1) / e.CleaningTotal;
						ActionProgress = pct;
					}, true);
				};

	            // Links the cleaner's completion callback to this task; without the wait, the task
	            // would return before cleaning ended, with a partial byte count.
	            var mre = new System.Threading.ManualResetEventSlim(false);
                cleaner.CleanerCompleted += (sender, e) =>
				{
                    mre.Set();
				};

                cleaner.StartCleaningAsync();
                
	            // Returns only after CleanerCompleted has been raised.
	            mre.Wait();

				return bytesDeletedInner;
            });

	        // Set to full after cleaning, whatever value the last progress event produced.
	        ActionProgress = 1;

		    // Runs on the main thread because bound cells observe these properties. These are the
		    // parent's group objects, so its ResultsCount counts whatever Clear leaves in
		    // SubItems.
		    InvokeOnMainThread(() =>
		    {
		        foreach (var item in items)
		        {
                    item.Clear();
			        item.IsPendingDelete = false;
			        item.Checked = false;
		        }
	        });

			return bytesDeleted;
        }
#region ViewCreation ------------------------------------------------------------

        /// <summary>
        /// Loads a view for the specified column and item.
        /// </summary>
        /// <param name="columnId">Column identifier.</param>
        /// <param name="item">Item.</param>
        /// <param name="tableView">Table view.</param>
        public override NSView HandleGetView(string columnId, GroupedJunkShredderItem item, NSTableView tableView)
        {
            #region Check ------------------------------------------------------------

            if (columnId == ColCheck)
            {
                // MakeView hands back a reusable cell for this identifier when one exists.
                // Handlers are attached only when a new cell is created, so reused cells do not
                // collect duplicate subscriptions.
                var view = tableView.MakeView(columnId, this) as CheckCell;

                if (view == null)
                {
                    view = new CheckCell()
                    {
                        Highlightable = false,
                    };

                    view.Identifier = columnId;
                    // The handler only calls OnSelectionChange; it does not set the item's Checked
                    // value.
                    view.CheckBox.Activated += (e, a) =>
                    {
                        Log.Info("CheckBox.Activated: ");
                        OnSelectionChange();
                    };
                }

                view.BindItem(item);
                // The checkbox state is set on every bind because a reused cell may still show
                // another group's state.
                view.CheckBox.State = item.Checked ? NSCellStateValue.On : NSCellStateValue.Off;
                return view;
            }
#endregion
#region Group ------------------------------------------------------------

            else if (columnId == ColGroup)
            {
                var view = tableView.MakeView(columnId, this) as SimpleIconCell;

                if (view == null)
                {
                    view = new SimpleIconCell()
                    {
                        Highlightable = false,
                    };

                    view.Identifier = columnId;
                }

                view.BindItem(item);
                // A null friendly name is shown as an empty title.
                view.Title.StringValue = item.Group.FriendlyName() ?? string.Empty;
                view.Icon.Image = NSImage.ImageNamed(item.Group.Icon());
                return view;
            }
#endregion
#region Items ------------------------------------------------------------

            else if (columnId == ColItems)
            {
                var view = tableView.MakeView(columnId, this) as SimpleCell;

                if (view == null)
                {
                    view = new SimpleCell(false)
                    {
                        Highlightable = false,
                    };

                    view.Identifier = columnId;

                    view.ItemPropertyChanged += s =>
                    {
                        // The handler reads the item bound now, not the one from cell creation,
                        // because a reused cell is rebound to another group.
                        if (s == "SubItems")
                        {
                            view.Title.StringValue = $"{((GroupedJunkShredderItem)view.Item).SubItems.Count:N0}";
                        }
                    };
                }

                view.BindItem(item);
                view.Title.StringValue = $"{item.SubItems.Count:N0}";
                return view;
            }
#endregion
#region Total size ------------------------------------------------------------

            else if (columnId == ColTotalSize)
            {
                var view = tableView.MakeView(columnId, this) as SimpleCell;

                if (view == null)
                {
                    view = new SimpleCell(false)
                    {
                        Highlightable = false,
                    };

                    view.Identifier = columnId;

                    view.ItemPropertyChanged += (s) =>
                    {
                        if (s == "TotalSize")
                        {
                            // The ?? binds looser than the call, so the fallback is 0 formatted by
                            // ToBytesString(0), used only when TotalSize is null.
                            view.Title.StringValue = ((GroupedJunkShredderItem)view.Item).TotalSize ?? 0L.ToBytesString(0);
                        }
                    };
                }

                view.BindItem(item);
	            view.Title.StringValue = item.TotalSize ?? 0L.ToBytesString(0);
                return view;
            }
#endregion

#region View ------------------------------------------------------------

            else if (columnId == ColDetails)
            {
                var view = tableView.MakeView(columnId, this) as InfoButtonCell;

                if (view == null)
                {
                    view = new InfoButtonCell()
                    {
                        Highlightable = false,
                    };

                    view.Identifier = columnId;

                    // view.Item is read at click time, so a reused cell opens info for the group
                    // it currently shows; items of any other type are ignored.
                    view.Button.Activated += (sender, e) =>
                    {
                        var grp = view.Item as GroupedJunkShredderItem;

                        if (grp != null)
                        {
                            OnGroupInfo(grp, view.Button);
                        }
                    };
                }

                view.BindItem(item);

                return view;
            }

#endregion
            // A column id that matches none of the constants gets no view.
            return null;
        }

        #endregion

        protected override void OnFixedItems()
        {
            base.OnFixedItems();
            // Raised after the base handling, with null event arguments.
            ItemsModified?.Invoke(this, null);
        }

        void OnGroupInfo(GroupedJunkShredderItem grp, NSView source)
        {
            string text = null;

            // Any group other than these three leaves text null for the popup body.
            switch (grp.Group)
            {
                case JunkShredderGroup.CachedFile:
                    text = GetText.L._("Files that are stored in a cache. These files can usually be replaced by the application that uses them when required.");
                    break;
                case JunkShredderGroup.LogFile:
                    text = GetText.L._("Files that applications use to store log messages for diagnostic purposes. They are not usually required.");
                    break;
                case JunkShredderGroup.TrashFile:
                    text = GetText.L._("Previously deleted files that are now located in System Trash.");
                    break;
            }

            var pop = PopupView.Create(grp.GroupTitle, text, grp.Icon, GetText.L._("Got It"));
            pop.ShowFromView(source, GUI.Mac.MainWindowController.Instance.Window);
        }

        public override ColumnDef[] LoadColumns()
        {
            // Each column id here must match a branch in HandleGetView, or its cells come back
            // null.
            return new ColumnDef[] {
                new ColumnDef(string.Empty, ColCheck, 40f, false),
                new ColumnDef(GetText.L._("Group"), ColGroup, 200f, true),
                new ColumnDef(GetText.L._("Items"), ColItems, 100f, false),
                new ColumnDef(GetText.L._("Total Size"), ColTotalSize, 100f, false),
                new ColumnDef(GetText.L._("Details"), ColDetails, 60f, false),
            };
        }
    }
}
