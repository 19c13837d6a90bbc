/*
 * Hosts a table that lists ResultSummaryItem rows in four columns: category, result, severity bar
 * and action button. After the nib loads, Initialize styles the views and builds a
 * StyledListHelper whose factory makes or reuses one cell per column id. SetViewModel fills the
 * helper from the model's sorted list and rebuilds it on every collection change, so Initialize
 * must have run first.
 */
using System;

using AppKit;
using Foundation;
using Util;

namespace ViewController
{
	[Foundation.Register ("SeverityTableViewController")]
	public class SeverityTableViewController : NSViewController, Util.IViewControllerDisplayer
	{
		Util.StyledListHelper<Model.Boost.ResultSummaryItem> ListHelper;

		#region Constructors

		// Called when created from unmanaged code
		public SeverityTableViewController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SeverityTableViewController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public SeverityTableViewController () : base ("SeverityTableView", NSBundle.MainBundle)
		{
		}
		
		// Shared initialization code
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib();
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
			View.WantsLayer = true;

			// One parsed color serves both the root layer and the column headers; the table itself
			// is clear so the root color shows through.
			var backgroundColor = Style.Color.ParseHex("#ecebeb");
			View.Layer.BackgroundColor = backgroundColor.ToCGColor();

			TableView.Layer.BackgroundColor = NSColor.Clear.CGColor;
			var backgroundNSColor = backgroundColor.ToNSColor();
			TableView.BackgroundColor = NSColor.Clear;
			TableView.GridColor = Util.ColorHelper.DIVIDER_COLOR;
			TableView.GridStyleMask = NSTableViewGridStyle.SolidHorizontalLine;
			// These ids must match the branches of the cell factory below; only the Severity
			// column has Fill set, so it takes any extra width beyond its 250 points.
			Util.ColumnDef[] columns = new Util.ColumnDef[] {
				new Util.ColumnDef(GetText.L._("Category"), "CategorySimpleCell", 120, false){HeaderBackgroundColor = backgroundNSColor},
				new Util.ColumnDef(GetText.L._("Results"), "ResultsSimpleCell", 110, false){HeaderBackgroundColor = backgroundNSColor},
				new Util.ColumnDef(GetText.L._("Severity"), "SeverityCell", 250, true){HeaderBackgroundColor = backgroundNSColor},
				new Util.ColumnDef(GetText.L._("Action"), "ButtonCell", 100, false){HeaderBackgroundColor = backgroundNSColor}
			};
			ListHelper = new Util.StyledListHelper<Model.Boost.ResultSummaryItem>((columnId, item, tableView) => {
				if(columnId == "CategorySimpleCell"){
					var view = tableView.MakeView(columnId, this) as View.SimpleCell;
					// MakeView returns null when no reusable cell with this id exists; the new
					// cell gets the id so later calls can reuse it.
					if(view == null)
					{
						view = new View.SimpleCell(false){ WantsLayer = true};
						view.Layer.BackgroundColor = TableView.Layer.BackgroundColor;
						view.Identifier = columnId;
						view.Highlightable = false;
						view.Title.Font = NSFont.SystemFontOfSize(11.5f);
					}

					// Binding and content are set on every call, because a reused cell may still
					// show another row.
					view.BindItem(item);
					view.Title.StringValue = item.Title;
					return view;
				}
				else if(columnId == "ResultsSimpleCell"){
					var view = tableView.MakeView(columnId, this) as View.SimpleCell;
					if(view == null)
					{
						view = new View.SimpleCell(false){ WantsLayer = true};
						view.Layer.BackgroundColor = TableView.Layer.BackgroundColor;
						view.Highlightable = false;
						view.Identifier = columnId;
						view.Title.Font = NSFont.SystemFontOfSize(11.5f);
						view.Title.TextColor = Util.ColorHelper.RED_COLOR;
					}

					view.BindItem(item);
					view.Title.AttributedStringValue = item.Result.ToAttributedString(view.Title.Font, view.Title.Alignment);
					return view;
				}
				else if(columnId == "SeverityCell"){
					var view = tableView.MakeView(columnId, this) as View.SeverityCell;
					if(view == null)
					{
						view = new View.SeverityCell(){WantsLayer = true};
						view.Layer.BackgroundColor = TableView.Layer.BackgroundColor;
						view.Identifier = columnId;
					}

					view.BindItem(item);
					view.Bar.Percent = (float)item.Severity;
					return view;

				}
				else if(columnId == "ButtonCell"){
					var view = tableView.MakeView(columnId, this) as View.ButtonCell;
					if(view == null)
					{
						view = new View.ButtonCell(){WantsLayer = true};
						view.Layer.BackgroundColor = TableView.Layer.BackgroundColor;
						view.Identifier = columnId;
						// Attached once, when the cell is created; it reads view.Item at click
						// time, so a reused cell runs the Click of the row it currently shows.
						view.Button.Activated += (sender, e) => {
							if(view.Item is Model.Boost.ResultSummaryItem)
								(view.Item as Model.Boost.ResultSummaryItem).Click?.Invoke();
						};
					}

					view.BindItem(item);
					view.Button.Title = item.ActionTitle;
					return view;
				}
				// Column ids other than the four above get no view.
				return null;
			});
			ListHelper.Bind(TableView, false, columns);
			// Assigned after Bind so it overrides any row height that Bind sets.
			TableView.RowHeight = 47;
		}

		public void PrepareLayout()
		{
		}
		
		public void PrepareToRemoveLayout()
		{
		}
		#endregion

		#region Properties
		[Outlet]
		public NSTableView TableView { get; set; }

		public new SeverityTableView View {
			get {
				return (SeverityTableView)base.View;
			}
		}
		#endregion

		#region Methods

		public void SetViewModel(SeverityTableViewModel model)
		{
			// Any change, even a single add, clears and refills the whole list so the rows stay in
			// GetSorted order.
			model.Data.CollectionChanged += delegate {
				ListHelper.Data.Clear();
				foreach(var item in model.GetSorted())
					ListHelper.Data.Add(item);
			};
			foreach(var item in model.GetSorted())
				ListHelper.Data.Add(item);
		}
		#endregion
	}
}
