/*
 * Finds cache and log files untouched for over seven days under fixed system and user folders.
 * Call SetScope before each scan: it picks which kinds to include, disposes and clears old
 * results, and sets ScopeSet. Implementation resets the scanned counters, then searches the cache
 * folders and then the log folders, depth first. Every file in an enabled folder raises
 * ScannerScanned. Old files not matching the Blacklist are added to Results and raise
 * ScannerProgress. ScopeSet is cleared when the run ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;
using System.Linq;
using Utilizr;
using static Utilizr.Conversion.ByteConverter;

namespace SystemToolsMac.SystemJunk
{
	public class SystemJunkScanner : AbstractScanner
	{
		/// <summary>
		/// Entries are matched as case-sensitive substrings of each found file's full path.
		/// </summary>
		public List<string> Blacklist { get; set; } = new List<string>();
		public override int ScannerType => ScannerID.SystemJunk;

		bool _includeCacheFiles;
		bool _includeLogFiles;
		/// <summary>
		/// Both age thresholds are fixed at seven days and cannot be changed from outside.
		/// </summary>
		readonly TimeSpan _cacheAgeThreshold = TimeSpan.FromDays(7);
		readonly TimeSpan _logAgeThreshold = TimeSpan.FromDays(7);

		public TimeSpan CacheAgeThreshold => _cacheAgeThreshold;
		public TimeSpan LogAgeThreshold => _logAgeThreshold;

		/// <summary>
		/// Set by SetScope and cleared after every run; Implementation throws while it is false.
		/// </summary>
		public bool ScopeSet { get; private set; }

		public long ScannedFiles { get; private set; }
		public long ScannedFilesBytes { get; private set; }
		List<ISystemJunkItem> _results;
		public IReadOnlyList<ISystemJunkItem> Results => _results;

		public event EventHandler<SystemJunkItemEventArgs> ScannerScanned;
		public event EventHandler<SystemJunkItemEventArgs> ScannerProgress;

		public SystemJunkScanner() : base()
		{
			_results = new List<ISystemJunkItem>();
		}

		public bool StartScanningAsync()
		{
			return StartScanningAsync(ScannerType);
		}

		public void SetScope(bool includeCacheFiles, bool includeLogFiles)
		{
			_includeLogFiles = includeLogFiles;
			_includeCacheFiles = includeCacheFiles;

			//dispose of potential results
			for (int i = (_results.Count - 1); i >= 0; i--)
			{
				_results[i].Dispose();
				_results[i] = null;
			}
			_results.Clear();

			ScopeSet = true;
		}

		protected internal override void Implementation()
		{
			ScannedFiles = 0;
			ScannedFilesBytes = 0;

			// Thrown before the try, so it reaches the caller rather than the log.
			if (!ScopeSet)
				throw new InvalidOperationException(string.Format("Scanner scope has not been set. Call ${0} prior to starting.", nameof(SetScope)));

			try
			{
				// Cache folders are searched only as cache and log folders only as log, so each
				// file is checked against one threshold.
				foreach (var path in GetCacheDirectoriesToSearch())
				{
					var dw = new DirectoryInfoWrapper(path);
					Search(dw, true, false);
				}

				foreach (var path in GetLogDirectoriesToSearch())
				{
					var dw = new DirectoryInfoWrapper(path);
					Search(dw, false, true);
				}
			}
			catch (Exception ex)
			{
				Log.Exception(ex, string.Empty);
			}
			finally
			{
				ScopeSet = false;
			}
		}

		internal virtual IEnumerable<string> GetCacheDirectoriesToSearch()
		{
			var dirs = new[] { @"/System/Library/Caches", @"/Library/Caches"
				, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Caches") };

			foreach (string dir in dirs)
				yield return dir;
		}

		internal virtual IEnumerable<string> GetLogDirectoriesToSearch()
		{
			var dirs = new[] { @"/Library/Logs", @"/var/log"
				, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Logs") };

			foreach (string dir in dirs)
				yield return dir;
		}

		/// <summary>
		/// Lists a folder's files first, then recurses into its subfolders. Cancellation is checked
		/// before each file and each subfolder. An access-denied error is logged at debug level and
		/// skips the rest of that folder and everything below it. Other errors are logged normally
		/// and skip the same way.
		/// </summary>
		internal virtual void Search(IDirectoryInfo currentDirectory, bool isCacheDir, bool isLogDir)
		{
			if (cancelToken.IsCancellationRequested)
				return;

			try
			{
				var files = currentDirectory.GetFiles();

				foreach (var file in files)
				{
					if (cancelToken.IsCancellationRequested)
						return;

					bool cacheAdd = false;
					bool logAdd = false;

					// If cache files are excluded, files in cache folders are neither counted nor
					// checked, but the folders are still walked.
					if (_includeCacheFiles && isCacheDir)
					{
						cacheAdd = CacheFileValid(file);
						// Counts every file in an enabled folder, whatever its age.
						ItemScanned(file, isLogDir, isCacheDir);
					}

					if (_includeLogFiles && isLogDir)
					{
						logAdd = LogFileValid(file);
						ItemScanned(file, isLogDir, isCacheDir);
					}

					if (cacheAdd || logAdd)
						ItemFound(file, logAdd, cacheAdd);
				}

				//dispose prior to recursing
				files = null;

				var subDirs = currentDirectory.GetDirectories();
				foreach (var subDir in subDirs)
				{
					if (cancelToken.IsCancellationRequested)
						return;

					Search(subDir, isCacheDir, isLogDir);
				}

				subDirs = null;
			}
			catch (UnauthorizedAccessException ex)
			{
				Log.Exception(LoggingLevel.Debug, ex, string.Empty);
			}
			catch (Exception ex)
			{
				Log.Exception(ex, string.Empty);
			}
		}

		internal virtual bool CacheFileValid(IFileInfo fileInfo)
		{
			try
			{
				// A file last written eight days ago passes, since eight days ago plus seven is
				// still in the past; one written six days ago fails. An error reading the time
				// counts as not valid.
				if (fileInfo.LastWriteTimeUtc.Add(_cacheAgeThreshold) < DateTime.UtcNow)
					return true;
			}
			catch (Exception ex)
			{
				Log.Exception(ex, string.Empty);
			}

			return false;
		}

		internal virtual bool LogFileValid(IFileInfo fileInfo)
		{
			try
			{
				// Same rule as the cache check, using the log threshold.
				if (fileInfo.LastWriteTimeUtc.Add(_logAgeThreshold) < DateTime.UtcNow)
					return true;
			}
			catch (Exception ex)
			{
				Log.Exception(ex, string.Empty);
			}

			return false;
		}

		internal virtual void ItemScanned(IFileInfo fileInfo, bool isLog, bool isCache)
		{
			ScannedFiles = ScannedFiles + 1;
			ScannedFilesBytes += fileInfo.Length;

			// Builds an item only for the event; it is not kept in Results.
			var item = CreateSystemJunkItem(fileInfo, isLog, isCache);
			OnScannerScanned(new SystemJunkItemEventArgs(
				item: item,
				totalScanned: ScannedFiles,
				totalScannedBytes: ScannedFilesBytes));
		}

		internal virtual void ItemFound(IFileInfo fileInfo, bool isLog, bool isCache)
		{
			bool skip = false;
			// A path such as "Library/Caches/foo" skips every file whose full path contains it.
			foreach (var path in Blacklist)
			{
				if (fileInfo.FullName.Contains(path))
				{
					skip = true;
					break;
				}
			}

			if (skip)
				return;

			var item = CreateSystemJunkItem(fileInfo, isLog, isCache);

			_results.Add(item);

			OnScannerProgress(new SystemJunkItemEventArgs(
				item: item,
				totalFound: _results.Count,
				totalFoundBytes: _results.Sum((p) => p.FileSize)));
		}

		internal virtual ISystemJunkItem CreateSystemJunkItem(IFileInfo iFileInfo, bool isLog, bool isCache)
		{
			return new SystemJunkItem(iFileInfo, isLog, isCache);
		}

		protected virtual void OnScannerScanned(SystemJunkItemEventArgs args)
		{
			// Raised synchronously on the thread running the scan.
			ScannerScanned?.Invoke(this, args);
		}

		protected virtual void OnScannerProgress(SystemJunkItemEventArgs args)
		{
			ScannerProgress?.Invoke(this, args);
		}
	}
}
