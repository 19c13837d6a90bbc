/*
 * Sets up AppKit table views from column definitions and supplies their rows. ColumnDef holds a
 * header title, an identifier and a width. BaseListHelper.Bind makes the helper the table's
 * delegate and data source, replaces the table's columns with one per ColumnDef, and reloads.
 * StyledListHelper adds an observable Data collection that drives the row count, passes each
 * cell's view creation to a caller-supplied delegate, and copies the table's selection into each
 * item's Highlighted flag.
 */
using System;
using Foundation;
using Engine.Mac;
using AppKit;
using View;
using CoreGraphics;
namespace Util {
	public class ColumnDef {
		public ColumnDef(string title, string id, float width, bool fill = false) {
			Title = title;
			Id = id;
			Fill = fill;
			Width = width;
		}

		public NSColor HeaderBackgroundColor { get; set; }
		public string Title { get; private set; }
		public string Id { get; private set; }
		public bool Fill { get; private set; }
		public float Width { get; private set; }
	}

	public class BaseListHelper : NSObject, INSTableViewDelegate, INSTableViewDataSource, IListHelper {
		protected NSTableView TableView;
		public const float HeaderHeight = 36f;
		public BaseListHelper() {
		}

		public void ReloadData() {
			if (TableView == null) return;

			TableView.ReloadData();
		}

		public virtual void Bind(NSTableView table, bool drawHeaderTopLine, params  ColumnDef[] columns) {
			TableView = table;
			TableView.Delegate = this;
			TableView.DataSource = this;
			TableView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			TableView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Sequential;

			var bounds = TableView.HeaderView.Frame;
			bounds.Height = HeaderHeight;
			TableView.HeaderView.Frame = bounds;

			// Removes columns left over from the nib or from an earlier Bind, always taking index
			// 0, so that only the given definitions remain.
			while (TableView.ColumnCount > 0) {
				TableView.RemoveColumn (TableView.TableColumns () [0]);
			}

			foreach (var colDef in columns) {
				var col = new NSTableColumn (colDef.Id);
				table.AddColumn (col);
				col.HeaderCell = new SimpleHeaderCell {
					Title = colDef.Title,
					DrawTopLine = drawHeaderTopLine,
					FillColor = colDef.HeaderBackgroundColor ?? NSColor.White
				};
				col.Width = colDef.Width;
				// MinWidth equals Width, so a column never shrinks below its defined size. Fixed
				// columns also cap MaxWidth at that size, so only Fill columns can grow.
				col.MinWidth = colDef.Width;
				if (colDef.Fill) {
					col.ResizingMask = NSTableColumnResizing.Autoresizing;
					col.MaxWidth = float.MaxValue;
				} else {
					col.MaxWidth = colDef.Width;
					col.ResizingMask = NSTableColumnResizing.None;
				}
			}

			TableView.ReloadData();
		}
	}

	public class StyledListHelper<T> : BaseListHelper where T: BaseListItem {
		public delegate NSView GetView(string columnId, T item, NSTableView tableView);

		private readonly GetView _viewGetter;

		public event EventHandler<T> HighlightChanged;

		public StyledListHelper(GetView gv) {
			_viewGetter = gv;
			Data = new System.Collections.ObjectModel.ObservableCollection<T>();
			Data.CollectionChanged += (sender, e) => {
				if (TableView == null) return;

				TableView.ReloadData();

				// Selects row 0 only when items were added, none were removed, and the added items
				// make up the whole collection. Adding the first item to an empty list (1 new,
				// Count 1) selects it, but adding a second item (1 new, Count 2) does not.
				if (e.OldItems == null && e.NewItems != null && e.NewItems.Count == Data.Count && Data.Count > 0) {
					if (TableView == null) return;
					TableView.SelectRow (0, false);
				}
			};
		}

		public System.Collections.ObjectModel.ObservableCollection<T> Data { get; private set; }
		public override void Bind(NSTableView table, bool drawHeaderTopLine, params ColumnDef[] columns) {
			base.Bind (table, drawHeaderTopLine, columns);

			if (Data.Count > 0) {
				table.SelectRow (0, false);
			}
		}

		[Export("numberOfRowsInTableView:")]
		public nint GetRowCount(NSTableView tableView) {
			return Data.Count;
		}

		[Export("tableView:viewForTableColumn:row:")]
		public NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row) {
			var item = Data[(int)row];
			return _viewGetter (tableColumn.Identifier, item, tableView);
		}

		[Export("tableViewSelectionDidChange:")]
		public void SelectionDidChange(NSNotification notification) {
			for (int i = 0; i < Data.Count; i++) {
				var item = Data[i];
				// Every item is rewritten, so only the selected row stays highlighted.
				// HighlightChanged fires once, for that row's item.
				item.Highlighted = TableView.SelectedRow == i;
				if (item.Highlighted && HighlightChanged != null) {
					HighlightChanged (this, item);
				}
			}
		}
	}
}
