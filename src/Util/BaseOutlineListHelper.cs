/*
 * Sets up an NSOutlineView as a fixed-layout list. Bind makes this object its delegate and data
 * source, drops every column after the first, turns column 0 into a narrow expand column, appends
 * one column per ColumnDef, then reloads.
 */
using System;

using AppKit;
using Foundation;
using CoreGraphics;
using Utilizr;
using View;

namespace Util
{
	public class BaseOutlineListHelper : NSObject, INSOutlineViewDataSource, INSOutlineViewDelegate, IListHelper
	{
		protected NSOutlineView OutlineView;
		public const float HeaderHeight = 36;
		protected const string ExpandColumnId = "expand";

		public BaseOutlineListHelper ()
		{
		}

		public virtual void Bind (NSTableView table, bool drawHeaderTopLine, params ColumnDef[] columns)
		{
			// Any other table type gives null here, and Bind throws ArgumentException before
			// changing anything.
			OutlineView = table as NSOutlineView;

			if (OutlineView == null)
				throw new ArgumentException ("table parameter must be of type NSOutlineView, and non-null");
			
			OutlineView.Delegate = this;
			OutlineView.DataSource = this;

			OutlineView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
			OutlineView.ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform;
			OutlineView.AllowsColumnResizing = false;
			OutlineView.AllowsColumnReordering = false;
			OutlineView.RowHeight = 45;

			var headerFrame = OutlineView.HeaderView.Frame;
			headerFrame.Height = HeaderHeight;
			OutlineView.HeaderView.Frame = headerFrame;

			// Removes columns from the end so the remaining indexes stay valid; a table with only
			// column 0 skips the loop.
			while (OutlineView.ColumnCount > 1)
			{
				OutlineView.RemoveColumn (OutlineView.TableColumns () [OutlineView.ColumnCount - 1]);
			}

			//expand column
			var expandColumn = OutlineView.TableColumns () [0] as NSTableColumn;
			expandColumn.HeaderCell = new SimpleHeaderCell ()
			{
				Title = string.Empty, 
				DrawTopLine = drawHeaderTopLine,
				FillColor = NSColor.White
			};
			// Column 0 is kept rather than recreated, and it is tagged so it can be told apart
			// from the data columns.
			expandColumn.Identifier = ExpandColumnId;
			expandColumn.ResizingMask = NSTableColumnResizing.None;
			expandColumn.Width = 30;
			expandColumn.MaxWidth = 30;

			foreach (var colDef in columns)
			{
				var col = new NSTableColumn (colDef.Id);
				table.AddColumn (col);

				col.HeaderCell = new SimpleHeaderCell ()
				{
					Title = colDef.Title,
					DrawTopLine = drawHeaderTopLine,
					FillColor = colDef.HeaderBackgroundColor ?? NSColor.White
				};
				// MinWidth equals Width, so no column shrinks below its defined size; for example,
				// width 120 without Fill is pinned at exactly 120, while a Fill column can only
				// grow.
				col.Width = colDef.Width;
				col.MinWidth = colDef.Width;

				if (colDef.Fill == true)
				{
					col.ResizingMask = NSTableColumnResizing.Autoresizing;
					col.MaxWidth = float.MaxValue;
				}
				else
				{
					col.MaxWidth = colDef.Width;
					col.ResizingMask = NSTableColumnResizing.None;
				}
			}

			OutlineView.ReloadData ();
		}
	}
}
