/*
 * Describes one cache or log file found by the scanner as an observable NSObject. Each setter
 * brackets the store with WillChangeValue and DidChangeValue using the exported key, so Cocoa
 * bindings update. The constructor copies file details from an IFileInfo, records whether the file
 * came from a log or cache search, and fetches its icon. Items start marked for deletion. The
 * cleaner reads DeletePending and sets HasBeenDeleted on the same instance.
 */
using System;
using AppKit;
using Foundation;
using SystemToolsMac.Interfaces;
using Utilizr.Conversion;
using Utilizr.Logging;

namespace SystemToolsMac.SystemJunk
{
	public class SystemJunkItem : NSObject, ISystemJunkItem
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
				// Also updates FileSizeString to two decimal places, raising a second change
				// notification.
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
		/// The key is "LastModified"; observers must use this string, not the property name.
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

		bool _isLogFile;
		public const string IsLogFileKey = nameof(IsLogFile);
		[Export(IsLogFileKey)]
		public bool IsLogFile
		{
			get { return _isLogFile; }
			set
			{
				WillChangeValue(IsLogFileKey);
				_isLogFile = value;
				DidChangeValue(IsLogFileKey);
			}
		}

		bool _isCacheFile;
		public const string IsCacheFileKey = nameof(IsCacheFile);
		[Export(IsCacheFileKey)]
		public bool IsCacheFile
		{
			get { return _isCacheFile; }
			set
			{
				WillChangeValue(IsCacheFileKey);
				_isCacheFile = value;
				DidChangeValue(IsCacheFileKey);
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

		public SystemJunkItem(IFileInfo item, bool isLog, bool isCache)
		{
			FileName = item.Name;
			ParentPath = item.DirectoryName;
			FullPath = item.FullName;
			FileSize = item.Length;
			// Converted to a Unix timestamp in seconds.
			LastModifiedUtc = item.LastWriteTimeUtc.ToUnixTimestamp(DateTimeKind.Utc);
			IsLogFile = isLog;
			IsCacheFile = isCache;

			// Items default to pending deletion, so the cleaner deletes them unless this is turned
			// off first.
			DeletePending = true;
			HasBeenDeleted = false;

			// The icon is fetched on the main thread, and the constructor waits for it. A failure
			// is logged and leaves IconImage null.
			try { InvokeOnMainThread(() => IconImage = NSWorkspace.SharedWorkspace.IconForFile(FullPath)); }
			catch (Exception ex) { Log.Exception(ex, string.Empty); }
		}

		/// <summary>
		/// Explicit interface member forwarding to NSObject.Dispose. SetScope in the scanner calls
		/// it on old results.
		/// </summary>
		void ISystemJunkItem.Dispose() => Dispose();
	}
}
