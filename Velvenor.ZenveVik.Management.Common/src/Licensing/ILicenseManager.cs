/*
 * Gives clients the licence the server currently runs under.
 */
namespace Velvenor.ZenveVik.Management.Common.Licensing
{
    public interface ILicenseManager
    {
        LicenseInfo GetLicenseInfo();
    }
}
