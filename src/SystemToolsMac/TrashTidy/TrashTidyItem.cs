/*
 * A key-value-observable node for one trashed file or folder, built from file or directory info
 * and linked into a tree by AddChild. Each exported setter wraps its change in WillChangeValue and
 * DidChangeValue so bound views see it. A folder's FileSize is an aggregate. Attaching a child
 * adds the child's size to its parent, and every later FileSize change passes its difference up
 * the parent chain, so a folder holds the total of everything below it. The scanner builds these
 * trees, and the cleaner marks them and shrinks their sizes as it deletes.
 */
using System;
using Foundation;
using SystemToolsMac.Interfaces;
using Utilizr.Conversion;
using AppKit;
using System.IO;
using Utilizr.Logging;

namespace SystemToolsMac.TrashTidy
{
	[Register ("TrashTidyItem")]
	public class TrashTidyItem : NSObject, ITrashTidyItem
	{
		#region private members
		private string _fileName;
		private const string _fileNameKey = "FileName";

		public const string _displayNameKey = "DisplayName";

		private string _parentPath;
		private const string _parentPathKey = "ParentPath";

		private long _fileSize;
		private const string _fileSizeKey = "FileSize";
		private long _lastModifiedUtc;
		private const string _lastModifiedUtcKey = "LastModified";
		private NSDate _lastModifiedDate;
		private const string _lastModifiedDateKey = "LastModifiedDate";
		private bool _deletePending;
		public const string _deletePendingKey = "DeletePending";
		private bool _hasBeenDeleted;
		private const string _hasBeenDeletedKey = "HasBeenDeleted";
		/// <summary>
		/// A new item counts as a file until a constructor says otherwise.
		/// </summary>
		private bool _isFile = true;
		private const string _isFileKey = "IsFile";

		private const string _childCountKey = "ChildCount";
		private NSMutableArray _children;
		private const string _childrenKey = "Children";
		private NSImage _icon;
		private const string _iconKey = "Icon";
		private bool _isRootItem;
		private const string _isRootItemKey = "IsRootItem";
		private ITrashTidyItem _parent;
		#endregion
		#region constructor
		public TrashTidyItem (IFileInfo iFileInfo)
		{
			FileName = iFileInfo.Name;
			ParentPath = iFileInfo.DirectoryName;
			// Stored as a Unix timestamp; LastModifiedDate turns it back into an NSDate.
			LastModifiedUtc = iFileInfo.LastWriteTimeUtc.ToUnixTimestamp (DateTimeKind.Utc);
			FileSize = iFileInfo.Length;
			DeletePending = false;
			HasBeenDeleted = false;
			IsFile = true;
		}

		public TrashTidyItem (IDirectoryInfo iDirectoryInfo)
		{
			FileName = iDirectoryInfo.Name;
			// ParentPath comes from the full path of the wrapped directory's parent, matching the
			// DirectoryName used for files.
			ParentPath = iDirectoryInfo.WrappedDirectoryInfo.Parent.FullName;
			LastModifiedUtc = iDirectoryInfo.WrappedDirectoryInfo.LastWriteTimeUtc.ToUnixTimestamp (DateTimeKind.Utc);
			// A folder starts at zero bytes; its size grows only as children are attached through
			// AddChild.
			FileSize = 0;
			DeletePending = false;
			HasBeenDeleted = false;
			IsFile = false;
		}

		#endregion
		#region public members
		[Export (_fileNameKey)]
		public string FileName {
			get { return _fileName; }
			set { 
				WillChangeValue (_fileNameKey);
				_fileName = value; 
				DidChangeValue (_fileNameKey);
			}
		}

		[Export (_displayNameKey)]
		public string DisplayName {
			// A root shows as "Trash (" plus its parent path plus ")"; any other item shows just
			// its file name.
			get{ return IsRootItem ? string.Format ("Trash ({0})", _parentPath) : FileName; }
		}

		[Export (_parentPathKey)]
		public string ParentPath {
			get { return _parentPath; }
			set { 
				WillChangeValue (_parentPathKey);
				_parentPath = value; 
				DidChangeValue (_parentPathKey);
			}
		}

		[Export (_fileSizeKey)]
		public long FileSize {
			get { return _fileSize; }
			set { 
				WillChangeValue (_fileSizeKey);
				// The difference is taken before the store so the parent gets only the change.
				// Setting 300 over 100 adds 200 to the parent, whose own setter then passes 200
				// further up.
				var diff = value - _fileSize;
				_fileSize = value;
				DidChangeValue (_fileSizeKey);
				if (Parent != null)
					Parent.FileSize += diff;
			}
		}

		[Export (_lastModifiedUtcKey)]
		public long LastModifiedUtc {
			get { return _lastModifiedUtc; }
			set { 
				WillChangeValue (_lastModifiedUtcKey);
				_lastModifiedUtc = value; 
				DidChangeValue (_lastModifiedUtcKey);
			}
		}

		[Export (_lastModifiedDateKey)]
		public NSDate LastModifiedDate {
			// Reads the stored value as seconds since 1970.
			get{ return NSDate.FromTimeIntervalSince1970 (_lastModifiedUtc); }
		}

		[Export (_deletePendingKey)]
		public bool DeletePending {
			get { return _deletePending; }
			set { 
				WillChangeValue (_deletePendingKey);
				_deletePending = value; 
				DidChangeValue (_deletePendingKey);
			}
		}

		[Export (_hasBeenDeletedKey)]
		public bool HasBeenDeleted {
			get { return _hasBeenDeleted; }
			set { 
				WillChangeValue (_hasBeenDeletedKey);
				_hasBeenDeleted = value; 
				DidChangeValue (_hasBeenDeletedKey);
			}
		}

		[Export (_isFileKey)]
		public bool IsFile {
			get { return _isFile; }
			set { 
				WillChangeValue (_isFileKey);
				_isFile = value; 
				DidChangeValue (_isFileKey);
			}
		}

		[Export (_childCountKey)]
		public int ChildCount {
			// Returns zero before any child is added, because the array is created lazily.
			get{ return _children == null ? 0 : (int)_children.Count; }
		}

		[Export (_childrenKey)]
		public NSMutableArray Children {
			get { return _children; }
			set { 
				WillChangeValue (_childrenKey);
				_children = value; 
				DidChangeValue (_childrenKey);
			}
		}

		[Export (_iconKey)]
		public NSImage Icon {
			get { 
				if (_icon == null) {
					// The icon is built once, on the main thread, and then cached. A folder whose
					// name ends in ".Trash" gets the icon for a fixed file-type code; anything
					// else gets the icon of its own path.
					InvokeOnMainThread (() => {
						if (!IsFile && FileName.EndsWith (".Trash", StringComparison.Ordinal)) {
							_icon = NSWorkspace.SharedWorkspace.IconForFileType ("'ftrh'");
						} else {
							_icon = NSWorkspace.SharedWorkspace.IconForFile (Path.Combine (ParentPath, FileName));
						}
					});

				}
				return _icon;
			}
		}

		[Export (_isRootItemKey)]
		public bool IsRootItem {
			get { return _isRootItem; }
			set { 
				WillChangeValue (_isRootItemKey);
				_isRootItem = value; 
				DidChangeValue (_isRootItemKey);
			}
		}

		public ITrashTidyItem Parent {
			get{ return _parent; }
			private set {
				// On the first assignment diff stays 0 and the whole FileSize goes to the new
				// parent. For example, a 500-byte file under an empty folder leaves the folder at
				// 500, and the folder's setter then adds 500 to each ancestor.
				long diff = 0;
				if (_parent != null)
					diff = FileSize;
				_parent = value;
				_parent.FileSize += FileSize - diff;
			}
		}
		#endregion

		public string FullPath {
			get{ return Path.Combine (ParentPath, FileName); }
		}

		/// <summary>
		/// The children array is created on first use, and ChildCount change notices surround the
		/// add. Parent is set last, so the size roll-up happens after the child is listed.
		/// </summary>
		public void AddChild (TrashTidyItem child)
		{
			if (_children == null)
				_children = new NSMutableArray ();
			WillChangeValue (_childCountKey);
			_children.Add (child);
			DidChangeValue (_childCountKey);
			child.Parent = this;
		}
	}
}
