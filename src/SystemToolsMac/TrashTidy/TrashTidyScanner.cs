/*
 * Finds everything in the trash folders and builds a tree of TrashTidyItem nodes for display and
 * cleaning. Implementation, run by the base scanner, clears old results and then walks each trash
 * folder depth-first. Each top folder becomes a root in Results, with its subfolders and files
 * attached beneath it. Counters and the two events report progress along the way. CleanSelected
 * passes the pending roots to the shared cleaner, and the cleaner's completion empties Results.
 */
using System;
using Foundation;
using SystemToolsMac.Interfaces;
using System.Collections.Generic;
using SystemToolsMac.Util;
using System.Linq;
using Utilizr.Logging;

namespace SystemToolsMac.TrashTidy
{
	public class TrashTidyScanner : AbstractScanner
	{
		/// <summary>
		/// Holds only root items; everything else hangs beneath them as children.
		/// </summary>
		private NSMutableArray _results;

		public TrashTidyScanner()
		{
			_results = new NSMutableArray ();
			Cleaner = new TrashTidyCleaner (file => file.DeleteAsRoot (), dir => dir.DeleteAsRoot ());
			// Once a clean run ends the scanned tree is dropped, so the trash must be scanned
			// again to show it.
			Cleaner.CleanerCompleted += (sender, e) => _results.RemoveAllObjects ();
		}

		public event EventHandler<TrashTidyItemEventArgs> ScannerScanned;

		public event EventHandler<TrashTidyItemEventArgs> ScannerProgress;

		public TrashTidyCleaner Cleaner {
			get;
			set;
		}

		public long FilesScanned {
			get;
			set;
		}

		public long BytesScanned {
			get;
			set;
		}

		public long BytesFound {
			get;
			set;
		}

		public long FilesFound {
			get;
			set;
		}

		public long DirectoriesScanned {
			get;
			set;
		}

		public long DirectoriesFound {
			get;
			set;
		}

		public NSArray Results {
			get { return this._results; }
		}

		public override int ScannerType {
			get {
				return ScannerID.TrashTidy;
			}
		}

		public bool StartScanningAsync ()
		{
			return StartScanningAsync (ScannerType);
		}

		public void CleanSelected ()
		{
			// Only roots are checked here. AddAllFromRoot then queues the whole tree beneath each
			// pending root, whatever the DeletePending flags of its descendants.
			for (uint i = 0; i < _results.Count; i++) {
				var trashTidyItem = _results.GetItem<TrashTidyItem> (i);
				if (trashTidyItem.DeletePending) 
					Cleaner.AddAllFromRoot (trashTidyItem);
			}
			Cleaner.StartCleaningAsync ();
		}

		#region implemented abstract members of AbstractScanner

		protected internal override void Implementation ()
		{
			FilesScanned = 0;
			BytesScanned = 0;
			BytesFound = 0;
			FilesFound = 0;
			DirectoriesScanned = 0;
			DirectoriesFound = 0;
			// Walks from the end so that removing entry i does not shift the indices still to
			// visit; each root is disposed before it is removed.
			for (nint i = (nint)_results.Count - 1; i >= 0; i--) {
				var item = _results.GetItem<TrashTidyItem> ((uint)i);
				item.Dispose ();
				_results.RemoveObject (i);
			}
			// A trash folder that fails is logged, and the next one is still scanned.
			foreach (var dir in GetTrashDirectories()) {
				try {
					var iDirInfo = new Wrappers.DirectoryInfoWrapper (dir);
					WalkDirectory (iDirInfo, null);
				} catch (Exception ex) {
					Log.Exception (ex);
				}
			}
		}
		#endregion

		#region virtual memebr
		internal virtual IEnumerable<string> GetTrashDirectories ()
		{
			// Asks every domain with tilde expansion; Distinct drops paths reported more than
			// once.
			var dirs = NSSearchPath.GetDirectories (NSSearchPathDirectory.TrashDirectory, NSSearchPathDomain.All, true);
			return dirs.Distinct ();
		}

		internal void WalkDirectory (IDirectoryInfo iDirInfo, TrashTidyItem parent)
		{
			// By default a folder that IOHelper reports as an alias is skipped along with its
			// whole subtree.
			if (InvalidDirectoryToSearch (iDirInfo)) {
				return;
			}
			var trashTidyItem = CreateTrashTidyItem (iDirInfo);
			// A null parent marks a top trash folder: it becomes a root, is pending deletion by
			// default, and goes straight into Results.
			if (parent == null) {
				trashTidyItem.IsRootItem = true;
				trashTidyItem.DeletePending = true;
				_results.Add (trashTidyItem);
			} else {
				parent.AddChild (trashTidyItem);
			}
			// A folder counts as both scanned and found, and raises each event once.
			DirectoriesScanned++;
			OnScannerScanned (new TrashTidyItemEventArgs (trashTidyItem));
			DirectoriesFound++;
			OnScannerProgress (new TrashTidyItemEventArgs (trashTidyItem));
			// Subfolders are walked before this folder's files, so folder nodes come before file
			// nodes among the children.
			FindChildDirectories (iDirInfo, trashTidyItem);
			FindChildFiles (iDirInfo, trashTidyItem);
		}

		internal virtual bool InvalidDirectoryToSearch (IDirectoryInfo iDirInfo)
		{
			return IOHelper.DirectoryIsAlias (iDirInfo);
		}

		internal virtual void FindChildFiles (IDirectoryInfo iDirInfo, TrashTidyItem parent)
		{
			foreach (var file in iDirInfo.GetFiles()) {
				// Cancellation stops only this folder's file listing; each loop up the walk checks
				// the token for itself.
				if (cancelToken.IsCancellationRequested)
					return;
				try {
					this.ItemScanned (file);
					this.ItemFound (file, parent);
				} catch (Exception ex) {
					Log.Exception (ex);
				}
			}
		}

		internal virtual void FindChildDirectories (IDirectoryInfo iDirInfo, TrashTidyItem parent)
		{
			foreach (var childDir in iDirInfo.GetDirectories()) {
				if (cancelToken.IsCancellationRequested)
					return;
				// A subfolder that cannot be walked is logged and skipped, as a file is, so its
				// siblings and the files of this folder are still listed.
				try {
					this.WalkDirectory (childDir, parent);
				} catch (Exception ex) {
					Log.Exception (ex);
				}
			}
		}

		internal virtual void ItemScanned (IFileInfo iFileInfo)
		{
			// This item only feeds the counters and the event; ItemFound makes a separate item for
			// the tree.
			var trashTidyItem = CreateTrashTidyItem (iFileInfo);
			FilesScanned++;
			BytesScanned += trashTidyItem.FileSize;
			OnScannerScanned (new TrashTidyItemEventArgs (trashTidyItem));
		}

		internal virtual void ItemFound (IFileInfo iFileInfo, TrashTidyItem parent)
		{
			var trashTidyItem = CreateTrashTidyItem (iFileInfo);
			// With no parent, the file goes straight into Results as a root-level entry.
			if (parent == null) {
				_results.Add (trashTidyItem);
			} else {
				parent.AddChild (trashTidyItem);
			}
			FilesFound++;
			BytesFound += trashTidyItem.FileSize;
			OnScannerProgress (new TrashTidyItemEventArgs (trashTidyItem));
		}

		internal virtual TrashTidyItem CreateTrashTidyItem (IFileInfo iFileInfo)
		{
			return new TrashTidyItem (iFileInfo);
		}

		internal virtual TrashTidyItem CreateTrashTidyItem (IDirectoryInfo iDirectoryInfo)
		{
			return new TrashTidyItem (iDirectoryInfo);
		}

		protected virtual void OnScannerScanned (TrashTidyItemEventArgs args)
		{
			if (ScannerScanned == null)
				return;
			ScannerScanned (this, args);
		} 

		protected virtual void OnScannerProgress (TrashTidyItemEventArgs args)
		{
			if (ScannerProgress == null)
				return;
			ScannerProgress (this, args);
		}



		#endregion


	}
}
