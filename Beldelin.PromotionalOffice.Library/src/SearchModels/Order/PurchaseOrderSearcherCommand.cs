/*
 * Finds the orders that match all given criteria and loads their rows from OrderListView. Execute
 * either runs the work in-process or, on the logical client, sends the command through the CSLA
 * data portal and reads _result from the instance that comes back. DataPortal_Execute runs one ID
 * query per criterion on one connection, intersects the ID lists and stops at the first empty set.
 * The surviving IDs form an IN clause, and OrderSearchResultList.CreateFromSearch reads that
 * command. The criteria cover supplier name, the closed flag, the presence or absence of an order
 * state, and the creditor number stored on the order.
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

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    [Serializable]
    public class PurchaseOrderSearcherCommand : CommandBase<PurchaseOrderSearcherCommand>
    {
        /// <summary>
        /// The criteria, combined with AND. They travel with the serializable command across the
        /// data portal.
        /// </summary>
        private readonly PurchaseOrderSearcherParameterList _customerSearchParameters;
        /// <summary>
        /// Set by DataPortal_Execute and returned by Execute. It stays the empty list from
        /// CreateNew when nothing matches.
        /// </summary>
        private OrderSearchResultList _result;

        #region  Factory Methodes

        #region Constructor

        private PurchaseOrderSearcherCommand(PurchaseOrderSearcherParameterList customerSearchParameters)
        {
            _customerSearchParameters = customerSearchParameters;
        }

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="PurchaseOrderSearcherCommand"/>
        /// </summary>
        public static OrderSearchResultList Execute(PurchaseOrderSearcherParameterList customerSearchParameters)
        {
            var result = new PurchaseOrderSearcherCommand(customerSearchParameters);

            // Outside the logical client the query runs on this instance directly. Only the client
            // goes through DataPortal.
            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Client)
                result.DataPortal_Execute();
            else
            {
                try
                {
                    // The portal can return another instance, so _result must be read from the
                    // returned command, not the original.
                    result = DataPortal.Execute(result);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the exception raised by the server-side code instead of the portal
                    // wrapper.
                    throw ex.BusinessException;
                }
            }

            return result._result;
        }
        #endregion
        protected override void DataPortal_Execute()
        {
            #region _result implementieren (e.g. List oder Object)

            // Created before any query so that every early return leaves a non-null, empty list.
            _result = OrderSearchResultList.CreateNew();

            #endregion
            

            // All per-criterion queries and the final OrderListView query share this connection
            // manager.
            using (var connectionManager = Database.GetConnectionManager())
            {
                List<long> finalIds = null;

                // An empty criteria list skips the loop and leaves finalIds null. A null list
                // throws.
                foreach (PurchaseOrderSearcherParameterItem customerSearchParameter in _customerSearchParameters)
                {
                    List<long> resultIds = DoIdSearchForParameter(connectionManager, customerSearchParameter);
                    finalIds = CreateCombinedList(finalIds, resultIds);

                    // An empty intersection cannot grow again, so the remaining criteria are never
                    // queried.
                    if (finalIds == null || finalIds.Count == 0)
                        return;
                }

                // finalIds is only null for an empty criteria list, and in that case no orders are
                // returned.
                if (finalIds == null)
                    return;

                 SqlCommand cmd = connectionManager.CreateCommand();
                 {

                    #region StoredProcedure implementieren
                    {
                        try
                        {
                            // finalIds holds at least one ID here, so the IN list is never empty.
                            var idString = CreateIdString(finalIds);

                            var commandText = new StringBuilder();
                            commandText.AppendLine(@"
SELECT
    *
FROM 
    [OrderListView]
WHERE
");

                            // SELECT * means the columns CreateFromSearch receives are whatever
                            // OrderListView defines.
                            commandText.AppendFormat("[OrderListView].[OrderId] IN ({0})", idString);

                            cmd.CommandText = commandText.ToString();
                            cmd.CommandType = CommandType.Text;

                            #endregion

                            #region _result befüllen

                            // Replaces the empty initial list with the rows read through cmd.
                            _result = OrderSearchResultList.CreateFromSearch(cmd);

                            #endregion
                        }
                        finally
                        {
                            // Releases the command even if CreateFromSearch throws.
                            if(cmd!=null) cmd.Dispose();
                        }
                    }
                 }
            }
        }

        /// <summary>
        /// Maps each criterion key to its ID query. Every branch returns a fresh list without
        /// duplicates.
        /// </summary>
        private List<long> DoIdSearchForParameter(ConnectionManager<SqlConnection> connectionManager,
                                                  PurchaseOrderSearcherParameterItem customerSearchParameter)
        {
            switch (customerSearchParameter.Searchkey)
            {
                case PurchaseOrderSearcherKeyEnum.SupplierName:
                    return DoIdSearchForSupplierName(connectionManager, customerSearchParameter);

                case PurchaseOrderSearcherKeyEnum.IsClosed:
                    return DoIdSearchForIsClosed(connectionManager, customerSearchParameter);

                case PurchaseOrderSearcherKeyEnum.HasState:
                    return DoIdSearchForHasState(connectionManager, customerSearchParameter);

                case PurchaseOrderSearcherKeyEnum.HasNotState:
                    return DoIdSearchForHasNotState(connectionManager, customerSearchParameter);

                case PurchaseOrderSearcherKeyEnum.CreditorNumber:
                    return DoIdSearchForCreditorNumber(connectionManager, customerSearchParameter);

                default:
                    // A key value with no branch aborts the whole search.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns ids of orders whose IsComplete equals the search value and whose isChanceled
        /// flag is 0. The value is sent as a bool ("True" as text is no bit to MariaDB).
        /// </summary>
        private List<long> DoIdSearchForIsClosed(ConnectionManager<SqlConnection> connectionManager, PurchaseOrderSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[Order].[OrderId] 
FROM 
	[Order] 
WHERE 
	[Order].[IsComplete] = @Completed AND [Order].[isChanceled] = 0";
                // Convert.ToBoolean maps null to false, so a missing value finds open orders. A
                // string must read "True" or "False" in any case, and any other text throws
                // FormatException.
                command.Parameters.AddWithValue("@Completed", Convert.ToBoolean(customerSearchParameter.SearchValue));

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
        /// Returns only orders whose PrimaryReferenceTypeId is 3 and whose TargetId is a supplier
        /// with a name containing the value.
        /// </summary>
        private List<long> DoIdSearchForSupplierName(ConnectionManager<SqlConnection> connectionManager, PurchaseOrderSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[OrderId] 
FROM 
	[Order] 
WHERE 
	[PrimaryReferenceTypeId] = 3 AND
	[TargetId] IN (SELECT [SupplierId] FROM [Supplier] WHERE [Name] LIKE @SupplierName)";

                // The % on both sides makes this a substring match. A null value gives %%, which
                // matches every non-null name.
                command.Parameters.AddWithValue("@SupplierName", string.Format("%{0}%", customerSearchParameter.SearchValue));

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
        /// Orders linked to at least one state whose text matches the value. No % is added, so the
        /// whole text must match unless the value holds wildcards.
        /// </summary>
        private List<long> DoIdSearchForHasState(ConnectionManager<SqlConnection> connectionManager, PurchaseOrderSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[OrderId]
FROM
	[LinkOrderOrderState] 
WHERE 
	[OrderStateId] IN (SELECT [OrderStateId] FROM [OrderState] WHERE [OrderStateText] LIKE @OrderStateName)";
                command.Parameters.AddWithValue("@OrderStateName", string.Format("{0}", customerSearchParameter.SearchValue));

                using (var safeReader = new SafeDataReader(command.ExecuteReader()))
                {
                    while (safeReader.Read())
                    {
                        long readLong = safeReader.GetInt64(0);
                        // An order linked to several matching states appears once in the result.
                        if (result.Contains(readLong) == false)
                            result.Add(readLong);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The complement of DoIdSearchForHasState: every order with no link to a matching state,
        /// including orders that have no state links at all.
        /// </summary>
        private List<long> DoIdSearchForHasNotState(ConnectionManager<SqlConnection> connectionManager, PurchaseOrderSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[OrderId] 
FROM
	[Order] 
WHERE 
	[Order].[OrderId] NOT IN 
	(
		SELECT 
			[OrderId]
		FROM
			[LinkOrderOrderState] 
		WHERE 
			[OrderStateId] IN 
			(
				SELECT [OrderStateId] FROM [OrderState] WHERE [OrderStateText] LIKE @OrderStateName
			)
	)";
                // Formatted without wildcards, like the HasState search, so the two keys split the
                // orders by the same state match.
                command.Parameters.AddWithValue("@OrderStateName", string.Format("{0}", customerSearchParameter.SearchValue));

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
        /// Matches the SupplierCreditorNumber column on Order itself. No wildcards are added, so
        /// the whole number must match.
        /// </summary>
        private List<long> DoIdSearchForCreditorNumber(ConnectionManager<SqlConnection> connectionManager, PurchaseOrderSearcherParameterItem customerSearchParameter)
        {
            var result = new List<long>();

            using (SqlCommand command = connectionManager.CreateCommand() )
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT 
	[OrderId] 
FROM 
	[Order] 
WHERE 
	[Order].[SupplierCreditorNumber] like @CreditorNumber";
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
        /// Intersects two ID lists in the order of the first. A null list means no constraint, and
        /// on the first call resultIds itself is returned. Example: [10, 11, 15] and [15, 10] give
        /// [10, 15].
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
        /// Joins the IDs with commas for the IN clause, so [10, 15] becomes "10,15".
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
