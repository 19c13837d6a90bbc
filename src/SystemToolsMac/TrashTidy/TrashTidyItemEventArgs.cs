/*
 * Carries the one trash item that a scanner or cleaner event refers to.
 */
using System;

namespace SystemToolsMac.TrashTidy
{
	public class TrashTidyItemEventArgs : EventArgs
	{

		public TrashTidyItemEventArgs (ITrashTidyItem item)
		{
			Item = item;
		}

		public ITrashTidyItem Item { get; set; }
	}
}
