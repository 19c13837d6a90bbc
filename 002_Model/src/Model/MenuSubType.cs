namespace Model
{
    /// <summary>
    /// Second-level menu entries, each under one MenuType.
    /// </summary>
    public enum MenuSubType
    {
        SmartScan,
        QuickScan,
        SystemScan,
        Quarantine,
        Whitelist,
        RealtimeProtection,
        StartupPrograms,
        UninstallApplications,
        BrowserManager,
        Duplicates,
        JunkShredder,
        Vpn,
        Firewall,
    }
}
