/*
 * Reads from application settings how to locate the licence certificate in the Windows certificate
 * store: which store, which location, how to search and the value to search for. Each value is
 * application-scoped, so it is read-only at run time, and the attribute default applies when the
 * configuration has no entry.
 */
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace Beldelin.PromotionalOffice.Common.Configuration
{
    /// <summary>
    /// Where the licence certificate is found: application settings of the section
    /// Beldelin.PromotionalOffice.Common.Configuration.LicenseSettings, with the defaults of
    /// CertificateStoreSource.
    /// </summary>
    public sealed class LicenseSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that the shared Default can be read from
        /// several threads.
        /// </summary>
        private static readonly LicenseSettings _default = (LicenseSettings)Synchronized(new LicenseSettings());

        public static LicenseSettings Default
        {
            get { return _default; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("My")]
        public StoreName LicenseCertificateStoreName
        {
            get { return (StoreName)this["LicenseCertificateStoreName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("LocalMachine")]
        public StoreLocation LicenseCertificateStoreLocation
        {
            get { return (StoreLocation)this["LicenseCertificateStoreLocation"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("05addc81a1f25373499eb442c3291398e39e1f00")]
        public string LicenseCertificateSearchValue
        {
            get { return (string)this["LicenseCertificateSearchValue"]; }
        }

        /// <summary>
        /// This setting decides how LicenseCertificateSearchValue is matched; with this default,
        /// the value is compared as a certificate thumbprint.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("FindByThumbprint")]
        public X509FindType LicenseCertificateFindType
        {
            get { return (X509FindType)this["LicenseCertificateFindType"]; }
        }
    }
}
