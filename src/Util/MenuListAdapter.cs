/*
 * Connects the menu NSTableView to the Model.Menu singleton. The nested data source counts rows as
 * the top-level items plus the sub-items of expanded ones. The nested delegate maps a row back to
 * an item or sub-item and asks the adapter for a configured cell. Cell clicks are forwarded as
 * ItemPicked, SubItemPicked and the double-click events, filtered while the view model reports a
 * scan, and the same scan flag switches off hover, pointing cursors and row selection for the
 * whole table.
 */
using System;
using AppKit;
using Foundation;
using System.Security.Cryptography.X509Certificates;
using Model;

using GetText;

namespace Util
{
	public class MenuListAdapter : NSObject
	{
		internal readonly MenuListAdapterDelegate Del;
		internal readonly MenuListAdapterDataSource Dat;

		readonly Model.SmartScanViewModel _vm;
		NSTableView Table;
		/// <summary>
		/// Convenience constructor that builds the default delegate and data source from the same
		/// view model.
		/// </summary>
		public MenuListAdapter (Model.SmartScanViewModel vm) : this (vm, new MenuListAdapterDelegate (vm), new MenuListAdapterDataSource ())
		{
		}

		public MenuListAdapter (Model.SmartScanViewModel vm, MenuListAdapterDelegate deleg, MenuListAdapterDataSource source)
		{
			this._vm = vm;
			// Table is read in this handler, so BindTable must have run before IsScanning changes.
			this._vm.PropertyChanged += (s, e) => {
				if(e.PropertyName == nameof(SmartScanViewModel.IsScanning)){
					var isScanning = vm.IsScanning;

					GUI.Mac.MenuCell.DisableMouseOver = isScanning;
					GUI.Mac.SubMenuCell.DisableMouseOver = isScanning;

					// The static cursors apply to every cell of each type, so during a scan all
					// rows show the not-allowed cursor.
					var cursor = (isScanning ? NSCursor.OperationNotAllowedCursor : NSCursor.PointingHandCursor); 
					GUI.Mac.SubMenuCell.Cursor = cursor;
					GUI.Mac.MenuCell.Cursor = cursor;

					// reset the cursors in the menu items
					var idx = Table.RowsInRect(Table.EnclosingScrollView.ContentView.VisibleRect());
					for (var i = idx.Location; i < idx.Location + idx.Length; ++i) {
						// makeIfNecessary is false, so only views that already exist are returned,
						// and null means the row has no view yet.
						var view = Table.GetView(0, i, false);
						if(view != null){
							var wnd = Table.Window;
							if(wnd != null){
								wnd.InvalidateCursorRectsForView(view);
							}
						}
					}
				}
			};
			Del = deleg;
			Dat = source;
			// These back-references let the delegate call GetCell on this adapter.
			Del.Controller = this;
			Dat.Controller = this;
		}

		public event EventHandler<MenuItem> ItemPicked;
		public event EventHandler<SubMenuItem> SubItemPicked;


		/// <summary>
		/// The rows start just after the item's index in Model.Menu.Instance.Items and span its
		/// sub-item count; for example, an item at index 2 with 3 sub-items covers rows 3 to 5.
		/// Nothing happens when SubItems is null.
		/// </summary>
		public void RemoveSubitems(NSTableView table, MenuItem item){
			if (item.SubItems != null) {
				NSIndexSet indexes = NSIndexSet.FromNSRange (new NSRange (Model.Menu.Instance.Items.IndexOf (item) + 1, item.SubItems.Count));
			    table.RemoveRows (indexes, NSTableViewAnimation.Fade);
			}
		}

		/// <summary>
		/// Uses the same range rule as RemoveSubitems.
		/// </summary>
		public void InsertSubitems(NSTableView table, MenuItem item){
			if (item.SubItems != null) {
				NSIndexSet indexes = NSIndexSet.FromNSRange (new NSRange (Model.Menu.Instance.Items.IndexOf (item) + 1, item.SubItems.Count));
				table.InsertRows (indexes, NSTableViewAnimation.Fade);
			}
		}

	    /// <summary>
	    /// Stores the table for the scan handler, attaches the delegate and data source, then
	    /// reloads so rows are built from the current menu.
	    /// </summary>
	    public void BindTable(NSTableView table) {
		    Table = table;
	        table.DataSource = Dat;
	        table.Delegate = Del;
	        table.ReloadData();
	    }

		public virtual GUI.Mac.MenuCell GetCell(NSTableView v, MenuItem item){
			// MakeView can hand back a reused view with this identifier, which is why handlers are
			// attached below only when the cell has none yet.
			var cell = v.MakeView ("MenuCell", this) as GUI.Mac.MenuCell;
			cell.Item = item as Model.MenuItem;
			if (!cell.HasClickHandler) {
				cell.CellClicked += (object sender, Model.MenuItem e) => {
					// The check uses the clicked cell's current item, not the one the handler was
					// first attached for.
					if(_vm.IsScanning && e.Type != MenuType.Dashboard){
						return;
					}
					if(ItemPicked != null){
						ItemPicked(this, e);
					}
				};
			}
			if (!cell.HasDoubleClickHandler) {
				cell.CellDoubleClicked += (object sender, Model.MenuItem e) => {
					if(_vm.IsScanning && e.Type != MenuType.Dashboard){
						return;
					}
					if(ItemDoubleClicked != null){
						ItemDoubleClicked(this, e);
					}
				};
			}
			return cell;
		}

		public virtual GUI.Mac.SubMenuCell GetCell(NSTableView v, SubMenuItem item){
			var cell = v.MakeView ("SubMenuCell", this) as GUI.Mac.SubMenuCell;
			cell.Item = item;
			if (!cell.HasClickHandler) {
				cell.CellClicked += (object sender, Model.SubMenuItem e) => {
					// Sub-item clicks are dropped entirely while scanning, with no type exception.
					if(_vm.IsScanning){
						return;
					}
					if(SubItemPicked != null){
						SubItemPicked(this, e);
					}
				};
			}
			if (!cell.HasDoubleClickHandler) {
				cell.CellDoubleClicked += (object sender, Model.SubMenuItem e) => {
					if(_vm.IsScanning){
						return;
					}
					if(SubItemDoubleClicked != null){
						SubItemDoubleClicked(this, e);
					}
				};
			}
			return cell;
		}

		public event EventHandler<MenuItem> ItemDoubleClicked;
		public event EventHandler<SubMenuItem> SubItemDoubleClicked;

	  public class MenuListAdapterDataSource : NSTableViewDataSource
	  {
		    internal MenuListAdapter Controller;

		    public override nint GetRowCount(NSTableView tableView)
		    {
			    // For example, four items with one expanded holding two sub-items gives 6 rows; a
			    // null sub-item list adds nothing.
			    var rowCount = Model.Menu.Instance.Items.Count;

				foreach (var item in Model.Menu.Instance.Items) {
					if (item.Expanded) {
						rowCount += item.SubItems?.Count ?? 0;
					}
				}

				return rowCount;
		    }

	  }

	  public class MenuListAdapterDelegate : NSTableViewDelegate
	  {
		    internal MenuListAdapter Controller;
		    readonly Model.SmartScanViewModel _vm;

			public MenuListAdapterDelegate(Model.SmartScanViewModel vm){
				_vm = vm;
			}

		    public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
		    {
				// Walks the menu in display order, counting each item and then, if it is expanded,
				// its sub-items, until the counter equals row. With item A expanded holding two
				// sub-items and item B after it, row 0 is A, rows 1 and 2 are A's sub-items and
				// row 3 is B.
				var i = 0;
				Model.MenuItem item = null;
				Model.SubMenuItem subItem = null;
				foreach(Model.MenuItem m in Model.Menu.Instance.Items){
					if(row == i){
						item = m;
						break;
					}
					++i;
					if(m.Expanded && m.SubItems != null){
						foreach(Model.SubMenuItem s in m.SubItems){
							if(row == i){
								subItem = s;
								// This break only leaves the inner loop, and the check below then
								// stops the outer one.
								break;
							}
							++i;
						}
					}

					if(subItem != null){
						break;
					}
				}

				if(item != null){
					return Controller.GetCell (tableView, item);
				}

				// Reached when the row is a sub-item.
				return Controller.GetCell (tableView, subItem);
		    }

			public override nfloat GetRowHeight(NSTableView tableView, nint row){
				// Every row, whether item or sub-item, is 35 points high.
				return 35;
			}

			public override bool SelectionShouldChange(NSTableView tableView){
				return !_vm.IsScanning;
			}

			public override bool ShouldSelectRow(NSTableView tableView, nint row){
				return !_vm.IsScanning;
			}

			public override bool ShouldSelectTableColumn(NSTableView tableView, NSTableColumn tableColumn){
				return !_vm.IsScanning;
			}

			/// <summary>
			/// While scanning, any proposed selection is replaced by a set holding only row 0.
			/// </summary>
			public override NSIndexSet GetSelectionIndexes(NSTableView tableView, NSIndexSet proposedSelectionIndexes){
				if(_vm.IsScanning){
					return new NSIndexSet(0);
				}
				return proposedSelectionIndexes;
			}
	  }
	}
}
