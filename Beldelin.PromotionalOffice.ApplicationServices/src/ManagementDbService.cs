/*
 * Looks up one company record in the management database, either by database Guid or by login
 * name, and copies it into a DatabaseInformation. Each lookup opens its own ManagementConnection
 * and transaction, runs one repository query and commits. It returns null when no record matches;
 * otherwise CreateDatabaseInfo maps the entity's fields.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer.ManagementRepository;

namespace Beldelin.PromotionalOffice.ApplicationServices
{
	public class ManagementDbService
	{
		public DatabaseInformation GetDatabaseInformation(System.Guid databaseGuid)
		{
			Guard.IsNotNull(databaseGuid, "databaseGuid");

			using (var conn = new ManagementConnection())
				using (var trans = conn.Session.BeginTransaction())
				{
					var repo = new PromotionalOfficeDatabaseRepository(conn);

					var promotionalOfficeDatabase = repo.GetCompanyByDatabaseId(databaseGuid);
					// The commit runs whether or not a record was found, so the transaction is
					// closed before the null check returns.
					trans.Commit();

					if (promotionalOfficeDatabase == null)
						return null;

					return CreateDatabaseInfo(promotionalOfficeDatabase);
				}
		}

		public DatabaseInformation GetDatabaseInformation(string company)
		{
			Guard.IsNotNull(company, "company");

			using (var conn = new ManagementConnection())
				using (var trans = conn.Session.BeginTransaction())
				{
					var repo = new PromotionalOfficeDatabaseRepository(conn);

					var promotionalOfficeDatabase = repo.GetCompanyByLoginName(company);
					trans.Commit();

					if (promotionalOfficeDatabase == null)
						return null;

					return CreateDatabaseInfo(promotionalOfficeDatabase);
				}
		}

		/// <summary>
		/// Both callers run this inside their using blocks, so the entity is read before the
		/// connection is disposed.
		/// </summary>
		private static DatabaseInformation CreateDatabaseInfo(PromotionalOfficeDatabase promotionalOfficeDatabase)
		{
			var companyId = (int)promotionalOfficeDatabase.PromotionalOfficeDatabaseId;
			var companyName = promotionalOfficeDatabase.CompanyName;
			var guid = promotionalOfficeDatabase.DatabaseIdentifier;
			var disabled = promotionalOfficeDatabase.CompanyAccountDisabled;
			var info = new DatabaseInformation(companyId, companyName, guid, promotionalOfficeDatabase.Rightsmanagement.Value, disabled);
			return info;
		}
	}
}
