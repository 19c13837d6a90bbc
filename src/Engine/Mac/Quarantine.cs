/*
 * Keeps a list of quarantined files in step with a helper client that does the file work, and
 * shows an alert whenever a quarantine step reports an error. The single instance starts the
 * helper's quarantine store, wires the alert handlers and loads the current items before any
 * caller can use it. QuarantineItems, PurgeItems and RestoreItems each run on a worker task and
 * handle one file at a time, blocking until the helper's callback answers before going on to the
 * next. Items is shared between these callbacks and callers under ListLock, and the events and
 * progress reports are sent to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using AppKit;
using Foundation;

using Utilizr.Logging;
using Utilizr.Info;

using System.Threading.Tasks;
using System.IO;

using ixvaZo;

namespace Engine.Mac
{
    public class Quarantine : NSObject
    {
        /// <summary>
        /// Created on first use by Instance; the getter does no locking of its own.
        /// </summary>
        private static Quarantine _instance;
        /// <summary>
        /// Folder handed to the helper's QuarantineInit as the store for quarantined files.
        /// </summary>
        private static string _quarantineDirectory = Path.Combine(AppInfo.DataDirectory, "quarantine");

        /// <summary>
        /// Filled and emptied from helper callbacks, which take ListLock for each change; code that
        /// reads it should take the same lock.
        /// </summary>
        public List<QuarantineListItem> Items { get; private set; } = new List<QuarantineListItem>();
        private object ListLock = new object();

        /// <summary>
        /// Blocks the calling thread twice, once until QuarantineInit answers and once inside
        /// RefreshList, so the first access to Instance waits for the helper to reply.
        /// </summary>
        private Quarantine()
        {
            var mre = new ManualResetEventSlim();
            SSApp.HelperClient.QuarantineInit(_quarantineDirectory, (err) =>
            {
                if (err != null)
                    Log.Info("QuarantineInit", err.ToString());
        
                mre.Set();
            });
            // An init error is only logged, and construction goes on to load the list anyway.
            mre.Wait();

            // The alert handlers are attached before RefreshList runs, so a load failure during
            // construction already has an alert to show.
            LoadError += (sender, e) => 
            {
                NSAlert alert = new NSAlert();
                alert.InformativeText = e.ToString();
                alert.MessageText = GetText.L._("There was an error loading the list of Quarantine items.");
                alert.AddButton(GetText.L._("OK"));
                alert.RunModal();
            };

            AddError += (sender, e) =>
            {
                NSAlert alert = new NSAlert();
                alert.InformativeText = e.ToString();
                alert.MessageText = GetText.L._("There was an error adding the file to Quarantine.");
                alert.AddButton(GetText.L._("OK"));
                alert.RunModal();
            };

            RemoveError += (sender, e) =>
            {
                NSAlert alert = new NSAlert();
                alert.InformativeText = e.ToString();
                alert.MessageText = GetText.L._("There was an error removing the quarantined file.");
                alert.AddButton(GetText.L._("OK"));
                alert.RunModal();
            };

            RestoreError += (sender, e) =>
            {
                NSAlert alert = new NSAlert();
                alert.InformativeText = e.ToString();
                alert.MessageText = GetText.L._("There was an error restoring the quarantined file.");
                alert.AddButton(GetText.L._("OK"));
                alert.RunModal();
            };

            RefreshList();
        }

        public static Quarantine Instance
        {
            // The first call builds the object, including both blocking helper calls.
            get { return _instance ?? (_instance = new Quarantine()); }
        }

        public event EventHandler<NSError> LoadError;
        public event EventHandler<NSError> AddError;
        public event EventHandler<NSError> RemoveError;
        public event EventHandler<NSError> RestoreError;

        public event EventHandler<QuarantineListItem> Added;
        public event EventHandler<QuarantineListItem> Removed;

        /// <summary>
        /// Replaces the whole of Items with what the helper reports, waiting until its callback has
        /// run.
        /// </summary>
        private void RefreshList()
        {
            var mre = new ManualResetEventSlim();
            SSApp.HelperClient.QuarantineGetItems((i, e) =>
            {
                // Items is cleared before the error check, so after a failed load the list is
                // empty and not stale.
                lock (ListLock)
                    Items.Clear();

                if (e == null)
                {
                    if (i != null)
                    {
                        lock (ListLock)
                        {
                            foreach (var q in i)
                                Items.Add(new QuarantineListItem(q));
                        }
                    }

                    mre.Set();
                }
                else
                {
                    // The wait is released before logging and the event, so RefreshList can return
                    // before the LoadError alert appears.
                    mre.Set();
                    Log.Error("QuarantineGetItems error: " + e);
                    InvokeOnMainThread(() => 
                    {
                        LoadError?.Invoke(this, e);
                    });
                }
            });
            mre.Wait();
        }

        /// <summary>
        /// Sends each scan result to the helper in turn and returns only the results it confirmed
        /// by sending back an item; an empty array returns an empty list.
        /// </summary>
        public async Task<List<ScanFileResult>> QuarantineItems(Action<float> progress, params ScanFileResult[] items)
        {
            List<ScanFileResult> successful = await Task.Factory.StartNew(() =>
            {
                var res = new List<ScanFileResult>();
                
                var slim = new ManualResetEventSlim();
                // Kept as a float so that counter / count divides as floats: with 4 items the
                // second report is 2 / 4.0 = 0.5 and not 0.
                float count = items.Length;
                int counter = 0;

                foreach (var item in items)
                {
                    // One event is reused for every item, so it is reset before each request and
                    // then waited on.
                    slim.Reset();
                    // A missing malware name or type is swapped for a fixed fallback string before
                    // it is sent to the helper.
                    SSApp.HelperClient.QuarantineMoveFile(item.FilePath, item.MalwareName ?? "non", item.MalwareType ?? "test", item.AdditionalInfo, (retItem, err) =>
                    {
                        if (err == null)
                        {
                            if (retItem != null)
                            {
                                // A success with no returned item adds nothing and raises no
                                // event, but it still counts toward progress.
                                var qItem = new QuarantineListItem(retItem);
                                lock (ListLock)
                                    Items.Add(qItem);
                                res.Add(item);
                                slim.Set();
                                InvokeOnMainThread(() =>
                                {
                                    Added?.Invoke(this, qItem);
                                });
                            }
                            else
                                slim.Set();
                        }
                        else
                        {
                            Log.Error("QuarantineMoveFile error: " + err);
                            slim.Set();
                            InvokeOnMainThread(() =>
                            {
                                AddError?.Invoke(this, err);
                            });
                        }
                    });
                    // Blocks the worker task until the callback has set the event on each of its
                    // paths.
                    slim.Wait();

                    counter++;

                    InvokeOnMainThread(() =>
                    {
                        progress?.Invoke(counter / count);
                    });
                }

                return res;
            }).ConfigureAwait(false);

            // Always report completion, even for an empty array where the loop never runs. Because
            // of ConfigureAwait(false), this code can run on a pool thread, so the report goes to
            // the main thread as the loop's reports do.
            InvokeOnMainThread(() =>
            {
                progress?.Invoke(1);
            });

            return successful;
        }

        /// <summary>
        /// Asks the helper to delete each item for good, removing the items it confirms from Items
        /// and returning them.
        /// </summary>
        public async Task<List<QuarantineListItem>> PurgeItems(Action<float> progress, params QuarantineListItem[] items)
        {
            List<QuarantineListItem> successful = await Task.Factory.StartNew(() =>
            {
                var res = new List<QuarantineListItem>();

                float count = items.Length;
                int counter = 0;

                foreach (var i in items)
                {
                    // A null callback argument means success; anything else is the error that is
                    // raised through RemoveError.
                    var mre = new ManualResetEventSlim(false);
                    SSApp.HelperClient.QuarantineDeleteItem(i.Item, (obj) =>
                    {
                        if (obj == null)
                        {

                            // The matching entry is taken out of Items only after the helper
                            // confirms the delete, so failed items stay listed.
                            lock (ListLock)
                                Items.Remove(i);
                            res.Add(i);
                            mre.Set();

                            InvokeOnMainThread(() =>
                            {
                                Removed?.Invoke(this, i);
                            });
                        }
                        else
                        {
                            mre.Set();
                            Log.Error("QuarantineDeleteItem error: " + obj);

                            InvokeOnMainThread(() =>
                            {
                                RemoveError?.Invoke(this, obj);
                            });
                        }
                    });
                    mre.Wait();

                    counter++;
                    InvokeOnMainThread(() =>
                    {
                        progress?.Invoke(counter / count);
                    });
                }

                return res;
            });

            // With no ConfigureAwait this resumes on the context that was captured at the await,
            // so the final report is sent there without InvokeOnMainThread.
            progress?.Invoke(1);

            return successful;
        }

        /// <summary>
        /// Works like PurgeItems, but it asks the helper to put each file back where it was, and
        /// errors go through RestoreError.
        /// </summary>
        public async Task<List<QuarantineListItem>> RestoreItems(Action<float> progress, params QuarantineListItem[] items)
        {

            List<QuarantineListItem> successful = await Task.Factory.StartNew(() =>
            {
                var res = new List<QuarantineListItem>();

                float count = items.Length;
                int counter = 0;

                foreach (var i in items)
                {
                    var mre = new ManualResetEventSlim(false);
                    SSApp.HelperClient.QuarantineRestoreItem(i.Item, (obj) =>
                    {
                        if (obj == null)
                        {
                            lock (ListLock)
                                Items.Remove(i);
                            res.Add(i);
                            mre.Set();

                            InvokeOnMainThread(() =>
                            {
                                // A restored item also raises Removed, because it leaves the
                                // quarantine list just as a purged one does.
                                Removed?.Invoke(this, i);
                            });
                        }
                        else
                        {
                            mre.Set();
                            Log.Error("QuarantineRestoreItem error: " + obj);

                            InvokeOnMainThread(() =>
                            {
                                RestoreError?.Invoke(this, obj);
                            });
                        }
                    });
                    mre.Wait();

                    counter++;
                    InvokeOnMainThread(() =>
                    {
                        progress?.Invoke(counter / count);
                    });
                }

                return res;
            });

            // Sends the final report of 1 even when items is empty and no report came from the
            // loop.
            progress?.Invoke(1);

            return successful;
        }
    }
}
