/*
 * Tests that need the administrator either call ClientStart.SignIn or only touch
 * ClientStart.Context, which builds the contexts without signing in. Tests that set a principal
 * end with Logout, so a later test does not start with it.
 */
using System;
using Beldelin.PromotionalOffice.Common.Licensing;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.ErrorHandling;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Csla;
using Csla.Security;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Start
{
    // Login of the installed administrator, its refusals and logout; the service bus
    // principal on the company database; an error report stored in the management database.
    public class LoginTests
    {
        [Fact]
        public void LoginIsRefusedForAWrongPasswordAndByTheLicenceForTheRightOne()
        {
            // The contexts are built, and any principal left by an earlier test is dropped before
            // logging in.
            _ = ClientStart.Context;
            PromotionalOfficeClientPrincipal.Logout();

            // A wrong password fails with LogonFailedException, whose message is the key
            // "LoginError".
            var wrong = Assert.Throws<LogonFailedException>(() => PromotionalOfficeClientPrincipal.Login(ClientStart.CompanyName, ClientStart.AdminName, "wrong"));
            Assert.Equal("LoginError", wrong.Message);
            Assert.Throws<LogonFailedException>(() => PromotionalOfficeClientPrincipal.Login("no such company", ClientStart.AdminName, ClientStart.AdminPassword));
            // CheckLoginData throws InvalidOperationException for a wrong password, where Login
            // throws LogonFailedException; with the right one it returns the administrator as
            // UserId 1.
            Assert.Throws<InvalidOperationException>(() => PromotionalOfficeClientPrincipal.CheckLoginData(ClientStart.CompanyName, ClientStart.AdminName, "wrong"));
            Assert.Equal(1L, PromotionalOfficeClientPrincipal.CheckLoginData(ClientStart.CompanyName, ClientStart.AdminName, ClientStart.AdminPassword).UserId);

            // No licence is installed, so the right password is refused by the licence check.
            var refused = Assert.Throws<PromotionalOfficeLicenseException>(() => PromotionalOfficeClientPrincipal.Login(ClientStart.CompanyName, ClientStart.AdminName, ClientStart.AdminPassword));
            // After the licence refusal no principal is kept, so the user stays unauthenticated.
            Assert.Equal("Licensenotfound", refused.Message);
            Assert.IsType<UnauthenticatedPrincipal>(ApplicationContext.User);
        }

        [Fact]
        public void AdministratorIdentityLoadsAndLogoutDropsIt()
        {
            ClientStart.SignIn();
            // Read after SignIn, when the administrator is the current user.
            var user = PromotionalOfficePrincipalBase.User;
            Assert.True(ApplicationContext.User.Identity.IsAuthenticated);
            // The identity name joins company and login name with a backslash.
            Assert.Equal("demo\\admin", ApplicationContext.User.Identity.Name);
            Assert.Equal(ClientStart.DatabaseIdentifier, user.DatabaseIdentifier);
            using (var manager = Database.GetConnectionManager())
            using (var command = manager.CreateCommand())
            {
                Assert.Equal("PromotionalOfficeCompany", manager.Connection.Database);
                command.CommandText = "SELECT LastLogin FROM [User] WHERE UserId = 1";
                // Loading the identity in SignIn writes LastLogin, so a value within the last five
                // minutes shows it was stored.
                Assert.True((DateTime)command.ExecuteScalar() > DateTime.Now.AddMinutes(-5));
            }

            PromotionalOfficeClientPrincipal.Logout();
            Assert.False(ApplicationContext.User.Identity.IsAuthenticated);
            Assert.Null(PromotionalOfficePrincipalBase.User);
        }

        [Fact]
        public void ServiceBusPrincipalActsAsSupportOnTheCompanyDatabase()
        {
            _ = ClientStart.Context;
            // The principal is loaded from the database identifier alone, without password or
            // licence, and its name is upper case.
            PromotionalOfficeServiceBusPrincipal.LoadPrincipal(ClientStart.DatabaseIdentifier);
            Assert.IsType<PromotionalOfficeServiceBusPrincipal>(ApplicationContext.User);
            Assert.Equal("DEMO\\SUPPORT", ApplicationContext.User.Identity.Name);
            using (var manager = Database.GetConnectionManager())
            {
                Assert.Equal("PromotionalOfficeCompany", manager.Connection.Database);
            }
            // Drops the principal so the next test does not run as support.
            PromotionalOfficeClientPrincipal.Logout();
        }

        [Fact]
        public void ApplicationErrorIsStoredInTheManagementDatabase()
        {
            // No sign-in precedes this; the report goes to the management database, not the
            // company one.
            var error = ApplicationError.CreateApplicationError();
            // The GUID makes the reason unique, so the read below can only find this report.
            error.Reason = "test " + Guid.NewGuid();
            error.Exception = new InvalidOperationException("reported");
            error.Save();

            using (var manager = Database.GetManagementConnection())
            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT Comment FROM ApplicationError WHERE ApplicationErrorId = @id";
                // The reason is read back from the Comment column by the id that Save set.
                command.Parameters.AddWithValue("@id", error.ApplicationErrorId);
                Assert.Equal(error.Reason, command.ExecuteScalar());
            }
        }
    }
}
