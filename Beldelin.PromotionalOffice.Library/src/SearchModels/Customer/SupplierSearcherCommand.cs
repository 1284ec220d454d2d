/*
 * Finds the suppliers that match every given search criterion and loads their list rows. Execute
 * runs the command in-process when not on the logical client; otherwise it sends the command
 * through the CSLA data portal. DataPortal_Execute then runs one ID query per parameter on a
 * shared connection. It intersects the ID lists as it goes and stops at the first empty
 * intersection. The surviving IDs go into an IN clause against SupplierListView, and
 * SupplierSearchResultList.CreateFromSearch builds the result from that command, which reaches the
 * caller through the _result field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using SqlCommand=Devart.Data.SqlServer.SqlCommand;
using Beldelin.PromotionalOffice.Library.SearchModels.Supplier;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    [Serializable]
    public class SupplierSearcherCommand : CommandBase<SupplierSearcherCommand>
    {
        /// <summary>
        /// The criteria, combined with AND. The field is part of the serializable command, so the
        /// criteria travel with it when the data portal moves the command.
        /// </summary>
        private readonly SupplierSearcherParameterList _customerSearchParameters;
        /// <summary>
        /// Filled by DataPortal_Execute and read by Execute afterwards. It stays the empty list
        /// from CreateNew when no supplier matches or the parameter list is empty.
        /// </summary>
        private SupplierSearchResultList _result;

        #region  Factory Methodes

        #region Constructor

        /// <summary>
        /// Private, so instances come only from Execute. It stores a reference to the list as
        /// given.
        /// </summary>
        private SupplierSearcherCommand(SupplierSearcherParameterList customerSearchParameters)
        {
            _customerSearchParameters = customerSearchParameters;
        }

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="SupplierSearcherCommand"/>
        /// </summary>
        public static SupplierSearchResultList Execute(SupplierSearcherParameterList customerSearchParameters)
        {
            var result = new SupplierSearcherCommand(customerSearchParameters);

            // In any logical location other than the client, the data access runs directly on this
            // instance. Only on the client does the command go through DataPortal.
            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Client)
                result.DataPortal_Execute();
            else
            {
                try
                {
                    // The portal can hand back a different instance than the one it was given, so
                    // the returned command replaces result before _result is read.
                    result = DataPortal.Execute(result);
                }
                catch (DataPortalException ex)
                {
                    // Unwraps the portal exception and rethrows the exception raised by the
                    // server-side code, so callers catch the business exception itself.
                    throw ex.BusinessException;
                }
            }

            return result._result;
        }
        #endregion
        /// <summary>
        /// Each parameter narrows the set of supplier IDs, and the final set feeds one query
        /// against SupplierListView. Example: CompanyName yields [4, 7, 9] and AnyPostCode yields
        /// [7, 9, 12], so the IN clause receives 7,9.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            #region _result implementieren (e.g. List oder Object)

            // Set first so that every early return below still leaves the caller an empty,
            // non-null list.
            _result = SupplierSearchResultList.CreateNew();

            #endregion
            

            // One connection manager serves every ID query and the final list query, and it is
            // disposed when this block ends.
            using (var connectionManager = Database.GetConnectionManager())
            {
                List<long> finalIds = null;

                // A null parameter list throws here. An empty one skips the loop and leaves
                // finalIds null.
                foreach (SupplierSearcherParameterItem customerSearchParameter in _customerSearchParameters)
                {
                    List<long> resultIds = DoIdSearchForParameter(connectionManager, customerSearchParameter);
                    finalIds = CreateCombinedList(finalIds, resultIds);

                    // Once the intersection is empty, no later criterion can add IDs back, so the
                    // remaining queries are skipped and the empty result stands.
                    if (finalIds == null || finalIds.Count == 0)
                        return;
                }

                // finalIds is null here only for an empty parameter list, and that case returns no
                // suppliers rather than all of them.
                if (finalIds == null)
                    return;

                 SqlCommand cmd = connectionManager.CreateCommand();
                 {
                    
                    #region StoredProcedure implementieren
                    {
                        try
                        {
                            // finalIds cannot be empty here, because the loop returns on an empty
                            // intersection, so the IN list always has at least one ID.
                            var idString = CreateIdString(finalIds);

                            var commandText = new StringBuilder();
                            commandText.AppendLine(@"
SELECT
    [SupplierListView].[SupplierId],
    [SupplierListView].[CreditorNumber],
    [SupplierListView].[Name],
    [SupplierListView].[NameAffex],
    [SupplierListView].[PromotionalContentANumber],
    [SupplierListView].[SupplierWarningLength],
    [SupplierListView].[SupplierNoticeLength],
    [SupplierListView].[IsActive],
    [SupplierListView].[UpdateTime],
    [SupplierListView].[Line1],
    [SupplierListView].[Line2],
    [SupplierListView].[Line3],
    [SupplierListView].[PostCode],
    [SupplierListView].[City],
    [SupplierListView].[CountryId],
    [SupplierListView].[FirstName],
    [SupplierListView].[LastName],
    [SupplierListView].[Value],
    [SupplierListView].[CurrencyId],
    [SupplierListView].[ArticleInfo], 
    [SupplierListView].[SupplierIdentifier]
FROM 
    [SupplierListView]
WHERE
");

                            // The IDs go into the SQL text as digits rather than as parameters, so
                            // the statement grows with the number of matches.
                            commandText.AppendFormat("[SupplierListView].[SupplierId] IN ({0})", idString);

                            cmd.CommandText = commandText.ToString();
                            cmd.CommandType = CommandType.Text;

                            #endregion

                            #region _result befüllen
                            
                            // Replaces the empty list created at the start of the method with the
                            // rows read through cmd.
                            _result = SupplierSearchResultList.CreateFromSearch(cmd, 0);

                            #endregion
                        }
                        finally
                        {
                            // Runs even when building the text or CreateFromSearch throws, so the
                            // command is released before the connection manager is disposed.
                            if(cmd!=null) cmd.Dispose();
                        }
                    }
                 }
            }
        }

        /// <summary>
        /// Picks the ID query for one criterion by its key. Every branch returns a new list without
        /// duplicates, never null.
        /// </summary>
        private List<long> DoIdSearchForParameter(ConnectionManager<SqlConnection> connectionManager, SupplierSearcherParameterItem customerSearchParameter)
        {
            switch (customerSearchParameter.Searchkey)
            {
                case SupplierSearcherKeyEnum.CompanyName:
                    return DoIdSearchForCompanyName(connectionManager, customerSearchParameter);

                case SupplierSearcherKeyEnum.AnyEmail:
                    return DoIdSearchForAnyEmail(connectionManager, customerSearchParameter);

                case SupplierSearcherKeyEnum.AnyPostCode:
                    return DoIdSearchForAnyPostCode(connectionManager, customerSearchParameter);

                case SupplierSearcherKeyEnum.CreditorNumber:
                    return DoIdSearchForCreditorNumber(connectionManager, customerSearchParameter);

                // Any key value without a branch here makes the whole search fail.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Substring match on Supplier.Name: the value is wrapped in % on both sides, so "print"
        /// matches any name that contains it.
        /// </summary>
        private List<long> DoIdSearchForCompanyName(ConnectionManager<SqlConnection> connectionManager, SupplierSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[Supplier].[SupplierId] 
FROM 
	[Supplier] 
WHERE 
	[Supplier].[Name] like @CompanyName";
                // A null SearchValue formats as an empty string. The pattern then becomes %%,
                // which matches every supplier whose name is not null.
                command.Parameters.AddWithValue("@CompanyName", string.Format("%{0}%", customerSearchParameter.SearchValue));

                using (var safeReader = new SafeDataReader(command.ExecuteReader()))
                {
                    while (safeReader.Read())
                    {
                        long readLong = safeReader.GetInt64(0);
                        // The linear Contains check keeps the list free of repeats, at a cost that
                        // grows with the square of the row count.
                        if (result.Contains(readLong) == false)
                            result.Add(readLong);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Substring match on RootAddress.PostCode. A supplier with several matching addresses
        /// comes back once because of DISTINCT.
        /// </summary>
        private List<long> DoIdSearchForAnyPostCode(ConnectionManager<SqlConnection> connectionManager, SupplierSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT DISTINCT
	[Supplier].[SupplierId]
FROM 
	[RootAddress]
	INNER JOIN [Supplier] ON [RootAddress].[SupplierId] = [Supplier].[SupplierId]
WHERE 
	[RootAddress].[PostCode] LIKE @postCode";
                command.Parameters.AddWithValue("@postCode", string.Format("%{0}%", customerSearchParameter.SearchValue));

                using (var safeReader = new SafeDataReader(command.ExecuteReader()))
                {
                    while (safeReader.Read())
                    {
                        long readLong = safeReader.GetInt64(0);
                        if (result.Contains(readLong) == false)
                            result.Add(readLong);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Collects suppliers with a matching contact detail value in two passes into a table
        /// variable. In the first pass the contact detail links straight to the supplier. In the
        /// second it links to a contact person, who is in turn linked to the supplier. Both passes
        /// filter on fixed type and reference-type IDs. The final SELECT DISTINCT reduces a
        /// supplier found by both passes, or through several details, to one row.
        /// </summary>
        private List<long> DoIdSearchForAnyEmail(ConnectionManager<SqlConnection> connectionManager, SupplierSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
DECLARE @tmpTable TABLE (SupplierId BIGINT)

-- Suche in den Hauptdaten
INSERT INTO @tmpTable ( [SupplierId] )
SELECT 
	[Supplier].[SupplierId]
FROM 
	[ContactDetail]
	INNER JOIN [LinkContactDetail] ON [ContactDetail].[ContactDetailId] = [LinkContactDetail].[SourceId]
	INNER JOIN [Supplier] ON [LinkContactDetail].[TargetId] = [Supplier].[SupplierId]
WHERE 
	[ContactDetail].[ContactDetailTypeId] = 5 
	AND [ContactDetail].[Value] LIKE @mail
	AND [ContactDetail].[PrimaryReferenceTypeId] = 3

-- Suche in den Contaktpersonen
INSERT INTO @tmpTable ( [SupplierId] )
SELECT 
	[Supplier].[SupplierId]
FROM 
	[ContactDetail]
	INNER JOIN [LinkContactDetail] ON [ContactDetail].[ContactDetailId] = [LinkContactDetail].[SourceId]
	INNER JOIN [ContactPerson] ON [LinkContactDetail].[TargetId] = [ContactPerson].[ContactPersonId]
	INNER JOIN [LinkContactPerson] ON [ContactPerson].[ContactPersonId] = [LinkContactPerson].[SourceId]
	INNER JOIN [Supplier] ON [LinkContactPerson].[TargetId] = [Supplier].[SupplierId]
WHERE 
	[ContactDetail].[ContactDetailTypeId] = 5 
	AND [ContactDetail].[Value] LIKE @mail
	AND [ContactDetail].[PrimaryReferenceTypeId] = 4
	AND [LinkContactDetail].[PrimaryReferenceTypeId] = 3
	
SELECT DISTINCT * FROM @tmpTable";
                
                // Wrapped in % on both sides, so any part of an address value matches.
                command.Parameters.AddWithValue("@mail", string.Format("%{0}%", customerSearchParameter.SearchValue));

                using (var safeReader = new SafeDataReader(command.ExecuteReader()))
                {
                    while (safeReader.Read())
                    {
                        long readLong = safeReader.GetInt64(0);
                        if (result.Contains(readLong) == false)
                            result.Add(readLong);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the other searches, no % is added. The creditor number must match the whole
        /// column unless the value itself contains LIKE wildcards such as % or _.
        /// </summary>
        private List<long> DoIdSearchForCreditorNumber(ConnectionManager<SqlConnection> connectionManager, SupplierSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[Supplier].[SupplierId] 
FROM 
	[Supplier] 
WHERE 
	[Supplier].[CreditorNumber] like @CreditorNumber";
                // A null value becomes an empty string, which matches only empty creditor numbers.
                command.Parameters.AddWithValue("@CreditorNumber", string.Format("{0}", customerSearchParameter.SearchValue));

                using (var safeReader = new SafeDataReader(command.ExecuteReader()))
                {
                    while (safeReader.Read())
                    {
                        long readLong = safeReader.GetInt64(0);
                        if (result.Contains(readLong) == false)
                            result.Add(readLong);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Intersects two ID lists and keeps the order of the first. A null list counts as no
        /// constraint, so the first call returns resultIds itself rather than a copy. Example: [4,
        /// 7, 9] and [7, 9, 12] give [7, 9]. Each Contains scans resultIds, so the work is the
        /// product of the two lengths.
        /// </summary>
        private static List<long> CreateCombinedList(List<long> articleIds, List<long> resultIds)
        {
            if (articleIds == null)
                return resultIds;

            if (resultIds == null)
                return articleIds;

            var retVal = new List<long>();

            foreach (long articleId in articleIds)
            {
                if (resultIds.Contains(articleId))
                    retVal.Add(articleId);
            }

            return retVal;
        }

        /// <summary>
        /// Joins the IDs with commas and no spaces for the IN clause, so [7, 9] becomes "7,9". An
        /// empty input gives an empty string.
        /// </summary>
        private static string CreateIdString(IEnumerable<long> articleIds)
        {
            var result = new StringBuilder();

            foreach (long articleId in articleIds)
            {
                if(result.Length != 0)
                    result.Append(",");

                result.Append(articleId);
            }
                
            return result.ToString();
        }

    }

}
