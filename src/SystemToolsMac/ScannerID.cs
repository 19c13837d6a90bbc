namespace SystemToolsMac {
    /// <summary>
    /// Explicit number ids per scanner as they may be used in the future server side for tracking.
    /// 1  System Junk
    /// 2  Large Old Files
    /// 3  Trash Tidy
    /// 4  Startup Items
    /// 5  Uninstaller
    /// 6  Duplicate Files
    /// 7  Junk Shredder
    /// 8  Antivirus Quick Scan
    /// 9  Antivirus System Scan
    /// </summary>
    public class ScannerID
    {
        /// <summary>
        /// These values may be tracked outside the app, so keep each existing number unchanged and
        /// add new scanners at the end.
        /// </summary>
        public const int SystemJunk = 1;
        public const int LargeOldFiles = 2;
        public const int TrashTidy = 3;
        public const int StartupItems = 4;
        public const int Uninstaller = 5;
        public const int DuplicateFiles = 6;
        public const int JunkShredder = 7;
        public const int AntivirusQuickScan = 8;
        public const int AntivirusSystemScan = 9;
    }
}
