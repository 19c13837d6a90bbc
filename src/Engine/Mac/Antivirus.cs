/*
 * Wraps a native scanning helper reached through HelperClient as a single shared instance that
 * starts quick or whole-disk scans, repairs files and turns the helper's callbacks into .NET
 * events. BeginInit registers the progress callback and runs the helper's init as async work,
 * blocking that work until the init callback signals. Scan starts are asynchronous: the helper's
 * start callback either raises ScanAborted or sets CurrentScanType and raises the matching started
 * event. Progress reports arrive through ScanProgressCallback, which throttles intermediate ones
 * and routes each one by CurrentScanType. That property is the shared state that decides which
 * events fire and whether a new scan may start.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Foundation;
using ixvaZo;
using static Engine.Mac.SSApp;
using Utilizr;
using Utilizr.Async;
using Utilizr.Logging;
using Utilizr.Info;

namespace Engine.Mac
{
	public class Antivirus
	{
		/// <summary>
		/// Created on the first read of Instance; the constructor is private, so every caller
		/// shares this one object and its scan state.
		/// </summary>
		private static Antivirus _instance;
		public static Antivirus Instance
		{
			get
			{
				return _instance ?? (_instance = new Antivirus());
			}
		}

		/// <summary>
		/// Used only for intermediate progress reports; final and aborted reports bypass it.
		/// </summary>
		private RateLimiter _progressLimiter;
		private bool _initialised;
		private string _sdkPath;
		private string _logCat;
		/// <summary>
		/// Holds the progress delegate with a normal GCHandle, so the garbage collector keeps it
		/// alive while native code may still call it.
		/// </summary>
		private GCHandle _callbackHandle;
		private static string _userPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		private ScanProgressCallbackDelegate _progressCallback;

		/// <summary>
		/// The current user's Desktop, Documents and Downloads folders, set in the constructor.
		/// </summary>
		private string[] _quickScanLocations;
		/// <summary>
		/// A system scan passes only the filesystem root, so it covers the whole disk.
		/// </summary>
		private string[] _systemScanLocations = new string[]
		{
			"/"
		};

		private Antivirus()
		{
			_progressLimiter = new RateLimiter(100);

			var downloads = NSSearchPath.GetDirectories(NSSearchPathDirectory.DownloadsDirectory, NSSearchPathDomain.User, true)[0];
			var downloadDirs = NSSearchPath.GetDirectories(NSSearchPathDirectory.DownloadsDirectory, NSSearchPathDomain.User, true);
			if (downloadDirs != null && downloadDirs.Length > 0)
			{
				downloads = downloadDirs[0];
			}

			_quickScanLocations = new string[]
			{
				System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory),
				NSSearchPath.GetDirectories(NSSearchPathDirectory.DocumentDirectory, NSSearchPathDomain.User, true)[0],
				downloads
			};

			// Kept in a field as well as in the handle, so BeginInit hands the helper the same
			// delegate instance that the handle keeps alive.
			_progressCallback = ScanProgressCallback;
			_callbackHandle = GCHandle.Alloc(_progressCallback, GCHandleType.Normal);

			_logCat = "antivirus";
			_sdkPath = Path.Combine(AppInfo.LibsDirectory, "avira");
		}

		public event ScanProgressDelegate QuickScanProgressChanged;
		public event ScanProgressDelegate SystemScanProgressChanged;
		public event EventHandler ScanAborted;
		public event EventHandler QuickScanStarted;
		public event EventHandler QuickScanCompleted;
		public event EventHandler SystemScanStarted;
		public event EventHandler SystemScanCompleted;


		/// <summary>
		/// NONE means no scan is recorded as running. It becomes QUICK or SYSTEM only in the
		/// started callbacks and returns to NONE on completion, abort or stop.
		/// </summary>
		public ScanType CurrentScanType { get; set; }

		#region init

		/// <summary>
		/// Registers the progress callback before init starts. Callers pass the returned result to
		/// EndInit to complete the work.
		/// </summary>
		public IAsyncResult BeginInit()
		{
			Log.Info(_logCat, string.Format("initialising antivirus in {0}", _sdkPath));
			HelperClient.AVSetScanCallback(_progressCallback);
			return AsyncHelper.BeginExecute(
				new Utilizr.Async.Action(() =>
				     {
					     ManualResetEvent initDone = new ManualResetEvent(false);
					     NSError initError = null;
					     HelperClient.AVInit(_sdkPath, (error) =>
					                                   {
						                                   Log.Info(_logCat, "sdk init callback");
						                                   if (error != null)
						                                   {
							                                   Log.Error(_logCat, string.Format("init error: {0}", error.ToString()));
						                                   }
						                                   else
						                                   {
							                                   _initialised = true;
						                                   }

						                                   initError = error;
						                                   initDone.Set();
					                                   });
					     // Blocks until the helper's init callback sets the event, so initError is
					     // read only after the callback has written it.
					     initDone.WaitOne();
					     // An init error is thrown, so EndInit throws it to the caller.
					     if (initError != null)
						     throw new NSErrorException(initError);
				     }), null, true, null);
		}


		/// <summary>
		/// Completes the work from BeginInit through AsyncHelper.EndExecute.
		/// </summary>
		public void EndInit(IAsyncResult ar)
		{
			AsyncHelper.EndExecute(ar);
		}

		#endregion

		#region callbacks

		private void ScanProgressCallback(AVScanProgressArgs progress, IntPtr context)
		{
			// Completion and abort reports are dispatched at once, so throttling never delays the
			// final state. All other reports are passed to _progressLimiter instead.
			if (progress.Complete ||progress.WasAborted)
				ScanProgressCallbackHandler(progress, context);
			else
				_progressLimiter.ExecuteAction(() => ScanProgressCallbackHandler(progress, context));
		}

		private void ScanProgressCallbackHandler(AVScanProgressArgs progress, IntPtr context)
		{
			// Routing uses CurrentScanType at the time of the report; while it is NONE, for
			// example before a start callback has run, the report raises no event.
			switch (CurrentScanType)
			{
				case ScanType.QUICK:
					OnQuickScanProgressChanged(progress);
					break;

				case ScanType.SYSTEM:
					OnSystemScanProgressChanged(progress);
					break;
			}

			// The scan type is reset only after the update is dispatched. The switch has no case
			// for NONE, so resetting first would drop the final update. The completed event of
			// the finished scan comes after the reset, so its handlers can start another scan.
			if (progress.Complete)
			{
				// Example: a finishing quick scan reads QUICK here, sets NONE, then raises
				// QuickScanCompleted.
				ScanType completedScanType = CurrentScanType;
				CurrentScanType = ScanType.NONE;
				if (completedScanType == ScanType.QUICK)
					OnQuickScanCompleted();
				else if (completedScanType == ScanType.SYSTEM)
					OnSystemScanCompleted();
			}
		}

		#endregion

		#region scanning

		public void StartQuickScan()
		{
			Log.Info(_logCat, "starting quick scan");
			// The guard reads CurrentScanType, which changes only when the helper's start callback
			// runs, not when this call is made.
			if (CurrentScanType != ScanType.NONE)
				return;

			// IntPtr.Zero is passed as the context; ScanProgressCallbackHandler never reads its
			// context parameter.
			HelperClient.AVScanDirectories(NSArray.FromObjects(_quickScanLocations), IntPtr.Zero, (error) =>
			                                                                                      {
				                                                                                      if (error != null)
					                                                                                      OnScanAborted(error);
				                                                                                      else
					                                                                                      OnQuickScanStarted();
			                                                                                      });
		}

		public void StartSystemScan()
		{
			Log.Info(_logCat, "starting system scan");
			if (CurrentScanType != ScanType.NONE)
				return;

			HelperClient.AVScanDirectories(NSArray.FromObjects(_systemScanLocations), IntPtr.Zero, (error) =>
			                                                                                        {
				                                                                                        if (error != null)
				                                                                                        {
					                                                                                        Log.Error("Start System Scan Error: " + error);
					                                                                                        OnScanAborted(error);
				                                                                                        }
				                                                                                        else
					                                                                                        OnSystemScanStarted();
			                                                                                        });
		}

		/// <summary>
		/// Blocks the calling thread until the helper's repair callback runs. Returns true only
		/// when that callback reported no error.
		/// </summary>
		public bool AttemptFileRepair(string file)
		{
			Log.Info(_logCat, string.Format("AV attempting repair of {0}", file));

			bool result = false;
			using (ManualResetEvent repairDone = new ManualResetEvent(false))
			{
				HelperClient.AVRepairFile(file, (e) =>
				                       {
					                       if (e != null)
					                       {
						                       Log.Error(_logCat, e.ToString());
					                       }

					                       // Written inside the callback and read after WaitOne;
					                       // the set and wait pair orders the write before the
					                       // read.
					                       result = e == null;
					                       repairDone.Set();
				                       });

				repairDone.WaitOne();
			}

			return result;
		}

		public void StopAllScans()
		{
			Log.Info(_logCat, "stopping all scans");
			// OnScanAborted runs even when error is null, which is a successful stop. It logs only
			// non-null errors.
			HelperClient.AVAbortAllScans((error) =>
			                             {
				                             Log.Info(_logCat, string.Format("stop all scans callback with error={0}", (error == null ? null : error.ToString()) ?? "nil"));
				                             OnScanAborted(error);
				                             // OnScanAborted already resets the type; this sets
				                             // NONE again after the abort handlers have run.
				                             CurrentScanType = ScanType.NONE;
			                             });
		}

		#endregion

		#region events

		protected virtual void OnQuickScanProgressChanged(AVScanProgressArgs progress)
		{
			if (QuickScanProgressChanged != null)
				QuickScanProgressChanged(progress);
		}

		protected virtual void OnSystemScanProgressChanged(AVScanProgressArgs progress)
		{
			if (SystemScanProgressChanged != null)
				SystemScanProgressChanged(progress);
		}
		/// <summary>
		/// Shared by failed scan starts and by StopAllScans. The event carries no error details,
		/// and the scan type is reset only after the handlers return.
		/// </summary>
		protected virtual void OnScanAborted(NSError error)
		{
			if (error != null)
			{
				Log.Error(_logCat, string.Format("Failed to start scan: {0}", error.ToString()));
			}

			if (ScanAborted != null)
				ScanAborted(this, new EventArgs());

			CurrentScanType = ScanType.NONE;
		}

		protected virtual void OnQuickScanStarted()
		{
			Log.Info(_logCat, "Quick scan started");
			// Set before the event is raised, so QuickScanStarted handlers already see QUICK and
			// progress reports route to quick-scan events.
			CurrentScanType = ScanType.QUICK;

			if (QuickScanStarted != null)
				QuickScanStarted(this, new EventArgs());
		}

		protected virtual void OnSystemScanStarted()
		{
			Log.Info(_logCat, "System scan started");
			// Set before the event is raised, so SystemScanStarted handlers see SYSTEM.
			CurrentScanType = ScanType.SYSTEM;

			if (SystemScanStarted != null)
				SystemScanStarted(this, new EventArgs());
		}

		/// <summary>
		/// Raised by ScanProgressCallbackHandler after CurrentScanType is back to NONE, so handlers
		/// may start another scan.
		/// </summary>
		protected virtual void OnQuickScanCompleted()
		{
			if (QuickScanCompleted != null)
				QuickScanCompleted(this, new EventArgs());
		}

		protected virtual void OnSystemScanCompleted()
		{
			if (SystemScanCompleted != null)
				SystemScanCompleted(this, new EventArgs());
		}
		#endregion
	}
}
