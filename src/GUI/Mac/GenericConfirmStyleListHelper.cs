/*
 * Sizes and lays out the rows of a table whose data is a list of generic confirm items. Each row's
 * height comes from wrapping the item's description to the table width, less room for the
 * scroller. Each added row's column views are constrained to fill their row. Both methods are
 * exported as table delegate selectors, so AppKit calls them directly.
 */
using System;
using AppKit;
using Foundation;
using Extensions;
using Model;
using Utilizr.Logging;

namespace GUI.Mac
{
    public class GenericConfirmStyleListHelper<T> : Util.StyledListHelper<GenericConfirmListItem<T>>
        where T : Engine.Mac.BaseListItem
    {
        /// <summary>
        /// Extra points added below the measured text height of every row.
        /// </summary>
        const int _rowHeightPadding = 4;
        public GenericConfirmStyleListHelper (GetView gv) : base (gv)
        {

        }
            
        [Export ("tableView:heightOfRow:")]
        public nfloat GetRowHeight(NSTableView tableView, nint row)
        {
            // Goes up two levels from the table, to the clip view and then the scroll view; if
            // either is missing, scroller ends up null.
            var scroller = ((tableView.Superview?.Superview as NSScrollView)?.VerticalScroller);
            // Reserves three scroller widths, or 45 points when there is no scroller; a 15-point
            // scroller also reserves 45.
            nfloat scrollerWidth = scroller != null ? scroller.Frame.Width * 3 : 45;

            var item = Data [(int)row];
            var cell = new NSTextFieldCell (item.ItemDescription);
            cell.UsesSingleLineMode = false;
            cell.LineBreakMode = NSLineBreakMode.ByWordWrapping;
            // The height is left unbounded so the cell reports the full wrapped height at that
            // width.
            var boundingSize = new CoreGraphics.CGRect(0, 0, tableView.Bounds.Width - scrollerWidth, nfloat.MaxValue);
            var size = cell.CellSizeForBounds(boundingSize);

            return size.Height + _rowHeightPadding;
        }

        [Export ("tableView:didAddRowView:forRow:")]
        public void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
        {
            for (nint i = 0; i < rowView.NumberOfColumns; i++) {
                var view = rowView.ViewAtColumn (i);
                view.BuildConstraint ().FillParentAndBuild ();
            }
        }
    }
}
