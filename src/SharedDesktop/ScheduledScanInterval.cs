/*
 * How often a scheduled scan repeats: Monthly, BiWeekly or Weekly.
 */
using System.Reflection;

namespace SharedDesktop
{
    [Obfuscation(Exclude = false, Feature = "renaming")]
    public enum ScheduledScanInterval
    {
        Monthly,
        BiWeekly,
        Weekly
    }
}
