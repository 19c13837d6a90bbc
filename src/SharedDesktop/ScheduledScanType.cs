/*
 * Which kind of scan a schedule runs: Quick or Full.
 */
using System.Reflection;

namespace SharedDesktop
{
    [Obfuscation(Exclude = false, Feature = "renaming")]
    public enum ScheduledScanType
    {
        Quick,
        Full
    }
}
