/*
 * Wraps a service-bus identity in a principal and installs it as CSLA's current user.
 * LoadPrincipal fetches the identity for a company id, and SetPrincipal assigns
 * ApplicationContext.User only when that identity is authenticated; otherwise the current user
 * stays as it was.
 */
using System;
using System.Security.Principal;
using Csla;
using Csla.Security;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PromotionalOfficeServiceBusPrincipal : PromotionalOfficePrincipalBase
    {
        private PromotionalOfficeServiceBusPrincipal(PromotionalOfficeServiceBusIdentity identity) : base(identity)
        { }

        private static bool SetPrincipal(PromotionalOfficeServiceBusIdentity identity)
        {
            if (identity.IsAuthenticated)
            {
                var principal =
                    new PromotionalOfficeServiceBusPrincipal(identity);

                ApplicationContext.User = principal;
            }
            // The result reports whether a principal was installed, but LoadPrincipal ignores it.
            return identity.IsAuthenticated;
        }

        public static void LoadPrincipal(Guid companyId)
        {
            SetPrincipal(PromotionalOfficeServiceBusIdentity.GetIdentity(companyId));
        }
    }
}
