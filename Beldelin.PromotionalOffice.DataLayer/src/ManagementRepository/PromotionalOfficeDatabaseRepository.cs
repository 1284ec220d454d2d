/*
 * Reads PromotionalOfficeDatabase records through the NHibernate session held by the
 * ManagementConnection passed to the base constructor. Some lookups build a criteria query with an
 * equality restriction on a mapped property name. Others go straight to the session by identifier.
 * All calls use that one session, so the entities returned belong to it.
 */
using System;
using System.Collections.Generic;

using NHibernate;
using NHibernate.Criterion;
using Beldelin.PromotionalOffice.DataLayer.ManagementRepository;

namespace Beldelin.PromotionalOffice.DataLayer.ManagementRepository
{
    /// <summary>
    /// Repository class for <see cref="PromotionalOfficeDatabase"/> definition.
    /// </summary>
    public class PromotionalOfficeDatabaseRepository : ManagementRepository
    {
        public PromotionalOfficeDatabaseRepository(ManagementConnection managementConnection)
            : base(managementConnection)
        {
        }

        /// <summary>
        /// Filters on CompanyName, not on any login field. UniqueResult returns null when no row
        /// matches and throws when more than one does.
        /// </summary>
        public PromotionalOfficeDatabase GetCompanyByLoginName(string companyname)
        {
            return ManagementConnection
                 .Session
                 .CreateCriteria<PromotionalOfficeDatabase>()
                  .Add(Restrictions.Eq("CompanyName", companyname))
                 .UniqueResult<PromotionalOfficeDatabase>();
        }

        public void CreatePromotionalOfficeDatabase(PromotionalOfficeDatabase database)
        {

        }

        /// <summary>
        /// Loads every row of the table, with no paging or ordering.
        /// </summary>
        public IEnumerable<PromotionalOfficeDatabase> GetDatabases()
        {
            return ManagementConnection.Session.CreateCriteria<PromotionalOfficeDatabase>()
                .List<PromotionalOfficeDatabase>();
        }

        public IEnumerable<PromotionalOfficeDatabase> GetDatabasesByPartnerId(long partnerId)
        {
            // Load returns a proxy without querying. The partner row is fetched when the
            // collection is touched, so an unknown partnerId surfaces as an NHibernate exception
            // at that point rather than as an empty list.
            return ManagementConnection.Session.Load<BeldelinPartner>(partnerId).PromotionalOfficeDatabases;
        }

        public PromotionalOfficeDatabase GetCompanyById(long promotionalOfficeDatabaseId)
        {
            // Get returns null when no row has this identifier.
            return ManagementConnection.Session.Get<PromotionalOfficeDatabase>(promotionalOfficeDatabaseId);
        }

        public PromotionalOfficeDatabase GetCompanyByDatabaseId(Guid databaseId)
        {
            var criteria = ManagementConnection.Session
                 .CreateCriteria<PromotionalOfficeDatabase>();
            // The restriction names the mapped property DatabaseIdentifier as a string, so
            // renaming that property means changing this text too.
            criteria.Add(Restrictions.Eq("DatabaseIdentifier", databaseId));
            return criteria.UniqueResult<PromotionalOfficeDatabase>();
        }
    }
}
