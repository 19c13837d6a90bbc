/*
 * Describes an installed application to remove, keeping its own size apart from the size of its
 * associated files. Those files are added one at a time, and their count and listing can be asked
 * for either in total or for a single AssociatedType.
 */
using AppKit;
using Foundation;
using System.Collections.Generic;
using SystemToolsMac.Uninstall.AssociatedFiles;

namespace SystemToolsMac.Uninstall
{
	public interface IUninstallItem
	{
	    string AppPath { get; }
		string DisplayName { get; }

	    bool DeletePending { get; }
        bool HasBeenDeleted { get; set; }

	    long AppSize { get; }
	    long AssociatedFileSize { get; }

		void AddAssociatedItem(IAssociatedItem item);
		long AssociatedFileCount();
		long AssociatedFileCount(AssociatedType type);
		IEnumerable<IAssociatedItem> AssociatedFiles();
		IEnumerable<IAssociatedItem> AssociatedFiles(AssociatedType type);
		void Dispose();
	}
}
