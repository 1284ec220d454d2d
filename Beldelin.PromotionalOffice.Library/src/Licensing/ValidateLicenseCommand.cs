namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System;

    /// <summary>
    /// Decides whether the stored licence of a database may be used: its signature must be valid
    /// and ValidUntil must not have been reached.
    /// </summary>
    internal static class ValidateLicenseCommand
    {
        internal static bool ValidateLicense(Guid promotionalOfficeDatabaseId)
        {
            // A missing licence throws PromotionalOfficeLicenseException from loading.
            var license = LoadLicenseCommand.LoadLicense(promotionalOfficeDatabaseId);
            return license.ValidSignature && license.ValidUntil > DateTime.Now;
        }
    }
}
