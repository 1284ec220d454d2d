/*
 * Builds the single NHibernate session factory for the management configuration lazily, on first
 * use, and opens new sessions from it.
 */
using Beldelin.PromotionalOffice.DataLayer.ManagementRepository;
using NHibernate;
using NHibernate.Cfg;

namespace Beldelin.PromotionalOffice.DataLayer
{
    public static class NHibernateHelper
    {
        private static ISessionFactory _sessionFactory;

        internal static ISessionFactory SessionFactory
        {
            get
            {
                if (_sessionFactory == null)
                {
                    lock (lockObject) //this way we can ensure, that no other thread is within this lock clause.
                    {
                        // The second null test inside the lock stops two threads that both saw
                        // null outside it from building two factories.
                        if (_sessionFactory == null)
                        {
                            _sessionFactory = ConfigurationHelper.CreateConfiguration().BuildSessionFactory();
                        }
                    }
                }
                return _sessionFactory;
            }
        }

        public static ISession OpenSession()
        {
            return SessionFactory.OpenSession();
        }


        /// <summary>
        /// Static field initializers run before any static member is used, so this lock object
        /// already exists when SessionFactory first needs it.
        /// </summary>
        private static object lockObject = new object();
    }
}
