/*
 * Checks for and applies software updates, either hourly from a timer while the user is logged in
 * or on request. CheckForUpdatesAsync sets a busy flag under a lock and runs CheckForUpdates on a
 * worker. While the flag is set, overlapping calls return null instead. The check normalises the
 * release stream and then either takes a URL from a local override file or asks the API for the
 * newest version of that stream. It passes a newer version to the IUpdateHandler, and reports the
 * outcome through events that carry whether the user started the check.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;
using Utilizr;
using Utilizr.Async;
using Utilizr.Info;
using Utilizr.Logging;
using Utilizr.Rest;
using Action = Utilizr.Async.Action;
using CyleRia.Api;
using CyleRia.Api.Requests;

namespace SharedDesktop.SoftwareUpdate
{
    //Uses a threading timer (instead of a Windows specific Timer) to avoid unneccessary GUI coupling
    //If an update is available, automatically uses that. If not, silently ends.
    public class UpdateManager
    {
        /// <summary>
        /// These four values are the only streams CheckForUpdates accepts.
        /// </summary>
        public const string RELEASE_LIVE = "live";
        public const string RELEASE_INTERNAL = "internal";
        public const string RELEASE_BETA = "beta";
        public const string RELEASE_PPI = "ppi";

        private AppState _appState;
        private Timer _updatePoller;
        private IUpdateHandler _updateHandler;
        /// <summary>
        /// Set to true under BUSY_LOCK and reset in the worker's finally block, so it covers the
        /// whole check.
        /// </summary>
        private bool _busy;
        private Object BUSY_LOCK = new object();

        public UpdateManager(AppState appState, IUpdateHandler updateHandler)
        {
            _appState = appState;
            _updateHandler = updateHandler;
            _updateHandler.UpdateStatusChanged += (sender, args) => OnUpdateStatusChanged(args);
            // The first poll comes one hour after construction, and polls then repeat hourly. They
            // use the stream saved in Settings, and a poll is skipped entirely while logged out.
            _updatePoller = new Timer(o =>
            {
                if (_appState.IsLoggedIn)
                    CheckForUpdatesAsync(Loadable<Settings>.Instance.ReleaseStream);
            }, null, 60 * 60 * 1000, 60 * 60 * 1000); //check for updates every hour by default
        }

        public event UpdateEventHandler RestartRequired;
        public event UpdateEventHandler NoUpdateRequired;
        public event UpdateFailedHandler UpdateFailed;
        public event UpdateEventHandler UpdatedSuccessfully;
        public event EventHandler<UpdateStatusEventArgs> UpdateStatusChanged;
        public event UpdateEventHandler UpdatesFound;
        public event EventHandler CheckingForUpdates;

        public IUpdateHandler UpdateHandler
        {
            get { return _updateHandler; }
        }

        public bool IsBusy
        {
            get { return _busy; }
        }

        /// <summary>
        /// A null return means another check was running. The caller's callback then never runs,
        /// and there is no result to pass to EndCheckForUpdates.
        /// </summary>
        public IAsyncResult CheckForUpdatesAsync(string releaseStream, bool isUserAction = false, AsyncCallback callback = null)
        {
            lock (BUSY_LOCK)
            {
                if (_busy)
                {
                    Log.Info("UPDATE", "Updater is busy, not performing update");
                    return null;
                }
                Log.Info("UPDATE", "Checking for software updates");
                OnCheckingForUpdates();
                // Set under the lock, so a check that starts before the worker runs finds it busy.
                _busy = true;

                // The catch logs the error, raises UpdateFailed, and rethrows. The exception
                // therefore reaches whatever later ends this async call, and the finally block
                // still clears the busy flag.
                return AsyncHelper.BeginExecute(() =>
                {
                    try
                    {
                        CheckForUpdates(releaseStream, isUserAction);
                    }
                    catch (Exception e)
                    {
                        Log.Exception("UPDATE", e);
                        OnUpdateFailed(e, isUserAction);
                        throw;
                    }
                    finally
                    {
                        _busy = false;
                    }
                }, callback);
            }
        }

        /// <summary>
        /// Pass the IAsyncResult returned by CheckForUpdatesAsync, and only when it was not null.
        /// </summary>
        public void EndCheckForUpdates(IAsyncResult result)
        {
            AsyncHelper.EndExecute(result);
        }

        private void CheckForUpdates(string releaseStream, bool isUserAction)
        {
            // For example, "beta" is kept, while "Beta" or "nightly" are logged and replaced with
            // "live".
            if (!(new[] { RELEASE_BETA, RELEASE_INTERNAL, RELEASE_LIVE, RELEASE_PPI }).Contains(releaseStream))
            {
                Log.Info("UPDATE", "Invalid release string {0}, using {1} instead", releaseStream, RELEASE_LIVE);
                releaseStream = RELEASE_LIVE;
            }

            #region override

            // If update.override.txt exists in the data directory, its whole text is used as the
            // download URL. The API is skipped, and the version is set to 999.999.999 so the item
            // reads as newer than any installed build.
            string updateOverride = Path.Combine(AppInfo.DataDirectory, "update.override.txt");
            if (File.Exists(updateOverride))
            {
                string url = File.ReadAllText(updateOverride);
                // UpdatedSuccessfully is raised only after Update returns. An exception from
                // Update goes to the catch in CheckForUpdatesAsync and becomes UpdateFailed.
                UpdateHandler.Update(new VersionItem()
                {
                    url = url,
                    version = "999.999.999"
                });
                OnUpdatedSuccessfully(isUserAction);
                return;
            }

            #endregion

            var req = new GetVersionRequest();
            var resp = _appState.APIClient.ExecuteRequest(req);

            // Picks the entry for the normalised stream from the API response.
            var item = resp.Result.GetItemByReleaseStream(releaseStream);

            Log.Info("UPDATE", "current version={0}, latest version={1}", _appState.ApplicationVersion, item.version);
            // A strictly newer version is required, so an equal version counts as up to date and
            // raises NoUpdateRequired.
            if (item.version.ToVersion() > _appState.ApplicationVersion)
            {
                Log.Info("UPDATE", "New version available");
                UpdateHandler.Update(item);
                OnUpdatedSuccessfully(isUserAction);
            }
            else
            {
                Log.Info("UPDATE", "Already up to date");
                OnNoUpdateRequired(isUserAction);
            }
        }

        /// <summary>
        /// Only raises RestartRequired, and leaves the actual restart to its handlers.
        /// </summary>
        public void RequestApplicationRestart(bool isUserAction = false)
        {
            OnRestartRequired(isUserAction);
        }

        protected virtual void OnRestartRequired(bool isUserAction)
        {
            if (RestartRequired == null) return;
            RestartRequired(this, isUserAction);
        }

        protected virtual void OnNoUpdateRequired(bool isUserAction)
        {
            if (NoUpdateRequired == null) return;
            NoUpdateRequired(this, isUserAction);
        }

        protected virtual void OnUpdateFailed(Exception ex, bool isUserAction)
        {
            if (UpdateFailed == null) return;
            UpdateFailed(this, ex, isUserAction);
        }

        protected virtual void OnUpdatedSuccessfully(bool isUserAction)
        {
            if (UpdatedSuccessfully == null) return;
            UpdatedSuccessfully(this, isUserAction);
        }

        protected virtual void OnUpdateStatusChanged(UpdateStatusEventArgs statusArgs)
        {
            if (UpdateStatusChanged == null) return;
            UpdateStatusChanged(this, statusArgs);
        }

        protected virtual void OnUpdatesFound(bool isUserAction)
        {
            if (UpdatesFound == null) return;
            UpdatesFound(this, isUserAction);
        }

        protected void OnCheckingForUpdates()
        {
            if (CheckingForUpdates == null) return;
            CheckingForUpdates(this, new EventArgs());
        }
    }

    /// <summary>
    /// Carries a status text and a progress value from the update handler. UpdateManager re-raises
    /// it unchanged as UpdateStatusChanged.
    /// </summary>
    public class UpdateStatusEventArgs : EventArgs
    {
        public UpdateStatusEventArgs()
        {

        }
        public string Status { get; set; }
        public double Progress { get; set; }
    }
}
