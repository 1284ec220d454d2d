using Beldelin.PromotionalOffice.Common.Pluginbase;

namespace Beldelin.PromotionalOffice.Common
{
    /// <summary>
    /// The application context of a client program. Its service repository is registered with
    /// POServiceProvider, so a service registered in Services is found through both; create it
    /// before the first POServiceProvider lookup.
    /// </summary>
    public class ClientApplicationContext : PromotionalOfficeApplicationContext
    {
        public ClientApplicationContext(string programVersion)
        {
            ProgramVersion = programVersion;
            POServiceProvider.RegisterDependencyContainer(ServiceRepository);
        }

        /// <summary>
        /// Gets the service repository, where the client program registers its services.
        /// </summary>
        public ISystemServiceRepository Services
        {
            get { return ServiceRepository; }
        }
    }
}
