/*
 * Gives per-database entry points for licensing: it loads the stored license, signs and stores a
 * new one, or delegates a validity check, using the internal license commands.
 */
namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.Licensing;

    public static class LicenseManager
    {
        /// <summary>
        /// Any failure, such as a missing license row, is rethrown as
        /// PromotionalOfficeLicenseException with the original as its inner exception. A license
        /// whose signature failed still comes back here with ValidSignature set to false.
        /// </summary>
        public static PromotionalOfficeLicense LoadLicense(Guid promotionalOfficeDatabaseId)
        {
            try
            {
                var license = LoadLicenseCommand.LoadLicense(promotionalOfficeDatabaseId);
                Guard.IsNotNull(license);
                return license;
            }
            catch (Exception exception)
            {
                throw new PromotionalOfficeLicenseException("Loading License failed", exception);
            }
        }

        /// <summary>
        /// Signs before saving, so the stored XML carries the enveloped signature that
        /// LoadLicenseCommand later validates.
        /// </summary>
        public static void SaveLicense(
            Guid promotionalOfficeDatabaseId, 
            PromotionalOfficeLicense license, 
            PromotionalOfficeLicenseSigner promotionalOfficeLicenseSigner)
        {
            var licenseDocument = promotionalOfficeLicenseSigner.Sign(license);
            SaveLicenseCommand.SaveLicense(promotionalOfficeDatabaseId, licenseDocument);
        }

        public static bool CheckLicense(Guid databaseIdentifier)
        {
            return ValidateLicenseCommand.ValidateLicense(databaseIdentifier);
        }
    }
}
