/*
 * Four warning levels, from Ok through Warning and High to Severe.
 */
namespace Util
{
    public enum WarningState 
    {
        Ok,
        Warning,
        High,
        Severe
    }
}
