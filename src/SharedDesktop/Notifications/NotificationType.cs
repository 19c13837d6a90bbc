/*
 * Categories a notification can carry: Info, Warning, Error, Marketing, and four feature-area
 * kinds.
 */
using System.Reflection;

namespace SharedDesktop.Notifications
{
    [Obfuscation(Exclude = false, Feature = "renaming")]
    public enum NotificationType
    {
        Info,
        Warning,
        Error,
        Marketing,
        Antivirus,
        SystemBoost,
        Vpn,
        Firewall
    }
}
