/*
 * Reopens an indent and recalculates the owning customer's credit limit. DataPortal_Execute first
 * resolves the id through Indent.GetActiveIndentId. It reads the indent's customer,
 * IndentSuccessor flag and storage location, and stops when that flag is set or the storage
 * location is inactive. Otherwise it clears IsClosed on the indent and on its position manager
 * rows and sets the indent's general status to 1. Execute is the entry point: on the client it
 * routes the command through the CSLA data portal, and elsewhere it runs the same method in
 * process. All three statements share one command object, so its parameters are cleared between
 * them.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    /// <summary>
    /// Open an closed indent. Changes CustomerCreditBalance
    /// </summary>
    [Serializable]
    internal class OpenIndentCommand : CommandBase<OpenIndentCommand>
    {
        #region business methods

        /// <summary>
        /// Id of the indent to reopen. It travels with the command through the data portal, and
        /// DataPortal_Execute overwrites it with the active id before any query runs.
        /// </summary>
        long indentId;

        private OpenIndentCommand(long indentId)
        {
            this.indentId = indentId;
        }



        protected override void DataPortal_Execute()
        {
            // Every later query and update uses the id returned here, not the one passed to
            // Execute.
            indentId = Indent.GetActiveIndentId(indentId);

            using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
            {
                using (SqlCommand cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT [CustomerId],[IndentSuccessor],[StorageLocationId] FROM [Indent] WHERE [IndentId] = @IndentId";
#pragma warning disable BA0003
                    // The same parameter name is added again before the update, after the storage
                    // location query has cleared the list.
                    cm.Parameters.Add("IndentId", SqlType.BigInt).Value = indentId;
#pragma warning restore BA0003
                    long customerId;
                    bool isBaseIndent;
                    int storageLocationId;
                    // Only the first row is read. The IndentSuccessor column is read as a boolean
                    // into isBaseIndent.
                    using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                    {
                        dr.Read();
                        customerId = dr.GetInt64(0);
                        isBaseIndent = dr.GetBoolean(1);
                        storageLocationId = dr.GetInt32(2);

                        dr.Close();
                    }

                    // A true IndentSuccessor value aborts with "NotBaseIndent" before anything is
                    // written, so the indent stays closed.
                    if (isBaseIndent)
                    {
                        throw new InvalidOperationException("NotBaseIndent");
                    }


                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT [IsActiv] FROM [StorageLocation] WHERE [StorageLocationId] = @StorageLocationId";
                    // Clearing is required because the command still holds @IndentId from the
                    // first query.
                    cm.Parameters.Clear();
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(StorageLocationColumns.StorageLocationId), storageLocationId);
                    using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                    {
                        dr.Read();
                        bool IsActiv = dr.GetBoolean(StorageLocationColumns.IsActiv.ToString());
                        dr.Close();

                        // An inactive storage location aborts before the update, so an indent at
                        // such a location is never reopened.
                        if (!IsActiv)
                        {
                            throw new InvalidOperationException("StorageLocationIsNotActiv");
                        }

                    }


                    // Both statements run as one ExecuteNonQuery batch and share @IndentId. The
                    // second statement reopens the manager data of every position that belongs to
                    // the indent.
                    cm.CommandText = " UPDATE [Indent] SET [IsClosed] = 0, [IndentGeneralStatusId] = 1 WHERE [IndentId] = @IndentId;" +
                                    @"UPDATE
	                                        [IndentManagerPositionData]
                                        SET 
	                                        [IsClosed] = 0
                                        WHERE
	                                    [IndentManagerPositionData].[IndentPositionId] IN 
                                                (
				                                    SELECT 
					                                    [IndentPositionId] 
				                                    FROM 
					                                    [IndentPosition] 
				                                    WHERE 
					                                    [IndentId] = @IndentId
			                                    )";
                    cm.Parameters.Clear();
#pragma warning disable BA0003
                    cm.Parameters.Add("IndentId", SqlType.BigInt).Value = indentId;
#pragma warning restore BA0003
                    cm.ExecuteNonQuery();

                    // Reached only when both checks passed and the update ran, because any earlier
                    // throw skips it.
                    Models.PersonManagement.Customer.CalculateCreditLimit(customerId);


                }
            }
        }
        public static void Execute(long indentId)
        {
            var instance = new OpenIndentCommand(indentId);
            // On the client the command crosses the data portal, and a DataPortalException is
            // unwrapped so callers receive the business exception, for example the
            // InvalidOperationException raised above.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(instance);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                // Outside the client the command is executed directly in the current process,
                // without another portal hop.
                instance.DataPortal_Execute();
            }
        }
        #endregion
    }
}
