namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Numeric values are spaced (2, 6, 8, 10), so ordering by value follows severity; Unknown is
    /// -1.
    /// </summary>
    public enum WindowsUpdateDataSeverity
    {
        None = 0,
        Low = 2,
        Moderate = 6,
        Important = 8,
        Critical = 10,
        Unknown = -1,
        // Used by the server's severity mapping.
        MoreInfo = 1
    }
}
