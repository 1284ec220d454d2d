/*
 * Closes a batch of selected indents in one command and then recalculates the credit limits of the
 * affected customers. Execute builds the command and runs DataPortal_Execute, either through the
 * CSLA data portal on the client or directly otherwise. ExecuteCommand walks SelectedRows and
 * calls CloseIndent for each row. CloseIndent resolves the row to its active indent, checks that
 * it can be closed, marks the indent and its manager position data closed and, when requested,
 * completes its open custom events. CloseIndent also records each customer id in the shared
 * customerIdList, which ExecuteCommand reads once all rows are done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable]
    public class CloseIndentsCommand : CommandBase<CloseIndentsCommand>
    {

        /// <summary>
        /// Holds the distinct customer ids touched in one run. ExecuteCommand creates it at the
        /// start and sets it back to null at the end, so CloseIndent relies on being called only
        /// from inside ExecuteCommand.
        /// </summary>
        List<long> customerIdList;

        /// <summary>
        /// Private, so instances come only from the static Execute.
        /// </summary>
        CloseIndentsCommand(List<IndentSearchResultItem> selectedRows, bool closeEvents)
        {
            SelectedRows = selectedRows;
            CloseEvents = closeEvents;
        }

        List<IndentSearchResultItem> SelectedRows { get; set; }

        bool CloseEvents { get; set; }


        #region Data Access

        /// <summary>
        /// Runs inside a TransactionScope when invoked through the data portal. A Devart
        /// SqlException is rethrown as a DataLayerException that carries only the original message.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            try
            {
                ExecuteCommand();
            }

            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }



        void ExecuteCommand()
        {
           
            customerIdList = new List<long>();
            using (var ctx = Database.GetConnectionManager())
            {
                foreach (var item in SelectedRows)
                {
                    CloseIndent(item);
                }
                // Credit limits are recalculated after every row is closed, once per distinct
                // customer: rows for customers 5, 5 and 7 give two calls, one for 5 and one for 7.
                // If any CloseIndent throws, this loop is skipped entirely.
                foreach (var customerId in customerIdList)
                {
                    Customer.CalculateCreditLimit(customerId);
                }
            }
            customerIdList = null;
        }

        void CloseIndent(IndentSearchResultItem item)
        {
            // The selected row may point at an older version of the indent. The close acts on the
            // version returned as active, which is reloaded so that IsClosable and the related
            // flags reflect current data.
            var activeIndentId = Indent.GetActiveIndentId(item.IndentId);

            var indent = IndentSearchResultItem.GetByIndentId(activeIndentId);
            if (!indent.IsClosable)
            {
                throw new NotClosableException(indent.NotClosableReasons);
            }

            // Status choice: a calculated position state of Order gives Closed. Otherwise a
            // deletable indent is marked Deleted, and any other indent is marked Closed, because a
            // non-closable indent has already thrown above.
            long indentGeneralStatusId = 0;
            if (indent.IndentCalculatedPositionStateId == (int)PositionStatusEnum.Order)
                indentGeneralStatusId = (int)IndentGeneralStatusEnum.Beldelin_Closed;
            else if (indent.IsDeletable)
                indentGeneralStatusId = (int)IndentGeneralStatusEnum.Beldelin_Deleted;
            else if (indent.IsClosable)
                indentGeneralStatusId = (int)IndentGeneralStatusEnum.Beldelin_Closed;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Sets the indent closed with the chosen status and closes the manager
                    // position data of all its positions, in one batch that shares @IndentId.
                    cmd.CommandText = " UPDATE [Indent] SET [IsClosed] = 1, [IndentGeneralStatusId] = @IndentGeneralStatusId WHERE [IndentId] = @IndentId;" +
                                      @"                           
                            UPDATE 
                                [IndentManagerPositionData] 
                            SET 
                                [IsClosed] = 1 
                            WHERE [IndentManagerPositionData].[IndentPositionId] IN 
                                (
				                    SELECT 
				                    [IndentPositionId] 
				                    FROM 
					                    [IndentPosition] 
				                    WHERE 
					                    [IndentId] = @IndentId
			                    )";

                    cmd.Parameters.Add("IndentGeneralStatusId", SqlType.BigInt).Value = indentGeneralStatusId;
                    cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = indent.IndentId;

                    cmd.ExecuteNonQuery();


                    // Clearing the parameters drops the old @IndentGeneralStatusId. @IndentId is
                    // re-added and stays on cmd for the optional events update below.
                    cmd.CommandText = "Select [CustomerId] From Indent Where [IndentId] = @IndentId";
                    cmd.Parameters.Clear();

                    cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = indent.IndentId;

                    long customerId;
                    using (var reader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        reader.Read();
                        customerId = reader.GetInt64(0);
                    }

                    // Keeps the list distinct, so each customer is recalculated only once, however
                    // many of its indents are closed.
                    if (!customerIdList.Contains(customerId))
                        customerIdList.Add(customerId);

                    // Only events that have a due date and are still incomplete are completed,
                    // stamped with the server's current time.
                    if (CloseEvents)
                    {
                        cmd.CommandText = "UPDATE [IndentAssignedCustomEvent] SET [IsComplete] = 1, [DateOfCompletition] = CURRENT_TIMESTAMP WHERE [IndentAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL AND [IndentAssignedCustomEvent].[IsComplete] = 0 AND [IndentAssignedCustomEvent].[IndentId] = @IndentId";
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion Data Access

        #region execution methods

        /// <summary>
        /// On the client the command goes through the CSLA data portal; elsewhere
        /// DataPortal_Execute is called in-process. Any exception, including NotClosableException
        /// or DataLayerException, is replaced by the one ClosingIndentsException.Create builds from
        /// the rows, the flag and the original exception.
        /// </summary>
        public static void Execute(List<IndentSearchResultItem> selectedRows, bool closeEvents)
        {
           
            try {
                var command = new CloseIndentsCommand(selectedRows, closeEvents);
                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                {
                    Csla.DataPortal.Execute(command);
                }
                else
                {
                    command.DataPortal_Execute();
                }
            }
            catch (Exception ex)
            {
                throw ClosingIndentsException.Create(selectedRows, closeEvents, ex);
            }
            
        }
        #endregion execution methods
    }
}
