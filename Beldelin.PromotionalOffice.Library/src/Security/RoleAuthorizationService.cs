using System;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Module.Security;

namespace Beldelin.PromotionalOffice.Library.Security
{
    /// <summary>
    /// The authorization service a client registers: an action is allowed when one of the signed-in
    /// user's roles grants it (RoleUserAuthorizer).
    /// </summary>
    public class RoleAuthorizationService : IAuthorizationService
    {
        /// <summary>
        /// Method-level authorization belongs to the woven Authorized aspect, which nothing weaves here.
        /// </summary>
        public void Authorized(string methodName, IProceed proceed)
        {
            throw new NotSupportedException(methodName);
        }

        public bool IsAllowedToExecute(Guid actionId)
        {
            return RoleUserAuthorizer.Authorize(PromotionalOfficePrincipalBase.User.Id).IsAuthorized(actionId);
        }

        public bool IsAllowedToExecute(string actionId)
        {
            return IsAllowedToExecute(new Guid(actionId));
        }
    }
}
