/*
 * Loads every customer database entry through the NHibernate management repository, inside one
 * session and transaction, and converts each into a CustomerDatabase.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer.ManagementRepository;

namespace Beldelin.PromotionalOffice.DataLayer
{
    public class ManagementDatabase
    {
        public static IEnumerable<CustomerDatabase> GetCustomerDatabase()
        {
            var databases = new List<CustomerDatabase>();
            using (var con = new ManagementConnection())
            using (var transaction = con.Session.BeginTransaction())
            {
                var databaseRepository = new PromotionalOfficeDatabaseRepository(con);
                foreach (var poDatabase in databaseRepository.GetDatabases())
                {
                    var database = new CustomerDatabase((int)poDatabase.PromotionalOfficeDatabaseId,
                        poDatabase.CompanyName, poDatabase.CompanyAccountDisabled, poDatabase.DatabaseServer,
                        poDatabase.DatabaseName, poDatabase.RealCompanyName, poDatabase.Rightsmanagement.Value);
                    databases.Add(database);
                }
            }
            // The list is fully built before it is returned, so callers can enumerate it after the
            // session has been disposed.
            return databases;
        }
    }
}
