/*
 * Flattens trees of trash items into one list and deletes them, counting items and freed bytes.
 * AddAllFromRoot marks every node of a tree as pending and appends it depth-first. Implementation,
 * run by the base cleaner, then walks that list and hands each entry to CleanItem. Because
 * cleanDir also descends into children, most nodes are reached twice, and the HasBeenDeleted check
 * in CleanItem turns the second visit into a no-op. Trash root folders are emptied file by file
 * but are never removed themselves.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Security;
using System.Linq;
using SystemToolsMac.Interfaces;
using System.Threading;
using System.IO;
using Utilizr.Logging;

namespace SystemToolsMac.TrashTidy
{
	public class TrashTidyCleaner : AbstractCleaner<TrashTidyItemEventArgs>
	{
		#region private members

		private Authorization _auth;
		/// <summary>
		/// Flat, depth-first list of every node handed in; TotalItems counts it, and that count
		/// also scales the pacing delay in cleanDir.
		/// </summary>
		private readonly List<TrashTidyItem> _foundItems;
		#endregion
		#region constructors
		public TrashTidyCleaner (IEnumerable<TrashTidyItem> foundItems, 
		                         Action<IFileInfo> customIFileDeleteAction, 
		                         Action<IDirectoryInfo> customIDirectoryDeleteAction) : base(customIFileDeleteAction, customIDirectoryDeleteAction)
		{
			_foundItems = foundItems.ToList ();
		}

		public TrashTidyCleaner (Action<IFileInfo> customIFileDeleteAction, 
		                         Action<IDirectoryInfo> customIDirectoryDeleteAction) : this(new List<TrashTidyItem>(), customIFileDeleteAction, customIDirectoryDeleteAction)
		{
		}

		#endregion
		#region public members
		public long TotalItems {
			get { return _foundItems.Count; }
		}

		public long ItemsCleaned {
			get;
			set;
		}

		public long BytesCleaned {
			get;
			set;
		}

		public virtual IEnumerable<TrashTidyItem> FoundItems {
			get { return this._foundItems; }
		}

		public void ClearItems ()
		{
			_foundItems.Clear ();		
		}
		#endregion

		public void AddAllFromRoot (TrashTidyItem rootItem)
		{
			AddRecurseItem (rootItem);	
		}

		private void AddRecurseItem (TrashTidyItem item)
		{
			// Setting DeletePending on every node lets cleanFile's precondition pass for files
			// reached through this list.
			item.DeletePending = true;
			_foundItems.Add (item);
			if (item.ChildCount > 0) {
				for (uint i = 0; i < item.Children.Count; i++)
					AddRecurseItem (item.Children.GetItem<TrashTidyItem> (i));
			}
		}

		internal override void Implementation ()
		{
			// Counters restart at zero on each run, so they report only this run.
			ItemsCleaned = 0;
			BytesCleaned = 0;
			try {
				foreach (TrashTidyItem item in FoundItems) {
					// A stop ends the loop here too, as cleanFile does not check it.
					if (!ContinueCleaning)
						break;
					// A failure in one entry is logged and the loop goes on. An exception deep
					// inside cleanDir ends that subtree's walk, and its remaining nodes are then
					// handled as their own list entries.
					try {
						CleanItem (item);
					} catch (Exception e) {
						Log.Exception (e);
					}
				}
			} catch (Exception ex) {
				Log.Exception (ex);
			}
		}

		internal void CleanItem (ITrashTidyItem item)
		{
			if (item.HasBeenDeleted)
				return;

			if (item.IsFile) {
				cleanFile (item);
			} else {
				cleanDir (item);
			}
			OnCleanerProgress (new TrashTidyItemEventArgs (item));
		}

		private void cleanFile (ITrashTidyItem fileItem)
		{
			var fileInfo = CreateFileObjectFromTrashTidyItem (fileItem);
			var filePath = Path.Combine (fileInfo.DirectoryName, fileInfo.Name);
			// Both checks throw rather than skip, so the counters and HasBeenDeleted change only
			// after the delete call returns.
			if (!fileItem.DeletePending)
				throw new InvalidOperationException (string.Format ("Cannot delete file when file is not pending deletion File: {0}", filePath));
			if (!fileInfo.Exists)
				throw new InvalidOperationException (string.Format ("Cannot delete file when it doesn't exist. File: {0}", filePath));
			DeleteIFileItem (fileInfo);
			ItemsCleaned++;
			BytesCleaned += fileItem.FileSize;
			fileItem.HasBeenDeleted = true;
			// Zeroing FileSize pushes a negative difference up through every parent's FileSize, so
			// folder totals shrink as files go.
			fileItem.FileSize = 0;
		}

		private void cleanDir (ITrashTidyItem dirItem)
		{
			if (!ContinueCleaning)
				return;
			var dirInfo = new Wrappers.DirectoryInfoWrapper (Path.Combine (dirItem.ParentPath, dirItem.FileName));
			// The trash root itself is kept; any other folder is handed to DeleteIDirectoryItem
			// only if it still exists on disk.
			if (System.IO.Directory.Exists (dirInfo.FullName) && !dirItem.IsRootItem)
				DeleteIDirectoryItem (dirInfo);
			dirItem.HasBeenDeleted = true;
			ItemsCleaned++;
			OnCleanerProgress (new TrashTidyItemEventArgs (dirItem));
			for (uint i = 0; i < dirItem.ChildCount; i++) {
				if (!ContinueCleaning)
					return;
				// Integer pacing spreads the work over about 15 seconds: with 100 items each child
				// waits 150 ms, while 15001 or more items give 0 and no sleep.
				var sleep = Math.Max (0, (int)(15000 / TotalItems));
				if (sleep > 0)
					Thread.Sleep (sleep);
				var childItem = dirItem.Children.GetItem<TrashTidyItem> (i);
				if (childItem.IsFile) {
					if (dirItem.IsRootItem) {
						cleanFile (childItem);
					} else {
						// Files inside a non-root folder are not deleted one by one here. They are
						// only marked, counted and reported after their folder was handed to
						// DeleteIDirectoryItem.
						childItem.HasBeenDeleted = true;
						ItemsCleaned++;
						BytesCleaned += childItem.FileSize;
						OnCleanerProgress (new TrashTidyItemEventArgs (childItem));
					}
				} else {
					cleanDir (childItem);
				}
			}
		}

		#region virtual members
		/// <summary>
		/// The path is ParentPath joined with FileName; the method is virtual so the file object
		/// can be replaced.
		/// </summary>
		internal virtual IFileInfo CreateFileObjectFromTrashTidyItem (ITrashTidyItem item)
		{
			var itemPath = Path.Combine (item.ParentPath, item.FileName);
			return new Wrappers.FileInfoWrapper (itemPath);
		}
		#endregion
	}
}
