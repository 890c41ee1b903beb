namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Unknown is the last value, 7; insert new classifications before it with care.
    /// </summary>
    public enum WindowsUpdateDataClassification
    {
        SecurityUpdates = 0,
        Updates = 1,
        UpdateRollups = 2,
        CriticalUpdates = 3,
        DefinitionUpdates = 4,
        FeaturePacks = 5,
        ServicePacks = 6,
        Unknown = 7,
        // Category names parsed as well; EssentialSetup is used by the server's mapping only.
        EssentialSetup = 8,
        Drivers = 9,
        Tools = 10
    }
}
