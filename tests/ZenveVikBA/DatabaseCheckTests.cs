using System.Threading;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;
using Xunit;

namespace Velvenor.ZenveVik.Tests.ZenveVikBA
{
    public class DatabaseCheckTests
    {
        [Fact]
        public void ServiceConfigPageStaysInvalidWhenDatabaseCannotBeChecked()
        {
            // SQL Server names are at most 128 characters, so the client refuses this one at once;
            // a server that cannot be reached fails the same way, after a connect timeout.
            var page = new ServiceConfigPageViewModel { DbServer = new string('s', 129), DbName = "ZenveVik_ABC" };
            page.Validate();
            Assert.False(page.IsValid);

            var completed = new ManualResetEventSlim();
            page.DatabaseValidationCompleted += sender => completed.Set();
            page.ValidateDb();

            Assert.True(completed.Wait(10000));
            Assert.False(page.DbIsValid);
            Assert.Equal(SetupTaskState.Error, page.DbValidationState);
            Assert.Contains("could not be checked", page.DbValidationMessage);
            Assert.False(page.IsValid);
        }
    }
}
