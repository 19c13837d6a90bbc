/*
 * Downloads the antivirus SDK archive into the libs folder on a background operation, then loads
 * the antivirus engine and reports progress through the caller's delegate. BeginDownloadSDK resets
 * the shared InstallingSDK event before it starts. The completion callback ends the operation,
 * calls the caller's callback and sets the event again. A failure logs the exception and starts
 * the whole download again, until the failure count reaches the limit, when the process exits.
 */
using System.IO;
using System.Linq;
using System;
using Utilizr;
using Utilizr.Info;
using Utilizr.Async;
using System.Threading;
using Utilizr.Logging;
using SharedDesktop;

namespace Engine.Mac
{
    /// <summary>
    /// Class containing all logic files for the Avira SDK
    /// </summary>
    public class AviraSDK
    {
        /// <summary>
        /// Formatted into the download address as its own path segment, so changing it changes
        /// where the archive is fetched from.
        /// </summary>
        public const int SDK_RELEASE = 1;

        public static string SDK_MAC_ZIP = "aviraredist-mac.zip"; 
        public static string SDK_URL_MAC_ZIP = String.Format("https://downloads.example/mac/avirasdk/{0}/{1}", SDK_RELEASE, SDK_MAC_ZIP);

        /// <summary>
        /// Starts signalled, so waiters don't block when no install has begun. It is reset at each
        /// attempt and set again only after a successful end, so it stays reset across retries.
        /// </summary>
        public static ManualResetEvent InstallingSDK = new ManualResetEvent(true);

        /// <summary>
        /// Location of Avira SDK files
        /// </summary>
        public static string SDKPath
        {
            get
            {
                return Path.Combine(AppInfo.LibsDirectory, "avira");
            }
        }

        /// <summary>
        /// Test whether Avira SDK files exist
        /// </summary>
        public static bool IsSDKInstalled
        {
            get
            {
                // Only files directly inside the folder count; a folder holding only subfolders
                // reads as not installed.
                return Directory.Exists(SDKPath) && Directory.GetFiles(SDKPath).Any();
            }
        }
        /// <summary>
        /// Shared by every retry and not reset after a success, so failures add up over the life of
        /// the process.
        /// </summary>
        static int FailedInstallAttempts = 0;
        const int MAX_FAILED_RETRY_ATTEMPTS = 15;

        public static IAsyncResult BeginDownloadSDK(SharedDesktop.SDKDownloader.DownloadProgress progressDelegate, AsyncCallback callback = null)
        {
            Log.Info("SDK", "Installing SDK");
            InstallingSDK.Reset();
            return AsyncHelper.BeginExecute(() =>
            {
                DownloadAndInitialiseSDK(progressDelegate);
            }, ar =>
            {
                try
                {
                    // Any exception from the background download or initialisation is rethrown
                    // here and sends control to the catch below.
                    EndDownloadSDK(ar);
                    try
                    {
                        // An exception from the caller's callback still reaches the outer catch
                        // and counts as a failed install, although the finally has already set the
                        // event.
                        callback?.Invoke(ar);
                    }
                    finally
                    {
                        InstallingSDK.Set();
                        Log.Info("SDK", "Install SDK Complete");
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception("SDK", ex, "Install SDK failed");
                    // With a limit of 15, the fifteenth failure exits with code 0; earlier
                    // failures start a new attempt with the same delegate and callback.
                    if (++FailedInstallAttempts >= MAX_FAILED_RETRY_ATTEMPTS ) {
                        Environment.Exit(0);
                    }
                    else
                    {
                        BeginDownloadSDK(progressDelegate, callback);
                    }
                }
            }, useIsolatedExceptions: true);
        }

        static void EndDownloadSDK(IAsyncResult ar)
        {
            AsyncHelper.EndExecute(ar);
        }

        static void DownloadAndInitialiseSDK(SharedDesktop.SDKDownloader.DownloadProgress progressDelegate)
        {
            var downloader = new SharedDesktop.SDKDownloader();

            downloader.DownloadFiles(progressDelegate, SDKPath, new[] { SDK_URL_MAC_ZIP });

            InitialiseSDK(progressDelegate);
        }

        public static void InitialiseSDK(SharedDesktop.SDKDownloader.DownloadProgress progressDelegate)
        {

            Log.Info("SDK", "Initialise SDK");

            progressDelegate(0, 1, GetText.L._("Loading Antivirus Engine"));

            var antivirus = Engine.Mac.Antivirus.Instance;
            // EndInit on its own BeginInit result makes engine loading block this background
            // thread until it finishes.
            antivirus.EndInit(antivirus.BeginInit());

            progressDelegate(1, 1, GetText.L._("Antivirus Engine Loaded"));

            Log.Info("SDK", "Initialise SDK Complete");

        }

    }
}
