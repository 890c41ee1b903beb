using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's managed host loads the assembly named in BootstrapperCore.config and creates this class.
[assembly: BootstrapperApplication(typeof(Velvenor.ZenveVik.Management.ZenveVikBA.ZenveVikBA))]
