using System.Configuration;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Connection;
using Beldelin.PromotionalOffice.Common.Licensing;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Translator;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Start
{
    // The runtime starts on the management connection string of the configuration, with the
    // client contexts and POServiceProvider serving the same services, and shuts down again. The
    // licence certificate is looked up in the certificate store the runtime sets; this machine has
    // none, so reading its key is refused.
    public class StartupTests
    {
        [Fact]
        public void RuntimeStartsWithTheClientContextsAndShutsDown()
        {
            var context = ClientStart.Context;
            string managementConnectionString = ConfigurationManager.ConnectionStrings[DatabaseConnectionStringHelper.GetConnectionStringName()].ConnectionString;

            PromotionalOfficeRuntime.Startup(new RuntimeConfiguration(managementConnectionString));
            try
            {
                Assert.Same(context, DefaultApplicationContext.Current);
                Assert.Same(context, DefaultBusinessRulesContext.Current);
                Assert.Equal("Tests", DefaultApplicationContext.Current.ProgramVersion);
                Assert.Same(POServiceProvider.GetService<ITranslatorModule>(), DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>());

                using (var connection = DatabaseConnectionProvider.GetManagementDatabaseConnection())
                {
                    Assert.Equal("PromotionalOfficeManagement", connection.Database);
                }
                int companyId = new ManagementDbService().GetDatabaseInformation(ClientStart.CompanyName).CompanyId;
                using (var connection = DatabaseConnectionProvider.GetCustomerDatabaseConnection(companyId))
                {
                    Assert.Equal("PromotionalOfficeCompany", connection.Database);
                }
                Assert.Throws<PromotionalOfficeLicenseException>(() => DefaultCertificateStoreSource.Current.PublicKey);
            }
            finally
            {
                PromotionalOfficeRuntime.ShutDown();
            }
            Assert.Null(PromotionalOfficeRuntime.Current);
        }
    }
}
