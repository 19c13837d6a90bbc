/*
 * Fetches each archive URL into its own temp file, then wipes and refills the target folder from
 * those archives, and repeats until both steps succeed. The public DownloadFiles sets the shared
 * fields and runs the private DownloadFiles inside an AsyncHelper delegate. It blocks on
 * _downloadWait until that delegate signals, then runs ExtractFiles. Failures pass between the
 * steps through _ex rather than being thrown, and a WebException makes the next round first poll
 * for connectivity. Progress from every step goes to the caller's delegate, and the temp files are
 * removed when the public call ends.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Ionic.Zip;
using Utilizr.Async;
using Utilizr.Logging;

namespace SharedDesktop
{
    /// <summary>
    /// Downloads definition archives to temp files, unpacks them into the target folder, and
    /// retries after connection failures until it succeeds.
    /// </summary>
    public class SDKDownloader
    {
        public delegate void DownloadProgress(long bytesComplete, long bytesTotal, string status);
        public delegate void Completed();
        /// <summary>
        /// Invoked only after a full download and extraction, and not on the early return when the
        /// target folder already holds files.
        /// </summary>
        public Completed DownloadComplete;

        string _tempFile;
        string _savapiDir;
        /// <summary>
        /// Last failure recorded by DownloadFile. It is cleared before each round, stops the
        /// remaining downloads, and decides whether the next round waits for a connection.
        /// </summary>
        Exception _ex;
        string _status;
        /// <summary>
        /// Set by the download delegate when it ends; the caller blocks on it so extraction never
        /// starts before the archives are written.
        /// </summary>
        private ManualResetEvent _downloadWait;
        private DownloadProgress _progressDelegate;
        private string[] _files;

        private const int READ_BUFFER_SIZE = 4096;
        private const int REQUEST_TIME_OUT = 30000;
        private const int READ_TIME_OUT = 20000;

        public SDKDownloader()
        { }

        public void DownloadFiles(DownloadProgress progressDelegate, string path, string[] files)
        {
            Log.Info("SDK", "Download SDK");

            _files = files;
            _progressDelegate = progressDelegate;
            _savapiDir = path;

            try
            {
                // generate a temp file
                try
                {
                    bool tempFileExists = true;
                    string dir = Path.GetTempPath();
                    Log.Info("SDK", string.Format("Got temp folder path: {0}", dir));

                    if(!Directory.Exists(dir))
                    {
                        Log.Info("SDK", string.Format("Temp folder path doesn't exist, going to create: {0}", dir));
                        Directory.CreateDirectory(dir);
                    }

                    // A fresh GUID name is drawn until one does not exist yet; later archives
                    // reuse this name with an index suffix (see TempFile).
                    while(tempFileExists)
                    {
                        _tempFile = Path.Combine(dir, string.Format("{0}.tmp", Guid.NewGuid().ToString()));
                        tempFileExists = File.Exists(_tempFile);
                        Log.Info("SDK", string.Format("Created temp file path: {0}, already exists: {1}", _tempFile, tempFileExists));
                    }
                }
                catch(Exception e)
                {
                    Log.Exception("SDK", e, "Couldn't get a temporary file name");
                    throw;
                }

                // A folder that already holds files counts as installed, so nothing is downloaded
                // and DownloadComplete is not raised; subfolders alone do not count, because only
                // files are checked.
                if (Directory.Exists(_savapiDir) && Directory.GetFiles(_savapiDir).Length>0)
                {
                    return;
                }

                _downloadWait = new ManualResetEvent(false);
                // Each round retries both steps from scratch. Only a WebException causes a wait
                // for connectivity; any other failure starts the next round at once.
                while (true)
                {
                    // Reset so that WaitOne in this round waits for this round's delegate rather
                    // than returning on the previous Set.
                    _downloadWait.Reset();
                    WaitForInternetConnection();
                    _ex = null;
                    if (DownloadFiles() && ExtractFiles())
                    {
                        break;
                    }

                }
                Log.Info("SDK", "Download SDK Complete");

                if (DownloadComplete != null)
                    DownloadComplete();
            }
            catch (Exception ex)
            {
                Log.Exception("SDK", ex);
                throw;
            }
            finally
            {
                // delete the temp files if they exist
                for (int i = 0; i < _files.Length; i++)
                {
                    try { File.Delete(TempFile(i)); }
                    catch { }
                }
            }

        }

        private void WaitForInternetConnection()
        {
            // Only a network-level failure triggers polling; the first round, with _ex still null,
            // passes straight through.
            if (_ex != null && _ex is WebException)
            {
                Log.Info("SDK", "Waiting for internet connection");
                _status = GetText.L._("Waiting for internet connection..");
                UpdateProgress(0, 1, _status);

                // Polls a fixed public page every 2 seconds with no limit and returns as soon as
                // one request succeeds.
                while (true)
                {
                    // keep trying
                    using (var client = new WebClient())
                    {
                        try
                        {
                            client.DownloadString("http://google.com");
                            break;
                        }
                        catch (Exception)
                        {
                            // ignored.
                            Sleeper.Sleep(2000);
                        }
                    }
                }
            }
        }

        private bool DownloadFiles()
        {
            _status = GetText.L._("Downloading definitions");
            UpdateProgress(0, 1, _status);

            AsyncHelper.BeginExecute(delegate
            {
                // Stops before the next URL once one fails, because DownloadFile records that
                // failure in _ex.
                for (int i = 0; i < _files.Length && _ex == null; i++)
                {
                    // Each URL writes to its own temp file, so no archive overwrites another.
                    DownloadFile(new Uri(_files[i]), TempFile(i));
                }
                _downloadWait.Set();
            });

            // Set is called once every file has finished or one has failed.
            _downloadWait.WaitOne();

            // True only when every URL downloaded. After a failure, the earlier files stay in
            // place until the finally block deletes them.
            return _ex == null;
        }

        // The first URL downloads to _tempFile, each further one to its own file beside it.
        private string TempFile(int index)
        {
            // For example, with _tempFile "C:\Temp\x.tmp", index 2 gives "C:\Temp\x.tmp2".
            return index == 0 ? _tempFile : _tempFile + index;
        }

        private void DownloadFile(Uri uri, string location)
        {
            Log.Info("SDK", string.Format("Downloading {0}", uri.AbsolutePath));

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                // 30 s to obtain the response, and 20 s for each read of the body.
                request.Timeout = REQUEST_TIME_OUT;
                request.ReadWriteTimeout = READ_TIME_OUT;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream input = response.GetResponseStream())
                    {
                      
                        // FileMode.Create truncates a file left over from an earlier round.
                        using (FileStream output = new FileStream(location, FileMode.Create))
                        {
                            byte[] buffer = new byte[READ_BUFFER_SIZE];
                            int read;
                            int totalBytesWritten = 0;
                            DateTime? lastProgressSent = null;

                            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                output.Write(buffer, 0, read);

                                totalBytesWritten += read;

                                // Reports the first chunk and then at most once per 200 ms; for
                                // example, 4096-byte reads arriving every 10 ms send roughly one
                                // update per 20 reads.
                                if (lastProgressSent == null || lastProgressSent.Value.AddMilliseconds(200) <= DateTime.Now)
                                {
                                    UpdateProgress(totalBytesWritten, response.ContentLength, _status);
                                    lastProgressSent = DateTime.Now;
                                }
                            }
                        }
                    }
                }

                // Reports this file as complete, since throttling may have skipped the final
                // chunk.
                UpdateProgress(1,1,_status);
                Log.Info("SDK", string.Format("Download Complete {0}", uri.AbsolutePath));
            }
            catch (Exception ex)
            {
                Log.Exception("SDK", ex, string.Format("Failed to download {0}", uri.AbsolutePath));
                // Recorded instead of thrown, so the download loop ends normally and _downloadWait
                // is still set.
                _ex = ex;
            }
        }

        private bool ExtractFiles()
        {
            Log.Info("SDK", "Extracting files");
            try
            {
                _status = "Extracting definitions";
                UpdateProgress(0, 1, _status);

                // The whole folder is deleted first so files from an earlier set do not mix with
                // the new one; later archives in this call then extract on top of earlier ones.
                if (Directory.Exists(_savapiDir))
                {
                    Directory.Delete(_savapiDir, true);
                }

                if (!Directory.Exists(_savapiDir))
                {
                    Directory.CreateDirectory(_savapiDir);
                }

                // Each downloaded archive is extracted in turn.
                for (int i = 0; i < _files.Length; i++)
                {
                    // A missing archive becomes an exception, which the catch below turns into a
                    // false result and another round.
                    if (!File.Exists(TempFile(i)))
                    {
                        throw new Exception(string.Format("Zip file {0} not found", TempFile(i)));
                    }

                    using (ZipFile zp = new ZipFile(TempFile(i)))
                    {
                        // Every entry is checked before anything is extracted, so one bad path rejects
                        // the whole archive before any of it is written.
                        foreach (ZipEntry entry in zp.Entries)
                        {
                            if (!IsInsideFolder(_savapiDir, entry.FileName))
                            {
                                throw new Exception(string.Format("Zip entry {0} is outside the target folder", entry.FileName));
                            }
                        }

                        // For extraction, progress switches from bytes to entry counts.
                        UpdateProgress(0,zp.Entries.Count,_status);

                        // Attached before ExtractAll so that a progress update is sent after each
                        // entry is written.
                        zp.ExtractProgress += delegate(object sender, ExtractProgressEventArgs args)
                        {
                            if (args.EventType == ZipProgressEventType.Extracting_AfterExtractEntry)
                            {
                                UpdateProgress(args.EntriesExtracted, args.EntriesTotal, _status);
                            }
                        };

                        zp.ExtractAll(_savapiDir);

                        Log.Info("SDK", "Extract Complete");
                        // An archive with no entries fails the round even though extraction ran,
                        // and the archives after it in the list are not extracted.
                        if (zp.Entries.Count == 0)
                            return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a rejected entry, is logged and returns false. _ex is not
                // set, so the next round skips the connectivity wait.
                Log.Exception("SDK", ex);
                return false;
            }
        }

        private static bool IsInsideFolder(string baseDir, string entryName)
        {
            // The root always ends in exactly one separator, so a sibling such as "C:\defs2" does
            // not pass as inside "C:\defs".
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Entry names use '/' and may contain '..', which GetFullPath resolves; for example,
            // root "C:\defs\" with "../evil.dll" gives "C:\evil.dll", which fails the prefix
            // check.
            string target = Path.GetFullPath(Path.Combine(root, entryName.Replace('/', Path.DirectorySeparatorChar)));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void UpdateProgress(long bytesComplete, long bytesTotal, string status)
        {
            // Also called from inside the AsyncHelper delegate during downloads.
            _progressDelegate(bytesComplete, bytesTotal, status);
        }
    }

}
