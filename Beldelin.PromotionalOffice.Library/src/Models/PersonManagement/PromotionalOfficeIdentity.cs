/*
 * Authenticates a company user and fills an identity from the user's stored data. GetIdentity
 * sends company, user name and password to the CSLA data portal. The fetch resolves the company in
 * the management database, opens a data store session on that company's database, verifies the
 * password hash, and copies the user's details and role names onto the identity. Logon failures go
 * through LogonExceptionHelper, SQL errors are rewrapped as DataLayerException, and GetIdentity
 * unwraps the portal exception so callers see the exception raised inside the fetch.
 */
using System;
using System.Linq;
using Csla;
using Csla.Core;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Extensions;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PromotionalOfficeIdentity : PromotionalOfficeIdentityBase
    {
        public static PropertyInfo<string> EmailAddressProperty = RegisterProperty<string>(typeof(PromotionalOfficeIdentity), new PropertyInfo<string>("EmailAddress"));
        public static PropertyInfo<bool> EmailAddressValidatedProperty = RegisterProperty<bool>(typeof(PromotionalOfficeIdentity), new PropertyInfo<bool>("EmailAddressValidated"));

        private PromotionalOfficeIdentity()
        {
        }

        public string EmailAddress
        {
            get { return GetProperty(EmailAddressProperty); }
            private set { LoadProperty(EmailAddressProperty, value); }
        }

        public bool EmailAddressValidated
        {
            get { return GetProperty(EmailAddressValidatedProperty); }
            private set { LoadProperty(EmailAddressValidatedProperty, value); }
        }

        /// <summary>
        /// Only the SQL error's message is kept in the new DataLayerException; the SqlException
        /// itself is not attached.
        /// </summary>
        void DataPortal_Fetch(UsernameCriteria criteria)
        {
            try
            {
                ExecuteCommand(criteria);
            }
            catch (SqlException exception)
            {
                throw new DataLayerException(exception.Message);
            }
        }

        void ExecuteCommand(UsernameCriteria criteria)
        {
            var managementDb = new ManagementDbService();
            // Looks up the company by its name; the result supplies the database identifier and
            // rights used below.
            var databaseInformation = managementDb.GetDatabaseInformation(criteria.Companyname);

            if (databaseInformation == null)
                new LogonExceptionHelper().ThrowLogonFailedException("Login_Company_0_not_found", criteria.Companyname);
            // ReSharper disable PossibleNullReferenceException
            CompanyId = databaseInformation.CompanyId;
            // ReSharper restore PossibleNullReferenceException
            CompanyName = databaseInformation.CompanyName;
            // Must be set before the session is opened, because CreateSession is given this
            // property.
            DatabaseIdentifier = databaseInformation.DatabaseIdentifier;
            CompanyRights = new PromotionalOffice.Common.RightsManagement.CompanyRights(databaseInformation.CompanyRights.Value);

            // The company details are already copied onto the identity before the disabled-account
            // check runs.
            if (databaseInformation.CompanyAccountDisabled)
                new LogonExceptionHelper().ThrowLogonFailedException("CompanyAccountDisabled");

            using (var session = DataStoreSessionProviderFactory.Create().CreateSession(DatabaseIdentifier))
            {
                var userPersister = (IUserPersister)session.GetPersister("User");
                var user = userPersister.GetUserByLoginName(criteria.Username);
                // An unknown login name and a wrong password both report the same LoginError key.
                if (user == null || !PasswordUtil.VerifyHash(criteria.Password, null, user.PasswordHashWithSalt))
                {
                    new LogonExceptionHelper().ThrowLogonFailedException("LoginError");
                }

                IsSystemAccount = user.IsSystemAccount;
                Id = user.UserId;
                SetLanguage(user.LanguageId);
                // IsAuthenticated comes straight from LoginAllowed and is set before the check, so
                // a refused user is left marked as not authenticated.
                IsAuthenticated = user.LoginAllowed;
                if (!IsAuthenticated)
                    new LogonExceptionHelper().ThrowLogonFailedException("UserNotAllowedToLogIn");
                LoginName = user.LoginName;
                Name = string.Format(criteria.Companyname + "\\" + LoginName);
                FirstName = user.FirstName;
                LastName = user.LastName;
                IsAgent = user.IsAgent;
                EmailAddress = user.EmailAddress;
                EmailAddressValidated = user.EmailAddressValidated;

                // Only role names are kept, wrapped in a MobileList so they can travel through the
                // data portal.
                Roles = new MobileList<string>(user.Roles.Select(c => c.RoleName));

                // Client data is updated only for users who passed the login-allowed check.
                if (IsAuthenticated)
                    userPersister.UpdateClientData(Id);
            }
        }

        void SetLanguage(string languageId)
        {
            Language = Language.GetLanguage(languageId);
        }

        public static PromotionalOfficeIdentity GetIdentity(string companyName, string userName, string password)
        {
            try
            {
                return Guard.IsNotNull(
                    DataPortal.Fetch<PromotionalOfficeIdentity>(new UsernameCriteria(companyName, userName, password)));
            }
            catch (DataPortalException ex)
            {
                // BusinessException is the exception thrown inside the fetch, so callers get the
                // logon or DataLayerException rather than the portal wrapper.
                throw ex.BusinessException;
            }
        }
    }
}
