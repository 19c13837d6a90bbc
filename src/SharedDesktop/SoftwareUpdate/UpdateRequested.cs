/*
 * Callback shapes for update events, each carrying whether a user action triggered it, plus the
 * exception or target version.
 */
using CyleRia.Api.Requests;

namespace SharedDesktop.SoftwareUpdate
{
    public delegate void UpdateEventHandler(object sender, bool isUserAction);
    public delegate void UpdateFailedHandler(object sender, System.Exception ex, bool isUserAction);
    public delegate void UpdateRequired(object sender, VersionItem newVersion, bool isUserAction);
}
