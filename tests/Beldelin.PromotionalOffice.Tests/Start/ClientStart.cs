using System;
using Beldelin.PromotionalOffice.Common;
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

namespace Beldelin.PromotionalOffice.Tests.Start
{
    // What a client program does once per process before it uses the parts: a client application
    // context whose service repository POServiceProvider shares, set as the default application
    // and business-rules context, with a translator and the in-process bus (with
    // TransactionalMessageModule) and the library's unit data access registered, and the library's
    // data store sessions as the default. The contexts and the provider accept this only once.
    internal static class ClientStart
    {
        // The company and partner that database/management/900_first_data.sql installs.
        public const string CompanyName = "demo";
        public static readonly Guid DatabaseIdentifier = new Guid("a625d73b-c53f-412e-8b85-fe5582c482a9");
        public const string PartnerName = "partner";

        // The administrator that database/company/010_core.sql installs.
        public const string AdminName = "admin";
        public const string AdminPassword = "admin";

        private static readonly Lazy<ClientApplicationContext> _context = new Lazy<ClientApplicationContext>(Create);

        public static ClientApplicationContext Context
        {
            get { return _context.Value; }
        }

        public static InProcessServiceBus Bus
        {
            get { return (InProcessServiceBus)Context.GetService<IServiceBus>(); }
        }

        private static ClientApplicationContext Create()
        {
            var context = new ClientApplicationContext("Tests");
            context.Services.RegisterInstance(typeof(ITranslatorModule), new DummyTranslator());
            var bus = new InProcessServiceBus(new TransactionalMessageModule());
            bus.Start();
            context.Services.RegisterInstance(typeof(IServiceBus), bus);
            context.Services.RegisterInstance(typeof(IUnitDataAccess), new UnitDataAccessDatabase());
            context.Services.RegisterInstance(typeof(IAuthorizationService), new RoleAuthorizationService());
            DataStoreSessionProviderFactory.DefaultDataStoreConnectionProvider = new CslaDataStoreConnectionProvider();
            DefaultApplicationContext.SetContext(context);
            DefaultBusinessRulesContext.SetContext(context);
            return context;
        }

        // Starts behind the licence: the administrator's identity is loaded as login loads it and set
        // as the CSLA user with the principal login would set; the licence check of Login is not run.
        public static void SignIn()
        {
            _ = Context;
            Csla.ApplicationContext.User = PromotionalOfficeClientPrincipal.Get(PromotionalOfficeIdentity.GetIdentity(CompanyName, AdminName, AdminPassword));
        }
    }
}
