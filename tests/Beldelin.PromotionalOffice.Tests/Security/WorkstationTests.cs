/*
 * Users inserted by SecurityData and workstation ids made by UniqueName give each run its own
 * WorkstationRegistration rows, which Instances reads back by plain SQL. The commands are driven
 * in order: register twice, unregister twice, then register once more and delete all of the user's
 * registrations at once.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Security
{
    // A user's registrations of a workstation count the program's instances on it; the last
    // unregistration removes the row, and deleting a user's registrations also frees its open indents.
    public class WorkstationTests
    {
        /// <summary>
        /// Returns NumberOfInstances for the user and workstation pair, or null once the row is
        /// gone.
        /// </summary>
        private static object Instances(long user, string workstation)
        {
            return SecurityData.Execute("SELECT NumberOfInstances FROM WorkstationRegistration WHERE RegisteredUserId = @UserId AND WorkstationHardwareId = @Workstation", "UserId", user, "Workstation", workstation);
        }

        [Fact]
        public void RegistrationsCountInstancesAndAreRemoved()
        {
            ClientStart.SignIn();
            long user = SecurityData.InsertUser(SecurityData.UniqueName("ws"), false, false);
            string workstation = SecurityData.UniqueName("WS-");

            // A second registration of the same pair raises the count to 2 instead of adding a
            // row.
            RegisterWorkstationCommand.RegisterWorkstation(workstation, user);
            RegisterWorkstationCommand.RegisterWorkstation(workstation, user);
            Assert.Equal(2, Convert.ToInt32(Instances(user, workstation)));
            UnregisterWorkstationCommand.UnregisterWorkstation(workstation, user);
            Assert.Equal(1, Convert.ToInt32(Instances(user, workstation)));
            UnregisterWorkstationCommand.UnregisterWorkstation(workstation, user);
            // The last unregistration deletes the row, so null is expected rather than 0.
            Assert.Null(Instances(user, workstation));

            RegisterWorkstationCommand.RegisterWorkstation(workstation, user);
            // An open indent row for indent 1 is written directly, so that DeleteRegistration has
            // something of the user's to free.
            SecurityData.Execute("INSERT INTO IndentOpenInClient (IndentOpenInClientId, IndentId, UserId) VALUES (@Id, 1, @UserId)", "Id", Guid.NewGuid(), "UserId", user);
            // DeleteRegistration takes only the user and clears both the registration and the
            // user's IndentOpenInClient rows.
            DeleteWorkstationRegistrationCommand.DeleteRegistration(user);
            Assert.Null(Instances(user, workstation));
            Assert.Equal(0, Convert.ToInt32(SecurityData.Execute("SELECT COUNT(*) FROM IndentOpenInClient WHERE UserId = @UserId", "UserId", user)));
        }

        [Fact]
        public void RegisteringForAnUnknownUserReportsTheDatabaseError()
        {
            ClientStart.SignIn();
            // User -1 does not exist; SQL Server's error 547 for a constraint conflict reaches the
            // caller unwrapped as the Devart SqlException.
            Assert.Equal(547, Assert.Throws<Devart.Data.SqlServer.SqlException>(() => RegisterWorkstationCommand.RegisterWorkstation(SecurityData.UniqueName("WS-"), -1)).Number);
        }
    }
}
