/*
 * Each test signs in as the installed administrator through ClientStart and names its roles with
 * SecurityData.UniqueName, so reruns against the same company database never meet an earlier
 * role's name. Actions are found by the GUID string of an EndUserActions constant, so the tests
 * depend on the installed catalogue. Roles are edited through RoleEdit and then checked through
 * the read-only lists, DynamicRoles and the role commands. The second and fourth tests never save,
 * so only the first and third leave rows behind until they remove them.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Library.Security.Authorization;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Security
{
    // Roles, the end-user actions granted to them and the rights a user gets through them. The
    // actions are the catalogue the installation brings.
    public class RoleTests
    {
        [Fact]
        public void RoleIsCreatedGrantedRenamedListedAndDeleted()
        {
            ClientStart.SignIn();
            // The catalogue is searched by the action's GUID string, and only its numeric
            // EndUserActionId is kept, because RoleEdit and the lists key actions by that id.
            long action = EndUserActionList.GetList().GetEndUserAction(EndUserActions.CreateCustomerActionId.ToString()).EndUserActionId;
            var role = RoleEdit.New();
            role.RoleName = SecurityData.UniqueName("Role");
            role.AddAllowedEndUserAction(action);
            Assert.Throws<InvalidOperationException>(() => role.AddAllowedEndUserAction(action));
            // Save hands back the saved role, which carries the id the database assigned.
            role = role.Save();
            Assert.True(role.RoleId > 0);

            // Reloading by name reads what was stored rather than what the editor still holds.
            role = RoleEdit.Get(role.RoleName);
            Assert.False(role.IsSystemRole);
            Assert.Equal(new[] { action }, role.AllowedEndUserActions.Select(a => a.EndUserActionId));
            Assert.Equal(action, DynamicRoles.GetRoles().Single(r => r.RoleId == role.RoleId).AllowedEndUserActions.Single().EndUserActionId);
            // Removing the relation and renaming go into one Save, so the reload has to use the
            // new name.
            role.AllowedEndUserActions.RemoveAt(0);
            role.RoleName += "b";
            role = role.Save();
            role = RoleEdit.Get(role.RoleName);
            Assert.Empty(role.AllowedEndUserActions);

            Assert.Contains(Roles.GetList(), r => r.RoleId == role.RoleId && r.RoleName == role.RoleName);
            Assert.Contains(Roles.GetList(), r => r.IsSystemRole);
            Assert.Equal(role.RoleName, RoleList.LoadList().Single(r => r.Key == role.RoleId).Value);
            // Role id 1 is left out of RoleList but is listed by UserRolesManagementList.
            Assert.DoesNotContain(RoleList.LoadList(), r => r.Key == 1);
            Assert.Contains(UserRolesManagementList.Load(), r => r.RoleId == 1);

            // Delete only marks the role; the row goes with the following Save, after which Get by
            // the name throws DataPortalException.
            role.Delete();
            role.Save();
            Assert.DoesNotContain(Roles.GetList(), r => r.RoleId == role.RoleId);
            Assert.Throws<Csla.DataPortalException>(() => RoleEdit.Get(role.RoleName));
        }

        [Fact]
        public void RoleRulesRefuseADuplicateNameAndAnUnknownAction()
        {
            ClientStart.SignIn();
            var role = RoleEdit.New();
            // A name that is already taken makes the role invalid, and so does "abc"; only the
            // UniqueName result passes.
            role.RoleName = "administrators";
            Assert.False(role.IsValid);
            role.RoleName = "abc";
            Assert.False(role.IsValid);
            role.RoleName = SecurityData.UniqueName("Role");
            Assert.True(role.IsValid);
            // The id -1 matches no action, so the relation is kept but the role turns invalid.
            role.AddAllowedEndUserAction(-1);
            Assert.False(role.IsValid);
        }

        [Fact]
        public void UserGetsTheActionsOfItsRolesUntilTheyAreTakenAway()
        {
            ClientStart.SignIn();
            var guid = EndUserActions.UserAdministrationActionId;
            long action = EndUserActionList.GetList().GetEndUserAction(guid.ToString()).EndUserActionId;
            // A plain user that is neither agent nor system account, so its rights come only
            // through the role.
            long user = SecurityData.InsertUser(SecurityData.UniqueName("rol"), false, false);
            var role = RoleEdit.New();
            role.RoleName = SecurityData.UniqueName("Role");
            // The role is saved first because the commands below work on stored rows by role id.
            role = role.Save();

            AddUserToRoleCommand.Execute(user, role.RoleId);
            AddEndUserActionToRoleCommand.Execute(action, role.RoleId);
            var details = RoleDetailsCommand.GetRoleDetails(role.RoleId);
            Assert.Equal(user, details.AssignedUsers.Single().UserId);
            // The user name starts with the login name and the first and last name that InsertUser
            // writes.
            Assert.StartsWith(details.AssignedUsers.Single().LoginName + " (First Last)", details.AssignedUsers.Single().UserName);
            Assert.Equal("UserAdministrationAction", details.AssignedEndUserActions.Single().Value);
            Assert.True(RoleUserAuthorizer.Authorize(user).IsAuthorized(guid));

            // The three lists are keyed by action id: translated display text, plain name and
            // GUID.
            Assert.Equal("User administration", EndUserActions.GetTranslatedList().Single(a => a.Key == action).Value);
            Assert.Equal("UserAdministrationAction", EndUserActions.GetList().Single(a => a.Key == action).Value);
            Assert.Equal(guid, EndUserActionGuidList.GetList().Single(a => a.Key == action).Value);

            // Taking the action away withdraws the right at once, while the user still belongs to
            // the role.
            RemoveEndUserActionFromRoleCommand.Execute(action, role.RoleId);
            Assert.False(RoleUserAuthorizer.Authorize(user).IsAuthorized(guid));
            RemoveRoleFromUserCommand.Execute(user, role.RoleId);
            Assert.Empty(RoleDetailsCommand.GetRoleDetails(role.RoleId).AssignedUsers);

            var roles = DynamicRoles.GetRoles();
            // Removing the role from the DynamicRoles collection is enough to drop it from
            // RoleList; no Save is called.
            roles.Remove(roles.Single(r => r.RoleId == role.RoleId));
            Assert.DoesNotContain(RoleList.LoadList(), r => r.Key == role.RoleId);
        }

        [Fact]
        public void NewRoleIsNoSystemRoleAndRefusesTwoRelationsForOneAction()
        {
            ClientStart.SignIn();
            var actions = EndUserActionList.GetList();
            long first = actions.GetEndUserAction(EndUserActions.CreateCustomerActionId.ToString()).EndUserActionId;
            long second = actions.GetEndUserAction(EndUserActions.UserAdministrationActionId.ToString()).EndUserActionId;
            var role = RoleEdit.New();
            Assert.False(role.IsSystemRole);
            role.RoleName = SecurityData.UniqueName("Role");
            role.AddAllowedEndUserAction(first);
            role.AddAllowedEndUserAction(second);
            Assert.True(role.IsValid);
            // Pointing the second relation at the first action makes two relations for one action,
            // which the rules catch, whereas AddAllowedEndUserAction would have thrown.
            role.AllowedEndUserActions[1].EndUserActionId = first;
            Assert.False(role.IsValid);
        }
    }
}
