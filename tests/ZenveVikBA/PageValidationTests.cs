/*
 * Sets properties on the setup wizard's page view models and reads IsValid and GetErrors for
 * single properties. The service page tests start from values that pass and change one field each,
 * so a failure points at that field. Only the first test calls Validate; the others read IsValid
 * straight after a property changes, and setting a port back clears its error.
 */
using System.Linq;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;
using Xunit;

namespace Velvenor.ZenveVik.Tests.ZenveVikBA
{
    public class PageValidationTests
    {
        private static ServiceGeneralPageViewModel ValidServicePage()
        {
            // An absolute folder and four numeric ports; the tests below rely on this set passing
            // unchanged.
            return new ServiceGeneralPageViewModel { InstallFolder = @"C:\Program Files\Velvenor\zenveVik Manager Service", MetaDataPort = "8081", NetTcpPort = "7000", HttpPort = "7001" };
        }

        [Fact]
        public void ServicePageAcceptsFolderAndPorts()
        {
            var page = ValidServicePage();
            page.Validate();

            Assert.True(page.IsValid);
        }

        [Theory]
        [InlineData("0")]
        [InlineData("")]
        public void ServicePageRefusesInvalidPort(string port)
        {
            var page = ValidServicePage();
            // Port 0 and an empty string are each refused; restoring 7000 makes the page valid
            // again, so the error does not outlive the bad value.
            page.NetTcpPort = port;

            Assert.False(page.IsValid);
            Assert.NotEmpty(page.GetErrors("NetTcpPort").Cast<string>());
            page.NetTcpPort = "7000";
            Assert.True(page.IsValid);
        }

        [Fact]
        public void ServicePageRefusesRelativeInstallFolder()
        {
            var page = ValidServicePage();
            // A path with no drive root is treated as relative and refused.
            page.InstallFolder = @"Velvenor\Service";

            Assert.False(page.IsValid);
            Assert.NotEmpty(page.GetErrors("InstallFolder").Cast<string>());
        }

        [Fact]
        public void WebPageNeedsServiceAddressAndPort()
        {
            var page = new WebAppGeneralPageViewModel { InstallFolder = @"C:\inetpub\zenveVik", ServiceAddress = "127.0.0.1", ServicePort = "7001" };
            Assert.True(page.IsValid);

            // An empty address and a non-numeric port each put an error on their own property.
            page.ServiceAddress = "";
            page.ServicePort = "port";
            Assert.False(page.IsValid);
            Assert.NotEmpty(page.GetErrors("ServiceAddress").Cast<string>());
            Assert.NotEmpty(page.GetErrors("ServicePort").Cast<string>());
        }

        [Fact]
        public void StartPageNeedsAtLeastOneComponentChosen()
        {
            // With neither package chosen both properties carry an error; choosing Install for one
            // of them clears both, as the page becomes valid.
            var page = new StartPageViewModel { ServicePackageAction = PackageAction.None, WebPackageAction = PackageAction.None };
            Assert.False(page.IsValid);
            Assert.NotEmpty(page.GetErrors("ServicePackageAction").Cast<string>());
            Assert.NotEmpty(page.GetErrors("WebPackageAction").Cast<string>());

            page.WebPackageAction = PackageAction.Install;
            Assert.True(page.IsValid);
        }
    }
}
