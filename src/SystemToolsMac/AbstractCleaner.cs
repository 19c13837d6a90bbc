using System;
using SystemToolsMac.Interfaces;
using Utilizr.Async;
using Utilizr.Logging;

namespace SystemToolsMac {
    /// <summary>
    /// Note that all events are invoked in a background thread.
    /// </summary>
    public abstract class AbstractCleaner<T> where T : EventArgs {
        /// <summary>
        /// Either action may be null, in which case a refused delete falls back to a root shell
        /// "rm".
        /// </summary>
        public AbstractCleaner(Action<IFileInfo> customIFileDeleteAction, Action<IDirectoryInfo> customIDirectoryDeleteAction) {
            CustomIFileDeleteAction = customIFileDeleteAction;
            CustomIDirectoryDeleteAction = customIDirectoryDeleteAction;
        }

        #region Events
        /// <summary>
        /// Called before the first CleanerStarted, before the first  scanner is called
        /// Executed in a background thread
        /// </summary>
        public event EventHandler CleanerStarted;

        /// <summary>
        /// Called after each scanner is completed
        /// Executed in a background thread
        /// </summary>
        public event EventHandler<T> CleanerProgress;

        /// <summary>
        /// Called after the last scanner is finished
        /// Executed in a background thread
        /// </summary>
        public event EventHandler<AbstractCleaningCompleteEventArgs> CleanerCompleted;
        #endregion

        #region Properties
        /// <summary>
        /// If true, the cleaner will continue adiitional other cleaning.
        /// IE once this is set to false, the currently executing scanner will
        /// be completed but not additional ones will be ran.
        /// </summary>
        public virtual bool ContinueCleaning { get; set; }

        /// <summary>
        /// True while cleaning.
        /// </summary>
        public bool IsCleaning { get; private set; }

        /// <summary>
        /// Custom action when deleting an IFileInfo that requires privileged access.
        /// </summary>
        public Action<IFileInfo> CustomIFileDeleteAction { get; set; }

        /// <summary>
        /// Custom action when deleting an IDirectoryInfo that requires privileged access.
        /// </summary>
        public Action<IDirectoryInfo> CustomIDirectoryDeleteAction { get; set; }
        #endregion

        #region Cleaning Methods
        internal abstract void Implementation();

        /// <summary>
        /// Delete an <see cref="DeleteIFileItem(IFileInfo)"/> <see cref="IFileInfo"/>.
        /// Will attempt to cleanup any files that requries privilaged access by invoking the pre-given action.
        /// </summary>
        /// <param name="iFile"></param>
        protected void DeleteIFileItem(IFileInfo iFile)
        {
            // The normal delete is tried first; only an UnauthorizedAccessException escalates, and
            // every other exception reaches the caller.
            try
            {
                iFile.Delete();
            }
            catch (System.UnauthorizedAccessException)
            {
                if (CustomIFileDeleteAction == null)
                {
                    // Uses -f so a file that is already gone does not make the shell fail; the
                    // path is quoted because it goes through "sh -c".
                    Auth.ExecuteSHPrivileged("rm", $"-f {QuoteForShell(iFile.FullName)}");
                }
                else {
                    CustomIFileDeleteAction(iFile);
                }
            }
        }

        /// <summary>
        /// Delete an <see cref="DeleteIDirectoryItem(IDirectoryInfo)"/> <see cref="IDirectoryInfo"/>.
        /// Will attempt to cleanup any files that requries privilaged access by invoking the pre-given action.
        /// </summary>
        /// <param name="directory"></param>
        protected void DeleteIDirectoryItem(IDirectoryInfo directory)
        {
            try
            {
                // Recursive delete, so the whole bundle or folder goes, not just an empty
                // directory.
                directory.Delete(true);
            }
            catch (System.UnauthorizedAccessException)
            {
                if (CustomIDirectoryDeleteAction == null)
                {
                    // Uses -rf to match the recursive managed delete; the quoting keeps spaces and
                    // shell characters in the path literal.
                    Auth.ExecuteSHPrivileged("rm", $"-rf {QuoteForShell(directory.FullName)}");
                }
                else {
                    CustomIDirectoryDeleteAction(directory);
                }
            }
        }

        /// <summary>
        /// Wraps the path in single quotes and turns each embedded quote into '\''. For example, a
        /// path of It's becomes 'It'\''s'. A null path becomes ''.
        /// </summary>
        private static string QuoteForShell(string path)
        {
            return "'" + (path ?? string.Empty).Replace("'", "'\\''") + "'";
        }
        #endregion

        /// <summary>
        /// Start the cleaning aysnc.
        /// Will return False if there is an error starting the async action.
        /// </summary>
        /// <returns><c>true</c>, if scanning async was started, <c>false</c> otherwise.</returns>
        public bool StartCleaningAsync()
        {
            try
            {
                // Set before the background work starts, so a StopCleaning call that arrives early
                // is not overwritten later.
                ContinueCleaning = true;

                AsyncHelper.BeginExecute(StartCleaningImpl, null, true, null);
                return true;
            }
            catch (Exception e)
            {
                // Only a failure to queue the work is caught here; errors inside the work are
                // logged by StartCleaningImpl.
                Log.Exception(e);
            }
            return false;
        }

        internal void StartCleaningImpl()
        {
            try
            {
                IsCleaning = true;

                OnCleanerStarted();

                Implementation();
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
            finally
            {
                // Raised even after an exception, so listeners always get a completion event.
                OnCleanerCompleted();

                IsCleaning = false;
            }
        }

        /// <summary>
        /// Stops the cleaning async operation.
        /// Does not immediately stop, just sets <see cref="ContinueCleaning"/> to false
        /// which means the currently cleaner will be completed, but no other
        /// cleaners will be executed.
        /// Completed event will be raised even if manually stopped.
        /// </summary>
        public void StopCleaning()
        {
            ContinueCleaning = false;
        }

        protected virtual void OnCleanerStarted()
        {
            if (CleanerStarted != null)
                CleanerStarted(this, new EventArgs());
        }

        protected virtual void OnCleanerProgress(T args)
        {
            if (CleanerProgress != null)
                CleanerProgress(this, args);
        }

        protected virtual void OnCleanerCompleted()
        {
            // Stopped means ContinueCleaning was false at completion, either from StopCleaning or
            // from a subclass clearing it.
            bool stopped = !ContinueCleaning;

            if (CleanerCompleted != null)
                CleanerCompleted(this, new AbstractCleaningCompleteEventArgs(stopped));
        }
    }
}
