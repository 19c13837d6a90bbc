/*
 * Contract for updating to a given VersionItem, either blocking or in Begin/End asynchronous
 * style, with status changes raised through UpdateStatusChanged.
 */
using CyleRia.Api.Requests;
using System;

namespace SharedDesktop.SoftwareUpdate
{
    public interface IUpdateHandler
    {
        event EventHandler<UpdateStatusEventArgs> UpdateStatusChanged;
        void Update(VersionItem newVersion);
        IAsyncResult BeginUpdate(VersionItem newVersion, AsyncCallback callback);
        void EndUpdate(IAsyncResult result);
    }
}
