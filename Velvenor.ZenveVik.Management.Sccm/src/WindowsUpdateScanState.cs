namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Starts at 1; a zero default matches no named member.
    /// </summary>
    public enum WindowsUpdateScanState
    {
        Success = 1,
        Error = 2,
        Unknown = 3,
        // Used by the server's state mapping; not read from the site database.
        Scanning = 4
    }
}
