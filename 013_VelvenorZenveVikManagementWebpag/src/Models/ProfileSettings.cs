namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// The web console settings of the user's profile, read from the JSON the server puts into the
    /// ZenveVikWebClientProfileSetting claim (see ProfileSettingsManager). The console reads no
    /// setting from it, so none is declared.
    /// </summary>
    public class ProfileSettings
    {
    }
}
