/*
 * Finds the customers that match every given criterion and loads their list rows. Each
 * CustomerSearcherParameterItem is routed by its key to an id query on company name, e-mail or
 * post code, and the id sets are intersected. An empty set or an empty parameter list leaves the
 * empty result. Otherwise the surviving ids are written into an IN clause over CustomerListView,
 * whose rows fill the result. Execute runs the command through the CSLA data portal on the client
 * or directly elsewhere, and returns the _result field that DataPortal_Execute sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
	[Serializable]
	public class CustomerSearcherCommand : CommandBase<CustomerSearcherCommand>
	{
		private readonly CustomerSearcherParameterList _customerSearchParameters;

		private CustomerSearchResultList _result;

		private CustomerSearcherCommand(CustomerSearcherParameterList customerSearchParameters)
		{
			_customerSearchParameters = customerSearchParameters;
		}

		/// <summary>
		/// On the client DataPortal.Execute returns the instance holding the result, so cmd is
		/// reassigned, and a DataPortalException is unwrapped to its business exception.
		/// </summary>
		public static CustomerSearchResultList Execute(CustomerSearcherParameterList customerSearchParameters)
		{
			var cmd = new CustomerSearcherCommand(customerSearchParameters);
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex)
				{
					throw ex.BusinessException;
				}
			}
			else
			{
				cmd.DataPortal_Execute();
			}
			return cmd._result;
		}

		/// <summary>
		/// The result starts empty so the early returns still give callers a non-null list.
		/// Example: a company name search giving [12,40,77] and a post code search giving
		/// [40,77,90] leave [40,77] for the final query.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			_result = CustomerSearchResultList.CreateNew();

			using (var connectionManager = Database.GetConnectionManager())
			{
				List<long> ids = null;

				//first do customers that have a relation to the given search strings
				foreach (var customerSearchParameter in _customerSearchParameters)
				{
					var custIds = DoIdSearchForParameter(connectionManager, customerSearchParameter);
					ids = CreateCombinedList(ids, custIds);
					if (ids == null || ids.Count == 0)
					{
						return;  //if nothing found, we have to do a search for every parameter
					}
				}

				if (ids == null)
				{
					return;
				}

				//then do the final search
				using (var cmd = connectionManager.CreateCommand())
				{
					string idString;
					StringBuilder sb = null;
					// ids has at least one element here, because an empty intersection already
					// returned above, so the IN list is never empty. For [40,77] the WHERE clause
					// becomes [CustomerListView].[CustomerId] IN (40,77).
					idString = CreateIdString(ids);
					sb = new StringBuilder();
					sb.AppendLine(@"
SELECT
    [CustomerListView].[CustomerId] ,
    [CustomerListView].[DebitorNumber] ,
    [CustomerListView].[Name] ,
    [CustomerListView].[NameAffex] ,
    [CustomerListView].[AdministrativUserId] ,
    [CustomerListView].[CustomerWarningLength] ,
    [CustomerListView].[CustomerNoticeLength] ,
    [CustomerListView].[IsActive] ,
    [CustomerListView].[UpdateTime] ,
    [CustomerListView].[Line1] ,
    [CustomerListView].[PostCode] ,
    [CustomerListView].[City] ,
    [CustomerListView].[CountryId] ,
    [CustomerListView].[FirstName] ,
    [CustomerListView].[LastName] ,
    [CustomerListView].[AgentUserId] ,
    [CustomerListView].[CustomerUserEventNameBackup] ,
    [CustomerListView].[SollEndDate] ,
    [CustomerListView].[ColorCode] ,
    [CustomerListView].[AgentId] ,
    [CustomerListView].[Value] ,
    [CustomerListView].[CreditLeft],
    [CustomerListView].[Line2],
    [CustomerListView].[Line3],
    [CustomerListView].[CustomerIdentifier]
FROM 
    [CustomerListView]
WHERE
");
					// If the parameter list is empty, the empty result is returned before this step,
					// so ids is never null here.
					sb.AppendFormat("[CustomerListView].[CustomerId] IN ({0})", idString);

					cmd.CommandText = sb.ToString();
					cmd.CommandType = CommandType.Text;
					_result = CustomerSearchResultList.CreateFromSearch(cmd, 0);
				}
			}
		}

		/// <summary>
		/// Keys outside the three handled cases throw NotImplementedException and abort the search.
		/// </summary>
		private List<long> DoIdSearchForParameter(ConnectionManager<SqlConnection> connectionManager, CustomerSearcherParameterItem customerSearchParameter)
		{
			switch (customerSearchParameter.Searchkey)
			{
				case CustomerSearcherKeyEnum.CompanyName:
					return DoIdSearchForCompanyName(connectionManager, customerSearchParameter);

				case CustomerSearcherKeyEnum.AnyEmail:
					return DoIdSearchForAnyEmail(connectionManager, customerSearchParameter);

				case CustomerSearcherKeyEnum.AnyPostCode:
					return DoIdSearchForAnyPostCode(connectionManager, customerSearchParameter);

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Matches customers whose Name contains the value. The value is wrapped as %value%, and a
		/// null value formats to %%, which matches any non-null name.
		/// </summary>
		private List<long> DoIdSearchForCompanyName(ConnectionManager<SqlConnection> connectionManager, CustomerSearcherParameterItem customerSearchParameter)
		{
			var custIds = new List<long>();
			using (var cmd = connectionManager.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
SELECT 
	[Customer].[CustomerId] 
FROM 
	[Customer] 
WHERE 
	[Customer].[Name] like @CompanyName";
				cmd.Parameters.AddWithValue("@CompanyName", string.Format("%{0}%", customerSearchParameter.SearchValue));

				using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dataReader.Read())
					{
						var custId = dataReader.GetInt64(0);
						if (!custIds.Contains(custId))
						{
							custIds.Add(custId);
						}
					}
				}
			}
			return custIds;
		}

		/// <summary>
		/// Matches customers with any RootAddress whose PostCode contains the value, so 12 finds
		/// both 12345 and 91205. The inner join drops addresses without a Customer, and DISTINCT
		/// folds together customers that have several matching addresses.
		/// </summary>
		private List<long> DoIdSearchForAnyPostCode(ConnectionManager<SqlConnection> connectionManager, CustomerSearcherParameterItem customerSearchParameter)
		{
			var custIds = new List<long>();
			using (var cmd = connectionManager.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
SELECT DISTINCT
	[Customer].[CustomerId]
FROM 
	[RootAddress]
	INNER JOIN [Customer] ON [RootAddress].[CustomerId] = [Customer].[CustomerId]
WHERE 
	[RootAddress].[PostCode] LIKE @postCode";
				cmd.Parameters.AddWithValue("@postCode", string.Format("%{0}%", customerSearchParameter.SearchValue));

				using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dataReader.Read())
					{
						var custId = dataReader.GetInt64(0);
						if (!custIds.Contains(custId))
						{
							custIds.Add(custId);
						}
					}
				}
			}
			return custIds;
		}

		/// <summary>
		/// Collects customer ids into a table variable along two paths: contact details linked
		/// straight to a customer, and contact details of contact persons linked to a customer.
		/// Each path filters by fixed type ids and a %value% match on Value. The final SELECT
		/// DISTINCT merges customers found by both paths, and the Contains check in the loop also
		/// keeps the list free of duplicates.
		/// </summary>
		private List<long> DoIdSearchForAnyEmail(ConnectionManager<SqlConnection> connectionManager, CustomerSearcherParameterItem customerSearchParameter)
		{
			var custIds = new List<long>();
			using (var cmd = connectionManager.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = @"
DECLARE @tmpTable TABLE (CustomerId BIGINT)

-- Suche in den Hauptdaten
INSERT INTO @tmpTable ( [CustomerId] )
SELECT 
	[Customer].[CustomerId]
FROM 
	[ContactDetail]
	INNER JOIN [LinkContactDetail] ON [ContactDetail].[ContactDetailId] = [LinkContactDetail].[SourceId]
	INNER JOIN [Customer] ON [LinkContactDetail].[TargetId] = [Customer].[CustomerId]
WHERE 
	[ContactDetail].[ContactDetailTypeId] = 5 
	AND [ContactDetail].[Value] LIKE @mail
	AND [ContactDetail].[PrimaryReferenceTypeId] = 2

-- Suche in den Contaktpersonen
INSERT INTO @tmpTable ( [CustomerId] )
SELECT 
	[Customer].[CustomerId]
FROM 
	[ContactDetail]
	INNER JOIN [LinkContactDetail] ON [ContactDetail].[ContactDetailId] = [LinkContactDetail].[SourceId]
	INNER JOIN [ContactPerson] ON [LinkContactDetail].[TargetId] = [ContactPerson].[ContactPersonId]
	INNER JOIN [LinkContactPerson] ON [ContactPerson].[ContactPersonId] = [LinkContactPerson].[SourceId]
	INNER JOIN [Customer] ON [LinkContactPerson].[TargetId] = [Customer].[CustomerId]
WHERE 
	[ContactDetail].[ContactDetailTypeId] = 5 
	AND [ContactDetail].[Value] LIKE @mail
	AND [ContactDetail].[PrimaryReferenceTypeId] = 4
	AND [LinkContactDetail].[PrimaryReferenceTypeId] = 2
	
SELECT DISTINCT * FROM @tmpTable";
				cmd.Parameters.AddWithValue("@mail", string.Format("%{0}%", customerSearchParameter.SearchValue));

				using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
				{
					while (dataReader.Read())
					{
						var id = dataReader.GetInt64(0);
						if (!custIds.Contains(id))
						{
							custIds.Add(id);
						}
					}
				}
			}
			return custIds;
		}

		/// <summary>
		/// Intersects the running id set with one criterion's ids, keeping the order of the first
		/// list. Null stands for no criterion applied yet, so the other list is returned unchanged.
		/// Example: null and [12,40] give [12,40]; [12,40] and [40,90] give [40].
		/// </summary>
		private static List<long> CreateCombinedList(List<long> articleIds, List<long> resultIds)
		{
			if (articleIds == null)
			{
				return resultIds;
			}
			if (resultIds == null)
			{
				return articleIds;
			}
			var combinedList = new List<long>();
			foreach (var articleId in articleIds)
			{
				if (resultIds.Contains(articleId))
				{
					combinedList.Add(articleId);
				}
			}
			return combinedList;
		}

		/// <summary>
		/// Joins the ids with commas and no spaces, putting a separator before every id but the
		/// first. [40,77] gives 40,77, and an empty sequence gives an empty string.
		/// </summary>
		private static string CreateIdString(IEnumerable<long> articleIds)
		{
			var sb = new StringBuilder();
			foreach (var articleId in articleIds)
			{
				if (sb.Length != 0)
				{
					sb.Append(",");
				}
				sb.Append(articleId);
			}
			return sb.ToString();
		}
	}
}
