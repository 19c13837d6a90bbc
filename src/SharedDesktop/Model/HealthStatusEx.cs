/*
 * Highest returns Red if any status is Red, else Amber if any is Amber, else Green, so {Green,
 * Amber} gives Amber and an empty array gives Green.
 */
using System.Linq;

namespace SharedDesktop.Model
{
    public static class HealthStatusEx
    {
        public static HealthStatus Highest(this HealthStatus[] statuses) {
            var value = HealthStatus.Green;

            if (statuses.Any(p => p == HealthStatus.Red)) {
                value = HealthStatus.Red;
            }
            else if (statuses.Any(p => p == HealthStatus.Amber)) {
                value = HealthStatus.Amber;
            }

            return value;
        }
    }
}
