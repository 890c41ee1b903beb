/*
 * Checks that string lookups in the resources assembly return their English text, and that every
 * embedded resource sits directly under the Resources namespace.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Libraries
{
    public class LangResourceTests
    {
        [Fact]
        public void LookupsReturnTheirText()
        {
            Assert.Equal("Compliant", EnumStrings.COMPLIANCESTATE_COMPLIANT);
            Assert.Equal("Failed to add device!", ExceptionStrings.ResourceManager.GetString("ADD_DEVICE_FAILED"));
            var required = new RequiredAttribute { ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings) };
            // The resource text is a format string with the field name filled in.
            Assert.Equal("The field Name is required.", required.FormatErrorMessage("Name"));
        }

        [Fact]
        public void EveryResourceFileIsEmbeddedUnderTheResourcesNamespace()
        {
            var names = typeof(EnumStrings).Assembly.GetManifestResourceNames();

            Assert.NotEmpty(names);
            // Only one letters-only segment may follow Resources, so a dotted name would fail.
            Assert.All(names, name => Assert.Matches(new Regex(@"^Velvenor\.ZenveVik\.Management\.Lang\.Resources\.[A-Za-z]+\.resources$"), name));
        }
    }
}
