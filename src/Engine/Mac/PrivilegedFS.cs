/*
 * Removes a path via the helper client, blocking until its completion callback fires.
 */
using System;
using System.Threading;
using Extensions;
using Foundation;
using SystemToolsMac.Wrappers;

namespace Engine.Mac {
    public static class PrivilegedFS {
        public static void RemoveItemAtPath (string path) {

            Exception ex = null;
            using (var removeDone = new ManualResetEvent(false)) {
                SSApp.HelperClient.FSRemoveItemAtPath (path, (error) => {
                    ex = error.ToException();
                    removeDone.Set ();
                });
                removeDone.WaitOne ();
            }
            // The error is captured in the callback but thrown only after the wait, so it reaches
            // this method's caller.
            if (ex != null)
                throw ex;
        }
    }
}
