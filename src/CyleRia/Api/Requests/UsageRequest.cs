/*
 * Enumerations naming which feature a usage report concerns and whether that use starts or stops.
 */
namespace CyleRia.Api.Requests
{
    public enum UsageAction
    {
        NONE = 0,
        av,
        startup_items,
        uninstall_applications,
        duplicates,
        junk,
        definition,
        totalscan,
        browser_scan,
    }

    public enum UsageStatus
    {
        start = 0,
        stop = 1,
    }

}
