// Stand-in for the macOS AppKit framework (Xamarin.Mac binding): plain, keeps state, draws nothing.
// ReloadData asks the data source for the rows and the delegate for each row's cell views, by selector
// (the [Export] methods of the project's helpers, or the overrides of the protocol classes), as AppKit does.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public interface INSTableViewDelegate { }
	public interface INSTableViewDataSource { }
	public interface INSOutlineViewDelegate { }
	public interface INSOutlineViewDataSource { }

	public class NSTableViewDelegate : NSObject, INSTableViewDelegate
	{
		[Export ("tableView:viewForTableColumn:row:")]
		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
		[Export ("tableView:heightOfRow:")]
		public virtual nfloat GetRowHeight (NSTableView tableView, nint row) => tableView.RowHeight;
		[Export ("selectionShouldChangeInTableView:")]
		public virtual bool SelectionShouldChange (NSTableView tableView) => true;
		[Export ("tableView:shouldSelectRow:")]
		public virtual bool ShouldSelectRow (NSTableView tableView, nint row) => true;
		[Export ("tableView:shouldSelectTableColumn:")]
		public virtual bool ShouldSelectTableColumn (NSTableView tableView, NSTableColumn tableColumn) => true;
		[Export ("tableView:selectionIndexesForProposedSelection:")]
		public virtual NSIndexSet GetSelectionIndexes (NSTableView tableView, NSIndexSet proposedSelectionIndexes) => proposedSelectionIndexes;
	}

	public class NSTableViewDataSource : NSObject, INSTableViewDataSource
	{
		[Export ("numberOfRowsInTableView:")]
		public virtual nint GetRowCount (NSTableView tableView) => 0;
	}

	public class NSTableViewSource : NSObject, INSTableViewDelegate, INSTableViewDataSource
	{
		[Export ("numberOfRowsInTableView:")]
		public virtual nint GetRowCount (NSTableView tableView) => 0;
		[Export ("tableView:viewForTableColumn:row:")]
		public virtual NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, nint row) => null;
		[Export ("tableViewSelectionDidChange:")]
		public virtual void SelectionDidChange (NSNotification notification) { }
	}

	public class NSOutlineViewSource : NSObject, INSOutlineViewDelegate, INSOutlineViewDataSource
	{
		[Export ("outlineView:numberOfChildrenOfItem:")]
		public virtual nint GetChildrenCount (NSOutlineView outlineView, NSObject item) => 0;
		[Export ("outlineView:child:ofItem:")]
		public virtual NSObject GetChild (NSOutlineView outlineView, nint childIndex, NSObject item) => null;
		[Export ("outlineView:isItemExpandable:")]
		public virtual bool ItemExpandable (NSOutlineView outlineView, NSObject item) => false;
		[Export ("outlineView:viewForTableColumn:item:")]
		public virtual NSView GetView (NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) => null;
		[Export ("outlineViewSelectionDidChange:")]
		public virtual void SelectionDidChange (NSNotification notification) { }
	}

	public class NSTableColumn : NSObject
	{
		public NSTableColumn (string identifier) { Identifier = identifier; }

		public virtual string Identifier { get; set; }
		public virtual NSTableHeaderCell HeaderCell { get; set; } = new NSTableHeaderCell ();
		public virtual nfloat Width { get; set; } = 100;
		public virtual nfloat MinWidth { get; set; } = 10;
		public virtual nfloat MaxWidth { get; set; } = 1000000;
		public virtual NSTableColumnResizing ResizingMask { get; set; } = NSTableColumnResizing.Autoresizing;
	}

	public class NSTableHeaderView : NSView
	{
		public NSTableHeaderView () : base (new CGRect (0, 0, 0, 23)) { }
	}

	public class NSTableCellView : NSView
	{
		public NSTableCellView () { }
		public NSTableCellView (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSTableCellView (NSCoder coder) : base (coder) { }
		protected NSTableCellView (NSObjectFlag t) : base (t) { }
		protected internal NSTableCellView (IntPtr handle) : base (handle) { }
	}

	public class NSTableRowView : NSView
	{
		internal NSView [] Cells = new NSView [0];
		public virtual nint NumberOfColumns => Cells.Length;
		public virtual NSView ViewAtColumn (nint column) => column >= 0 && column < Cells.Length ? Cells [column] : null;
		public virtual bool Selected { get; set; }
	}

	public class NSTableView : NSControl
	{
		readonly List<NSTableColumn> columns = new List<NSTableColumn> ();
		readonly List<NSTableRowView> rows = new List<NSTableRowView> ();
		readonly SortedSet<nint> selected = new SortedSet<nint> ();

		public NSTableView () { }
		public NSTableView (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSTableView (NSCoder coder) : base (coder) { }
		protected NSTableView (NSObjectFlag t) : base (t) { }
		protected internal NSTableView (IntPtr handle) : base (handle) { }

		public virtual NSObject Delegate { get; set; }
		public virtual NSObject DataSource { get; set; }
		public virtual NSTableViewSource Source {
			get => Delegate as NSTableViewSource;
			set { Delegate = value; DataSource = value; }
		}

		public virtual NSTableHeaderView HeaderView { get; set; } = new NSTableHeaderView ();
		public virtual nfloat RowHeight { get; set; } = 17;
		public virtual NSColor BackgroundColor { get; set; } = NSColor.White;
		public virtual NSColor GridColor { get; set; } = NSColor.LightGray;
		public virtual NSTableViewGridStyle GridStyleMask { get; set; }
		public virtual NSTableViewSelectionHighlightStyle SelectionHighlightStyle { get; set; }
		public virtual NSTableViewColumnAutoresizingStyle ColumnAutoresizingStyle { get; set; }
		public virtual bool AllowsColumnResizing { get; set; } = true;
		public virtual bool AllowsColumnReordering { get; set; } = true;

		public virtual nint ColumnCount => columns.Count;
		public virtual NSTableColumn [] TableColumns () => columns.ToArray ();
		public virtual void AddColumn (NSTableColumn tableColumn) => columns.Add (tableColumn);
		public virtual void RemoveColumn (NSTableColumn tableColumn) => columns.Remove (tableColumn);

		public virtual nint RowCount => rows.Count;
		/// <summary>
		/// The lowest selected index is given here; AppKit gives the last row selected or added to
		/// the selection.
		/// </summary>
		public virtual nint SelectedRow => selected.Count == 0 ? -1 : selected.Min;
		public virtual NSIndexSet SelectedRows => NSIndexSet.FromArray (selected.Select (r => (int) r).ToArray ());

		// No nib holds cell views here: a [Register(identifier)] view class is loaded as its nib, else null.
		// A column added in code has no cell view in the nib, so its identifier gives null, as in AppKit.
		public virtual NSView MakeView (string identifier, NSObject owner) => columns.Any (c => c.Identifier == identifier) ? null : NibLoader.MakeView (identifier);

		public virtual NSView GetView (nint column, nint row, bool makeIfNecessary) => row >= 0 && row < rows.Count ? rows [(int) row].ViewAtColumn (column) : null;

		/// <summary>
		/// Every row is given whatever the rect; AppKit gives only the rows that intersect it.
		/// </summary>
		public virtual NSRange RowsInRect (CGRect rect) => new NSRange (0, rows.Count);

		internal static object Ask (NSObject target, string selector, params object [] args) => SelectorDispatch.Send (target, selector, args);

		internal virtual nint CountRows ()
		{
			var n = Ask (DataSource, "numberOfRowsInTableView:", this);
			return n == null ? 0 : (nint) n;
		}

		internal virtual NSView ViewFor (NSTableColumn column, nint row) => Ask (Delegate, "tableView:viewForTableColumn:row:", this, column, row) as NSView;

		internal virtual nfloat HeightOf (nint row) => Ask (Delegate, "tableView:heightOfRow:", this, row) is nfloat h ? h : RowHeight;

		public virtual void ReloadData ()
		{
			foreach (var r in rows)
				r.RemoveFromSuperview ();
			rows.Clear ();
			var count = CountRows ();
			nfloat y = 0;
			for (nint i = 0; i < count; i++) {
				var height = HeightOf (i);
				var row = new NSTableRowView { Frame = new CGRect (0, y, Frame.Width, height) };
				y += height;
				row.Cells = columns.Select (c => ViewFor (c, i)).ToArray ();
				foreach (var cell in row.Cells)
					if (cell != null)
						row.AddSubview (cell);
				row.Selected = selected.Contains (i);
				AddSubview (row);
				rows.Add (row);
			}
			for (var i = 0; i < rows.Count; i++)
				Ask (Delegate, "tableView:didAddRowView:forRow:", this, rows [i], (nint) i);
			if (selected.RemoveWhere (r => r >= rows.Count) > 0)
				SelectionChanged ();
		}

		/// <summary>
		/// Both rebuild every row through ReloadData and ignore the indexes; AppKit inserts or
		/// removes only the given rows without reloading the rest.
		/// </summary>
		public virtual void InsertRows (NSIndexSet indexes, NSTableViewAnimation withAnimation) => ReloadData ();
		public virtual void RemoveRows (NSIndexSet indexes, NSTableViewAnimation withAnimation) => ReloadData ();
		public virtual bool BeginEditing () => true;
		public virtual void EndEditing () { }
		public virtual void DrawBackground (CGRect clipRect) { }

		public virtual void SelectRow (nint row, bool byExtendingSelection) => SelectRows (new NSIndexSet ((nuint) (long) row), byExtendingSelection);

		// A selection made in code is kept and told to the delegate; it does not ask shouldSelectRow, as in AppKit.
		public virtual void SelectRows (NSIndexSet indexes, bool byExtendingSelection)
		{
			var next = new SortedSet<nint> (byExtendingSelection ? selected : Enumerable.Empty<nint> ());
			foreach (var i in indexes.ToArray ())
				next.Add ((nint) (long) i);
			if (next.SetEquals (selected))
				return;
			selected.Clear ();
			selected.UnionWith (next);
			for (var i = 0; i < rows.Count; i++)
				rows [i].Selected = selected.Contains (i);
			SelectionChanged ();
		}

		internal virtual string SelectionSelector => "tableViewSelectionDidChange:";

		void SelectionChanged () => Ask (Delegate, SelectionSelector, NSNotification.FromName ("NSTableViewSelectionDidChangeNotification", this));
	}

	public class NSOutlineView : NSTableView
	{
		readonly List<NSObject> items = new List<NSObject> ();

		public NSOutlineView () { }
		public NSOutlineView (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSOutlineView (NSCoder coder) : base (coder) { }
		protected NSOutlineView (NSObjectFlag t) : base (t) { }
		protected internal NSOutlineView (IntPtr handle) : base (handle) { }

		public new virtual NSOutlineViewSource Source {
			get => Delegate as NSOutlineViewSource;
			set { Delegate = value; DataSource = value; }
		}

		internal override string SelectionSelector => "outlineViewSelectionDidChange:";

		// Items start collapsed: the rows are the root's children.
		internal override nint CountRows ()
		{
			items.Clear ();
			var n = Ask (DataSource, "outlineView:numberOfChildrenOfItem:", this, null);
			for (nint i = 0; i < (n == null ? 0 : (nint) n); i++)
				items.Add (Ask (DataSource, "outlineView:child:ofItem:", this, i, null) as NSObject);
			return items.Count;
		}

		internal override NSView ViewFor (NSTableColumn column, nint row) => Ask (Delegate, "outlineView:viewForTableColumn:item:", this, column, ItemAtRow (row)) as NSView;

		/// <summary>
		/// The delegate is never asked for a height here; AppKit asks
		/// outlineView:heightOfRowByItem: when the delegate implements it.
		/// </summary>
		internal override nfloat HeightOf (nint row) => RowHeight;

		public virtual NSObject ItemAtRow (nint row) => row >= 0 && row < items.Count ? items [(int) row] : null;
	}

	public class NSClipView : NSView
	{
		NSView documentView;

		public NSClipView () { }
		public NSClipView (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSClipView (NSCoder coder) : base (coder) { }
		protected NSClipView (NSObjectFlag t) : base (t) { }
		protected internal NSClipView (IntPtr handle) : base (handle) { }

		public virtual NSView DocumentView {
			get => documentView;
			set {
				documentView?.RemoveFromSuperview ();
				documentView = value;
				if (value != null)
					AddSubview (value);
			}
		}
		public virtual NSColor BackgroundColor { get; set; }
		public virtual bool DrawsBackground { get; set; }
	}

	public class NSScroller : NSControl
	{
		public NSScroller () { }
		public NSScroller (CGRect frameRect) : base (frameRect) { }
		[Export ("initWithCoder:")]
		public NSScroller (NSCoder coder) : base (coder) { }
		protected NSScroller (NSObjectFlag t) : base (t) { }
		protected internal NSScroller (IntPtr handle) : base (handle) { }

		public virtual NSScrollerKnobStyle KnobStyle { get; set; }
		public virtual NSScrollerStyle ScrollerStyle { get; set; }
		public virtual CGRect RectForPart (NSScrollerPart partCode) => Bounds;
		public virtual void DrawKnob () { }
		public virtual void DrawKnobSlot (CGRect slotRect, bool highlight) { }
	}

	public class NSScrollView : NSView
	{
		NSClipView contentView;
		NSScroller vertical;

		public NSScrollView () { ContentView = new NSClipView (); }
		[Export ("initWithCoder:")]
		public NSScrollView (NSCoder coder) : base (coder) { ContentView = new NSClipView (); }
		protected NSScrollView (NSObjectFlag t) : base (t) { ContentView = new NSClipView (); }
		protected internal NSScrollView (IntPtr handle) : base (handle) { ContentView = new NSClipView (); }

		public virtual NSClipView ContentView {
			get => contentView;
			set {
				var doc = contentView?.DocumentView;
				contentView?.RemoveFromSuperview ();
				contentView = value;
				if (value != null) {
					AddSubview (value);
					if (doc != null && value.DocumentView == null)
						value.DocumentView = doc;
				}
			}
		}
		public virtual NSView DocumentView {
			get => contentView?.DocumentView;
			set => contentView.DocumentView = value;
		}
		public virtual NSScroller VerticalScroller {
			get => vertical ??= new NSScroller (new CGRect (0, 0, 15, 0));
			set => vertical = value;
		}
		public virtual bool DrawsBackground { get; set; } = true;
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSScrollerStyle ScrollerStyle { get; set; } = NSScrollerStyle.Overlay;
	}
}
