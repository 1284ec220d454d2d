/*
 * Wraps one NHibernate session on the management database, opened in the constructor and disposed
 * along with this object.
 */
using System;
using NHibernate;

namespace Beldelin.PromotionalOffice.DataLayer.ManagementRepository
{
    public class ManagementConnection: IDisposable
    {
        public ManagementConnection()
        {
            Session = NHibernateHelper.OpenSession();
        }

        public void Dispose()
        {
            Session.Dispose();
        }

        public ISession Session { get; private set; }
    }
}
