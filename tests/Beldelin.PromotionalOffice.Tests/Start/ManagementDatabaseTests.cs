/*
 * One test reads the installed company by login name and by GUID, finds the partner and the
 * partner's databases, and opens the company database by its identifier. None of it signs in, so
 * only the configured management connection and the installed rows are needed.
 */
using System.Linq;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.DataLayer.ManagementRepository;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Start
{
    // The installed company and partner of the management database, read through
    // ManagementDbService and the NHibernate repositories, and the company's connection string
    // read through the Devart path (GetCompanyConnectionString, behind Database.GetConnectionManager).
    public class ManagementDatabaseTests
    {
        [Fact]
        public void InstalledCompanyAndPartnerAreFound()
        {
            var service = new ManagementDbService();
            // The company is looked up by login name; its GUID identifies it everywhere else.
            var byLogin = service.GetDatabaseInformation(ClientStart.CompanyName);
            Assert.Equal(ClientStart.DatabaseIdentifier, byLogin.DatabaseIdentifier);
            Assert.Equal(0L, byLogin.CompanyRights);
            Assert.False(byLogin.CompanyAccountDisabled);
            // The lookup by GUID gives the same company, while an unknown name gives null rather
            // than an exception.
            Assert.Equal(byLogin.CompanyId, service.GetDatabaseInformation(ClientStart.DatabaseIdentifier).CompanyId);
            Assert.Null(service.GetDatabaseInformation("no such company"));

            using (var connection = new ManagementConnection())
            {
                // The repositories share one management connection, which the using block
                // disposes.
                var partner = new PromotionalOfficePartnerRepository(connection).GetPartnerByName(ClientStart.PartnerName);
                var databases = new PromotionalOfficeDatabaseRepository(connection);
                Assert.Equal(ClientStart.CompanyName, databases.GetDatabasesByPartnerId(partner.BeldelinPartnerId).Single().CompanyName);
                Assert.Equal("PromotionalOfficeCompany", databases.GetCompanyById(byLogin.CompanyId).DatabaseName);
            }
            // GetCustomerDatabase lists the company database among the customer databases.
            Assert.Contains(ManagementDatabase.GetCustomerDatabase(), d => d.DatabaseName == "PromotionalOfficeCompany");

            // Passing the identifier chooses the company database without a signed-in user.
            using (var manager = Database.GetConnectionManager(ClientStart.DatabaseIdentifier))
            {
                Assert.Equal("PromotionalOfficeCompany", manager.Connection.Database);
            }
        }
    }
}
