/*
 * Maps a severity number to one of four warning states at quarter steps, and maps each state to a
 * display colour.
 */
using AppKit;

namespace Util
{
    public static class WarningStateExtensions
    {
        /// <summary>
        /// Each threshold is an exclusive upper bound: 0.25 gives Warning, 0.5 gives High and 0.75
        /// gives Severe. Negative values give Ok, and NaN fails every comparison, so it ends as
        /// Severe.
        /// </summary>
        public static WarningState ToState(this float severity)
        {
            if (severity < 0.25)
                return WarningState.Ok;
            else if (severity < 0.5)
                return WarningState.Warning;
            else if (severity < 0.75)
                return WarningState.High;

            return WarningState.Severe;
        }

        public static WarningState ToState(this double severity)
        {
            // The double is narrowed to float so both overloads share the same thresholds.
            var floatSeverity = (float)severity;
            return floatSeverity.ToState();
        }
            
        public static NSColor Color(this WarningState state)
        {
            switch (state) {
            case WarningState.Ok:
                return ColorHelper.GREEN_COLOR;
            case WarningState.Warning:
                return ColorHelper.YELLOW_COLOR;
            case WarningState.High:
                return ColorHelper.AMBER_COLOR;
            case WarningState.Severe:
            // Any unlisted value shares Severe's red.
            default:
                return ColorHelper.RED_COLOR;
            }
        }
    }
}
