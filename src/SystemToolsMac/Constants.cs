namespace SystemToolsMac
{
    public static class Constants
    {
        /// <summary>
        /// Scanner ids of the scanners that name them through this enum (see ScannerID).
        /// </summary>
        public enum ScannerType
        {
            LargeOldFile = ScannerID.LargeOldFiles,
            StartupItems = ScannerID.StartupItems
        }
    }
}
