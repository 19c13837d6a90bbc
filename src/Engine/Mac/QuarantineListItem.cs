/*
 * Wraps a QuarantineItem as a list row, getting the highlight and checked flags and change
 * notification from BaseListItem.
 */
using Foundation;
using AppKit;

using ixvaZo;
using Utilizr;
using System.Diagnostics;

namespace Engine.Mac
{
    public class QuarantineListItem: BaseListItem
    {
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private QuarantineItem item;
		public QuarantineItem Item
		{
			get { return item; }
			private set
			{
				// Assigning the same reference again raises no notification.
				if (this.item == value)
				{ return; }

				this.item = value;
				OnPropertyChanged("Item");
			}
		}

		public QuarantineListItem(QuarantineItem item)
		{
			this.Item = item;
		}
    }
}
