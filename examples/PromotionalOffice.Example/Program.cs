/*
 * Starts the client runtime and performs one login and logout from the command line, reporting the
 * outcome as the exit code. It returns 0 after a successful login and logout, 1 when any step
 * inside the try throws, and 2 for a wrong argument count.
 */
using System;
using System.Configuration;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Connection;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DataStore;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Module.Security;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.ServiceBus;
using Rhino.ServiceBus;
using Rhino.ServiceBus.Impl;

namespace PromotionalOffice.Example
{
    // What a client program does at start: the runtime on the management database of its
    // configuration, a client context with the services the parts look up, then the login of
    // company, user and password given as arguments.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: PromotionalOffice.Example.exe COMPANY USER PASSWORD");
                // Returns before the runtime starts, so this path needs no ShutDown.
                return 2;
            }

            // This runs before the try. A failure here or in Startup is therefore not turned into
            // exit code 1, and ShutDown is not called.
            string managementConnectionString = ConfigurationManager.ConnectionStrings[DatabaseConnectionStringHelper.GetConnectionStringName()].ConnectionString;
            PromotionalOfficeRuntime.Startup(new RuntimeConfiguration(managementConnectionString));
            try
            {
                var context = new ClientApplicationContext("Example");
                context.Services.RegisterInstance(typeof(ITranslatorModule), new DummyTranslator());
                context.Services.RegisterInstance(typeof(IUnitDataAccess), new UnitDataAccessDatabase());
                context.Services.RegisterInstance(typeof(IAuthorizationService), new RoleAuthorizationService());
                var bus = new InProcessServiceBus(new TransactionalMessageModule());
                // The bus is started before it is registered, so anything that resolves
                // IServiceBus gets one that is already running.
                bus.Start();
                context.Services.RegisterInstance(typeof(IServiceBus), bus);
                // Both defaults are set after every registration, so the context is complete when
                // it becomes the default.
                DefaultApplicationContext.SetContext(context);
                DefaultBusinessRulesContext.SetContext(context);
                DataStoreSessionProviderFactory.DefaultDataStoreConnectionProvider = new CslaDataStoreConnectionProvider();

                PromotionalOfficeClientPrincipal.Login(args[0], args[1], args[2]);
                Console.WriteLine("logged in as {0}", Csla.ApplicationContext.User.Identity.Name);
                PromotionalOfficeClientPrincipal.Logout();
                return 0;
            }
            catch (Exception exception)
            {
                // Any failure from the context set-up, the bus or the login ends here. Only the
                // exception's type name and message are printed.
                Console.WriteLine("login refused: {0}: {1}", exception.GetType().Name, exception.Message);
                return 1;
            }
            finally
            {
                // Runs on every path once Startup has returned, including the returns of 0 and 1.
                PromotionalOfficeRuntime.ShutDown();
            }
        }
    }
}
