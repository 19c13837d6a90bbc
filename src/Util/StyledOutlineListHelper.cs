/*
 * Serves as an NSOutlineView data source and delegate for a two-level tree, with groups of type G
 * in Data at the root and each group's SubItems beneath it. The exported selector methods answer
 * child counts, children, expandability and cell views, and hand view creation to the two getter
 * callbacks given at construction. Changes to Data or to any group's SubItems reload the outline,
 * and a selection change marks only the selected item as highlighted and raises HighlightChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using AppKit;
using Engine.Mac;
using Foundation;
using System.Collections.Specialized;

namespace Util
{
	public class StyledOutlineListHelper<G, T> : BaseOutlineListHelper where T: BaseListItem where G: Model.Base.BaseOutlineItem<T>
	{
		public delegate NSView GetCellView(string columnId, G item, NSOutlineView tableView);
		public delegate NSView GetCellChildView(string columnId, T item, NSOutlineView tableView);
		GetCellView ViewGetter;
		GetCellChildView ChildViewGetter;

		public StyledOutlineListHelper(GetCellView gv, GetCellChildView cv)
		{
			ViewGetter = gv;
			ChildViewGetter = cv;

			Data = new ObservableCollection<G>();
			Data.CollectionChanged += CollectionChanged;
		}


		public event EventHandler<BaseListItem> HighlightChanged;

		/// <summary>
		/// Each added group is subscribed so that a later SubItems change triggers a reload;
		/// removed groups are unsubscribed.
		/// </summary>
		void CollectionChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null) {
				foreach (BaseListItem item in e.NewItems) {
					(item as G).PropertyChanged += Item_SubItemsChanged;
				}
			}

			if (e.OldItems != null) {
				foreach (BaseListItem item in e.OldItems) {
					(item as G).PropertyChanged -= Item_SubItemsChanged;
				}
			}
			if (OutlineView != null) {
				OutlineView.ReloadData ();
			}

			// Row 0 is selected only when an add left Data holding exactly the new items; adding
			// the first item to an empty Data gives 1 == 1, but adding a second gives 1 != 2.
			if (e.OldItems == null && e.NewItems != null && e.NewItems.Count == Data.Count && Data.Count > 0) {
				if (OutlineView != null) {
					OutlineView.SelectRow (0, false);
				}
			}
		}

		public ObservableCollection<G> Data {
			get;
			private set;
		}

		public override void Bind (NSTableView table, bool drawHeaderTopLine, params ColumnDef[] columns)
		{
			base.Bind (table, drawHeaderTopLine, columns);
			if (Data.Count > 0) {
				table.SelectRow (0, false);
			}
		}

		void Item_SubItemsChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SubItems") {
				if (OutlineView != null) {
					OutlineView.ReloadData ();
				}
			}
		}

		[Export("outlineView:numberOfChildrenOfItem:")]
		public nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
		{
			// A null item is the outline's root, whose children are the groups in Data.
			if (item == null) {
				return Data.Count;
			}

			var outItem = item as G;
			if (outItem != null) {
				return outItem.SubItems.Count;
			}
			return 0;
		}

		[Export("outlineView:child:ofItem:")]
		public NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
		{
			if (item == null) {
				return Data[(int)childIndex];
			}
			else {
				return (item as Model.Base.BaseOutlineItem<T>).SubItems[(int)childIndex];
			}
		}

		[Export("outlineView:viewForTableColumn:item:")]
		public NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			// The expand column gets no cell view.
			if (tableColumn.Identifier == StyledOutlineListHelper<G, T>.ExpandColumnId) {
				return null;
			}

			if (item is G) {
				return ViewGetter (tableColumn?.Identifier, item as G, outlineView);
			} else {
				return ChildViewGetter (tableColumn?.Identifier, item as T, outlineView);
			}
		}

		[Export("outlineView:isItemExpandable:")]
		public bool ItemExpandable(NSOutlineView outlineView, NSObject item)
		{
			if (item is G) {
				return true;
			}
			return false;
		}

		[Export("outlineViewSelectionDidChange:")]
		public void SelectionDidChange (Foundation.NSNotification notification)
		{
			// Each group and child is highlighted only when it is the selected item, so a null
			// selection clears every highlight and raises no event.
			var selectedItem = OutlineView.ItemAtRow (OutlineView.SelectedRow) as BaseListItem;
			for (var i = 0; i < Data.Count; i++) {
				var item = Data [i];
				item.Highlighted = item == selectedItem;
				foreach (var subItem in item.SubItems) {
					subItem.Highlighted = subItem == selectedItem;
				}
			}
			if (selectedItem != null) {
				if (HighlightChanged != null) {
					HighlightChanged (this, selectedItem);
				}
			}
		}
	}
}
