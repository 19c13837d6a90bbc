/*
 * Binds a table view to column definitions, optionally drawing a line above the header.
 */
using View;
using AppKit;
using Foundation;

namespace Util
{
	public interface IListHelper
	{
		void Bind(NSTableView table, bool drawHeaderTopLine, params ColumnDef[] columns);
	}
}
