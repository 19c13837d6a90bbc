/*
 * Three-level status scale with the values Green, Amber and Red.
 */
namespace SharedDesktop.Model
{
    public enum HealthStatus
    {
        Green,
        Amber,
        Red
    }
}
