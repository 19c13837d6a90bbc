/*
 * Holds what a confirmation list dialog shows: title, message, button view models and a single
 * Files column whose rows come from the supplied items. The constructor copies the items into the
 * list helper's Data in the order given. It gives the helper HandleGetView, which builds or reuses
 * a SimpleCell for each row and renders the item's description, coloured when the item sets a
 * foreground colour.
 */
#region

using System;
using System.Collections.Generic;
using Util;
using AppKit;
using Engine.Mac;
using Model;
using View;
using Style;
using GetText;

#endregion

namespace GUI.Mac
{
	public class GenericConfirmListViewModel<T> : ViewModel where T : BaseListItem
	{
        public GenericConfirmListViewModel(string title, string message, List<GenericConfirmListItem<T>> items, params ContentButtonViewModel[] buttons)
        {
            Title = title;
            Message = message;
            _filesColumn = new ColumnDef(L._("Files"), "col-files", 300, true);            
            Buttons = buttons;
            ListHelper = new GenericConfirmStyleListHelper<T>(HandleGetView);
            // items must not be null, since ForEach is called on it; an empty list adds nothing.
            items.ForEach(p => ListHelper.Data.Add(p));
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value))
                    return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (string.Equals(_message, value))
                    return;

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public ContentButtonViewModel[] Buttons
        {
            get { return _buttons; }
            private set
            {
                if (Equals(_buttons, value))
                    return;

                _buttons = value;
                OnPropertyChanged(nameof(Buttons));
            }
        }

        public GenericConfirmStyleListHelper<T> ListHelper
        {
            get { return _listHelper; }
            private set
            {
                if (Equals(_listHelper, value))
                    return;

                _listHelper = value;
                OnPropertyChanged(nameof(ListHelper));
            }
        }

        public ColumnDef[] ColumnDefinitions
        {
            get
            {
                // Returns a new one-element array on every read, so replacing an element of the
                // returned array does not affect later reads.
                return new[] { _filesColumn };
            }
        }

        /// <summary>
        /// Cell factory the list helper calls per column and row; any column other than Files gets
        /// null.
        /// </summary>
        private NSView HandleGetView(string columnId, GenericConfirmListItem<T> item, NSTableView tableView)
        {
            if (columnId == _filesColumn.Id)
            {
                // MakeView recycles a cell registered under the column id; a fresh cell gets that
                // id as its Identifier so later calls can reuse it.
                var cell = tableView.MakeView(columnId, this) as SimpleCell;
                if (cell == null)
                {
                    cell = new SimpleCell(false);
                    cell.Identifier = columnId;
                    cell.AllowHighlight = false;
                    cell.LineBreakMode = NSLineBreakMode.TruncatingMiddle;
                }
                cell.BindItem(item);

                // Without a foreground colour the span keeps its default colour; the title's own
                // font and alignment are applied when the span is converted.
                var span = new AttributedSpan(item.ItemDescription);
                if (item.ItemDescriptionForeground != null)
                {
                    span.Color = Color.FromNSColor(item.ItemDescriptionForeground);
                }

                cell.Title.AttributedStringValue = new AttributedString(span).ToAttributedString(cell.Title.Font, cell.Title.Alignment);

                return cell;
            }
            return null;
        }

        private readonly ColumnDef _filesColumn;

        private string _title;
        private string _message;
        private ContentButtonViewModel[] _buttons;
        private GenericConfirmStyleListHelper<T> _listHelper;
	}

}
