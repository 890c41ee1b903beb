using System.Threading;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;
using Xunit;

namespace Velvenor.ZenveVik.Tests.ZenveVikBA
{
    /// <summary>
    /// No SQL Server runs here, so the check fails after the client's connect timeout (about 30 s
    /// for both connections); a class of its own lets it run beside the other tests.
    /// </summary>
    public class DatabaseCheckTests
    {
        [Fact]
        public void ServiceConfigPageStaysInvalidWhenDatabaseCannotBeChecked()
        {
            var page = new ServiceConfigPageViewModel { DbServer = "127.0.0.1,1", DbName = "ZenveVik_ABC" };
            page.Validate();
            Assert.False(page.IsValid);

            var completed = new ManualResetEventSlim();
            page.DatabaseValidationCompleted += sender => completed.Set();
            page.ValidateDb();

            Assert.True(completed.Wait(60000));
            Assert.False(page.DbIsValid);
            Assert.Equal(SetupTaskState.Error, page.DbValidationState);
            Assert.Contains("could not be checked", page.DbValidationMessage);
            Assert.False(page.IsValid);
        }
    }
}
