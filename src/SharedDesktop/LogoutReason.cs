/*
 * Why a session ended: the user's own action or an API error.
 */
using System.Reflection;

namespace SharedDesktop
{
    [Obfuscation(Exclude = false, Feature = "renaming")]
    public enum LogoutReason
    {
        UserAction,
        APIError
    }
}
