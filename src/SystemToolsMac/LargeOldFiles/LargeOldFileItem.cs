/*
 * Describes one large or old file as an observable NSObject for Cocoa bindings. Every setter wraps
 * the store in WillChangeValue and DidChangeValue with the exported key, so observers see each
 * change. The constructor snapshots name, paths, size, modification time and the large/old flags
 * from an IFileInfo. It also looks up the file's icon. The cleaner later sets HasBeenDeleted on
 * the same instance, which notifies any bound view.
 */
using System;
using AppKit;
using Foundation;
using SystemToolsMac.Interfaces;
using Utilizr.Conversion;
using Utilizr.Logging;

namespace SystemToolsMac.LargeOldFiles
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under its C# name.
	/// </summary>
	[Register(nameof(LargeOldFileItem))]
	public class LargeOldFileItem : NSObject, ILargeOldFileItem
	{
		string _fileName;
		public const string FileNameKey = nameof(FileName);
		[Export(FileNameKey)]
		public string FileName
		{
			get { return _fileName; }
			set
			{
				WillChangeValue(FileNameKey);
				_fileName = value;
				DidChangeValue(FileNameKey);
			}
		}

		string _parentPath;
		public const string ParentPathKey = nameof(ParentPath);
		[Export(ParentPathKey)]
		public string ParentPath
		{
			get { return _parentPath; }
			set
			{
				WillChangeValue(ParentPathKey);
				_parentPath = value;
				DidChangeValue(ParentPathKey);
			}
		}

		string _fullPath;
		public const string FullPathKey = nameof(FullPath);
		[Export(FullPathKey)]
		public string FullPath
		{
			get { return _fullPath; }
			set
			{
				WillChangeValue(FullPathKey);
				_fullPath = value;
				DidChangeValue(FullPathKey);
			}
		}

		long _fileSize;
		public const string FileSizeKey = nameof(FileSize);
		[Export(FileSizeKey)]
		public long FileSize
		{
			get { return _fileSize; }
			set
			{
				WillChangeValue(FileSizeKey);
				_fileSize = value;
				DidChangeValue(FileSizeKey);
				// Setting FileSize also refreshes FileSizeString to two decimal places, which
				// sends its own change notification.
				FileSizeString = value.ToBytesString(2, false);
			}
		}

		string _fileSizeString;
		public const string FileSizeStringKey = nameof(FileSizeString);
		[Export(FileSizeStringKey)]
		public string FileSizeString
		{
			get { return _fileSizeString; }
			set
			{
				WillChangeValue(FileSizeStringKey);
				_fileSizeString = value;
				DidChangeValue(FileSizeStringKey);
			}
		}

		long _lastModifiedUtc;
		/// <summary>
		/// The exported key is "LastModified", not the property name, so bindings and observers
		/// must use this string.
		/// </summary>
		public const string LastModifiedUtcKey = "LastModified";
		[Export(LastModifiedUtcKey)]
		public long LastModifiedUtc
		{
			get { return _lastModifiedUtc; }
			set
			{
				WillChangeValue(LastModifiedUtcKey);
				_lastModifiedUtc = value;
				DidChangeValue(LastModifiedUtcKey);
			}
		}

		bool _isOld;
		public const string IsOldKey = nameof(IsOld);
		[Export(IsOldKey)]
		public bool IsOld
		{
			get { return _isOld; }
			set
			{
				WillChangeValue(IsOldKey);
				_isOld = value;
				DidChangeValue(IsOldKey);
			}
		}

		bool _isLarge;
		public const string IsLargeKey = nameof(IsLarge);
		[Export(IsLargeKey)]
		public bool IsLarge
		{
			get { return _isLarge; }
			set
			{
				WillChangeValue(IsLargeKey);
				_isLarge = value;
				DidChangeValue(IsLargeKey);
			}
		}

		bool _deletePending;
		public const string DeletePendingKey = nameof(DeletePending);
		[Export(DeletePendingKey)]
		public bool DeletePending
		{
			get { return _deletePending; }
			set
			{
				WillChangeValue(DeletePendingKey);
				_deletePending = value;
				DidChangeValue(DeletePendingKey);
			}
		}

		bool _hasBeenDeleted;
		public const string HasBeenDeletedKey = nameof(HasBeenDeleted);
		[Export(HasBeenDeletedKey)]
		public bool HasBeenDeleted
		{
			get { return _hasBeenDeleted; }
			set
			{
				WillChangeValue(HasBeenDeletedKey);
				_hasBeenDeleted = value;
				DidChangeValue(HasBeenDeletedKey);
			}
		}

		NSImage _iconImage;
		public const string IconImageKey = nameof(IconImage);
		[Export(IconImageKey)]
		public NSImage IconImage
		{
			get { return _iconImage; }
			set
			{
				WillChangeValue(IconImageKey);
				_iconImage = value;
				DidChangeValue(IconImageKey);
			}
		}

		public LargeOldFileItem(IFileInfo fi, bool isOld, bool isLarge)
		{
			FileName = fi.Name;
			ParentPath = fi.DirectoryName;
			FullPath = fi.FullName;
			// Stored as a Unix timestamp in seconds rather than a DateTime.
			LastModifiedUtc = fi.LastWriteTimeUtc.ToUnixTimestamp(DateTimeKind.Utc);
			FileSize = fi.Length;
			IsOld = isOld;
			IsLarge = isLarge;

			// New items start neither pending nor deleted.
			DeletePending = false;
			HasBeenDeleted = false;

			// AppKit is reached on the main thread; the constructor waits for this call to finish.
			// If the lookup throws, it is logged and IconImage stays null.
			try { InvokeOnMainThread(() => IconImage = NSWorkspace.SharedWorkspace.IconForFile(FullPath)); }
			catch (Exception ex) { Log.Exception(ex, string.Empty); }
		}

		/// <summary>
		/// Explicit interface member that forwards to NSObject.Dispose, releasing the native
		/// object.
		/// </summary>
		void ILargeOldFileItem.Dispose() => Dispose();
	}
}
