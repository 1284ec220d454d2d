/*
 * Builds an authenticated identity for one company database through the CSLA data portal.
 * GetIdentity sends the company id as single-value criteria, the portal calls DataPortal_Fetch,
 * and LoadUserData fills the company fields from the management database before opening a session
 * on that company's own store. The user id, names, language and roles all come from the account
 * with login name "Support" in that store, so every identity fetched here carries that account's
 * details.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Csla;
using Csla.Core;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PromotionalOfficeServiceBusIdentity : PromotionalOfficeIdentityBase
    {
        private void DataPortal_Fetch(SingleCriteria<PromotionalOfficeServiceBusIdentity, Guid> criteria)
        {
            LoadUserData(criteria.Value, true);
        }

        private void LoadUserData(Guid databaseId, bool checkPassword)
        {
            var mgmtDbService = new ManagementDbService();
            var compInfo = mgmtDbService.GetDatabaseInformation(databaseId);
            if (compInfo == null)
            {
                new LogonExceptionHelper().ThrowLogonFailedException("Login_Company_0_not_found", CompanyName);
            }

            CompanyId = compInfo.CompanyId;
            CompanyName = compInfo.CompanyName;
            DatabaseIdentifier = compInfo.DatabaseIdentifier;
            CompanyRights = new CompanyRights(compInfo.CompanyRights.Value);
            bool accountEnabled = !compInfo.CompanyAccountDisabled;

            // DatabaseIdentifier has to be assigned above first, because it selects which company
            // store this session opens.
            using (var session = DataStoreSessionProviderFactory.Create().CreateSession(DatabaseIdentifier))
            {
                var persister = (IUserPersister)session.GetPersister("User");
                IUser user = persister.GetUserByLoginName("Support");

                Language = (Language)user.LanguageId;
                string userName = user.LoginName;
                Id = user.UserId;
                FirstName = user.FirstName;
                LastName = user.LastName;
                // Upper-cases both parts and joins them with a backslash; for example, company
                // "Acme" and login "Support" give "ACME\SUPPORT".
                Name = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", 
                    CompanyName.ToUpper(CultureInfo.InvariantCulture), 
                    userName.ToUpper(CultureInfo.InvariantCulture));
                IsAuthenticated = true;
                // MobileList keeps the role names serializable, so they travel with the identity
                // through CSLA's data portal.
                Roles = new MobileList<string>(user.Roles.Select(c => c.RoleName));
            }
        }

        public static PromotionalOfficeServiceBusIdentity GetIdentity(Guid companyId)
        {
            return Csla.DataPortal.Fetch<PromotionalOfficeServiceBusIdentity>(new SingleCriteria<PromotionalOfficeServiceBusIdentity, Guid>(companyId));
        }
    }
}
