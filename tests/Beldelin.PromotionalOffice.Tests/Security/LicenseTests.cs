/*
 * Checks licence handling when neither a licence row nor the signing certificate exists.
 * LicenseManager's load and check, LicenseChecker's seat check, the signer and SaveLicense are
 * each expected to throw. The first test also compares the outer and inner exception messages. The
 * second builds a licence for the signed-in company and, after the failed save, counts the rows in
 * the licence table to show that none was written.
 */
using System;
using Beldelin.PromotionalOffice.Common.Licensing;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Licensing;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Csla;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Security
{
    // The company database holds no licence and this machine no licence certificate, so loading,
    // checking, signing and saving a licence are refused in the code's own words, and nothing is stored.
    public class LicenseTests
    {
        [Fact]
        public void LoadingAndCheckingTheLicenceAreRefusedWithoutALicence()
        {
            ClientStart.SignIn();
            Guid database = PromotionalOfficePrincipalBase.User.DatabaseIdentifier;

            // Loading wraps the not-found error: the outer message names the failed load and the
            // inner one gives the cause, while CheckLicense throws with the cause's message
            // directly.
            var loading = Assert.Throws<PromotionalOfficeLicenseException>(() => LicenseManager.LoadLicense(database));
            Assert.Equal("Loading License failed", loading.Message);
            Assert.Equal("Licensenotfound", loading.InnerException.Message);
            Assert.Equal("Licensenotfound", Assert.Throws<PromotionalOfficeLicenseException>(() => LicenseManager.CheckLicense(database)).Message);

            // The seat count reads the licence too.
            var seats = Assert.Throws<DataPortalException>(() => LicenseChecker.CheckLicense());
            Assert.IsType<PromotionalOfficeLicenseException>(seats.BusinessException);
        }

        [Fact]
        public void SigningAndSavingAreRefusedWithoutTheCertificate()
        {
            ClientStart.SignIn();
            // A licence for the signed-in company with 5 users, valid for one year from today.
            var license = new PromotionalOfficeLicense { CompanyName = ClientStart.CompanyName, LicensedUsers = 5, ValidUntil = DateTime.Today.AddYears(1) };

            var signing = Assert.Throws<PromotionalOfficeLicenseException>(() => new PromotionalOfficeLicenseSigner(new CertificateStoreSource()).Sign(license));
            Assert.Equal("Certificate 05addc81a1f25373499eb442c3291398e39e1f00 not found.", signing.Message);
            Assert.Throws<PromotionalOfficeLicenseException>(() => LicenseManager.SaveLicense(ClientStart.DatabaseIdentifier, license, new PromotionalOfficeLicenseSigner(new CertificateStoreSource())));
            // Zero rows in the licence table show that the failed save stored nothing.
            Assert.Equal(0, Convert.ToInt32(SecurityData.Execute("SELECT COUNT(*) FROM PromotionalOfficeLicense")));
        }
    }
}
