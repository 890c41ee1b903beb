namespace Velvenor.ZenveVik.Management.Common.Runtime
{
    public interface IRuntimeManager
    {
        VersionInfo GetVersionInfo();
    }
}
