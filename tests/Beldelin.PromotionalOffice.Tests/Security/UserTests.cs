/*
 * Tests the User object and the user lists after signing in. Creating a user through User.Save is
 * refused by the licence. The other tests therefore use SecurityData.InsertUser to write users
 * straight into [User], and SecurityData.Execute to count rows with SQL. Judging by the list test,
 * the two InsertUser flags mark the user as agent and as system account. The assertions expect
 * every inserted user to carry the full name First Last and the short name FL.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Licensing;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
using Beldelin.PromotionalOffice.Library.Security.Authorization;
using Beldelin.PromotionalOffice.Tests.Start;
using Csla;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Security
{
    // Users. Saving one runs the licence's seat count, which refuses without a licence; users the
    // test writes into [User] load with their roles and show in the user lists.
    public class UserTests
    {
        [Fact]
        public void SavingANewUserIsRefusedByTheLicence()
        {
            ClientStart.SignIn();
            string login = SecurityData.UniqueName("new");
            var user = User.NewUser();
            user.LoginName = login;
            user.UserInformation.LastName = "Last";
            user.UserInformation.ShortName = "NU";
            user.UserInformation.EmailAddress = "new.user@example.com";
            user.UserInformation.LanguageId = Language.German;
            user.LoginAllowed = true;
            Assert.True(user.IsValid);
            // A user that has not been stored yet has a negative Id.
            Assert.True(user.Id < 0);

            // The licence exception comes wrapped in Csla's DataPortalException and is read from
            // its BusinessException.
            var refused = Assert.Throws<DataPortalException>(() => user.Save());
            Assert.IsType<PromotionalOfficeLicenseException>(refused.BusinessException);
            // Counting rows by the unique login shows the refused save left nothing in [User].
            Assert.Equal(0, Convert.ToInt32(SecurityData.Execute("SELECT COUNT(*) FROM [User] WHERE LoginName = @LoginName", "LoginName", login)));
        }

        [Fact]
        public void UserLoadsWithItsRolesByIdAndByIdentifier()
        {
            ClientStart.SignIn();
            string login = SecurityData.UniqueName("get");
            // Inserted as neither agent nor system account.
            long id = SecurityData.InsertUser(login, false, false);
            // Role 1 is given, and the assertions expect it to be a system role, so
            // CountNonSystemRoles stays 0.
            AddUserToRoleCommand.Execute(id, 1);

            var user = User.GetUser(id);
            Assert.Equal(login, user.LoginName);
            Assert.Equal("First Last", user.FullName);
            Assert.Equal(new[] { 1 }, user.Roles.Select(r => r.RoleId));
            Assert.True(user.Roles[0].IsSystemRole);
            Assert.Equal(0, user.Roles.CountNonSystemRoles);
            Assert.Equal(id, User.GetUserByUserIdentifier(user.UserIdentifier).Id);
            // The user's own login is no duplicate; another user's is.
            user.LoginName = SecurityData.UniqueName("chg");
            user.LoginName = login;
            Assert.True(user.UserInformation.IsValid);
            // admin is expected to be the login of a different, existing user, so the duplicate
            // rule fails.
            user.LoginName = "admin";
            Assert.False(user.UserInformation.IsValid);

            // An id of -5 and a fresh Guid match no user, and both getters throw
            // DataNotFoundException instead of returning null.
            Assert.Throws<DataNotFoundException>(() => User.GetUser(-5));
            Assert.Throws<DataNotFoundException>(() => User.GetUserByUserIdentifier(Guid.NewGuid()));
        }

        [Fact]
        public void UserListsShowTheUsersTheirFiltersLetThrough()
        {
            ClientStart.SignIn();
            string agentLogin = SecurityData.UniqueName("agt"), systemLogin = SecurityData.UniqueName("sys");
            long agent = SecurityData.InsertUser(agentLogin, true, false);
            long system = SecurityData.InsertUser(systemLogin, false, true);

            // The unfiltered collection includes the inserted system account but not user 1, and
            // passing true keeps only agents.
            Assert.True(UserCollection.GetList(false).ContainsKey(system));
            Assert.True(UserCollection.GetList(true).All(u => u.IsAgent));
            Assert.Equal(agentLogin, UserCollection.GetList(true).GetById(agent).LoginName);
            Assert.False(UserCollection.GetList(false).ContainsKey(1));

            // UserList leaves system accounts out while AgentList includes them, and the mode
            // decides whether UserName holds the full name or the short name.
            Assert.Equal("First Last", UserList.GetList(UserListMode.FullNames).Single(u => u.UserId == agent).UserName);
            Assert.Equal("FL", UserList.GetList(UserListMode.ShortNames).Single(u => u.UserId == agent).UserName);
            Assert.DoesNotContain(UserList.GetList(UserListMode.FullNames), u => u.UserId == system);
            Assert.Contains(AgentList.GetList(UserListMode.FullNames), u => u.UserId == system);

            // The parameterless selection list leaves the system account out, while GetList(true)
            // includes it.
            var selection = UserSelectionList.GetList();
            Assert.Null(selection.GetById(system));
            Assert.NotNull(UserSelectionList.GetList(true).GetById(system));
            Assert.Equal(agent, selection.GetAgentsFilteredList().GetById(agent).UserId);
            // Compared with all rows that allow login and are not system accounts, so the expected
            // count depends on every user in the database, not just the ones inserted here.
            Assert.Equal(Convert.ToInt32(SecurityData.Execute("SELECT COUNT(*) FROM [User] WHERE LoginAllowed = 1 AND IsSystemAccount = 0")), selection.NumberOfActiveUsers);
            // Without a licence the maximum cannot be read and the call throws.
            Assert.Throws<PromotionalOfficeLicenseException>(() => selection.MaxNumberOfUsers());
        }
    }
}
