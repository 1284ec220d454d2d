/*
 * Sets and clears the client user of the application. Login gets the identity for the company,
 * user and password. It then checks the license for that identity's database identifier and, when
 * the license is valid, installs a new principal as ApplicationContext.User. Logout replaces the
 * user with an unauthenticated principal. Get wraps an identity without any license check, and
 * CheckLoginData only validates the credentials without changing the user.
 */
using System.Security.Principal;
using Csla;
using Csla.Security;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Library.Licensing;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Common.Licensing;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [System.Serializable()]
    public class PromotionalOfficeClientPrincipal : PromotionalOfficePrincipalBase
    {
        private PromotionalOfficeClientPrincipal(PromotionalOfficeIdentity identity)
            : base(identity)
        {

        }

        /// <summary>
        /// Logins the specified company name.
        /// </summary>
        /// <param name="companyName">Name of the company.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        public static void Login(string companyName, string userName, string password)
        {
            try
            {
                // A failed identity lookup surfaces as a DataPortalException, which the catch
                // unwraps.
                PromotionalOfficeIdentity identity = PromotionalOfficeIdentity.GetIdentity(companyName, userName, password);
                if (LicenseManager.CheckLicense(identity.DatabaseIdentifier) == true)
                {
                    PromotionalOfficeClientPrincipal pcp = new PromotionalOfficeClientPrincipal(identity);
                    ApplicationContext.User = pcp;
                }
                else
                {
                    // The user is left unchanged when the license check fails. This exception is
                    // not a DataPortalException, so it passes the catch unchanged.
                    throw new PromotionalOfficeLicenseException("Licensenotvalid");
                }
            }
            catch (DataPortalException ex)
            {
                // Callers receive the business exception raised behind the data portal, not the
                // portal's wrapper.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Throws a translated license exception when ValidUntil is now or earlier. An expiry time
        /// exactly equal to the current time counts as expired.
        /// </summary>
        private static void CheckLicense(PromotionalOfficeLicense license)
        {
            if (license.ValidUntil <= System.DateTime.Now)
            {
                ITranslatorModule translator = POServiceProvider.GetService<ITranslatorModule>();
                string message = translator.GetLanguageStringFormat("LicenseExpiredAt_0_", license.ValidUntil);
                throw new PromotionalOfficeLicenseException(message);
            }
        }

        /// <summary>
        /// Logouts this instance.
        /// </summary>
        public static void Logout()
        {
            UnauthenticatedPrincipal up = new UnauthenticatedPrincipal();
            ApplicationContext.User = up;
        }

        /// <summary>
        /// Gets the specified user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        public static IPrincipal Get(PromotionalOfficeIdentity user)
        {
            return new PromotionalOfficeClientPrincipal(user);
        }

        /// <summary>
        /// Checks the login data.
        /// </summary>
        /// <param name="companyName">Name of the company.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static LoginResult CheckLoginData(string companyName, string userName, string password)
        {
            return CheckLoginCommand.CheckLoginData(companyName, userName, password);
        }
    }
}
