/*
 * Recalculates the stored states of every position of an indent, and then of the indent itself,
 * going through the CSLA data portal when called on the client. Expense positions are updated by
 * their id, while all other positions are updated from the position data that the indent manager
 * provides. UpdateIndentState runs only after every position has been processed.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable()]
    internal class RefreshAllStatesFromIndentCommand : POCommandBase<RefreshAllStatesFromIndentCommand>
    {
        #region Variables
        /// <summary>
        /// Id of the indent whose states are refreshed; it is set once by the private constructor
        /// and carried through the portal.
        /// </summary>
        private readonly long _indentId;
        #endregion

        #region Constructors
        private RefreshAllStatesFromIndentCommand(long indentId)
        {
            _indentId = indentId;
        }
        #endregion

        #region DataPortal Operations
        /// <summary>
        /// Implements the server side functionality of this command.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            Indent indent = Indent.GetByPrimaryId(_indentId);
            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                if (indentPosition.IsExpense)
                {
                    IndentStateCalculator.UpdateExpensePositionState(indentPosition.IndentPositionId);
                }
                else
                {
                    // Non-expense positions need the manager's calculated position data rather
                    // than just the id.
                    IndentManagerPositionDataItem positionData = indent.Manager.GetPostionData(indentPosition.IndentPositionId);
                    IndentStateCalculator.UpdatePositionState(positionData);
                }
            }
            // Runs last, after all position states are refreshed in the loop above.
            IndentStateCalculator.UpdateIndentState(_indentId);
        }
        #endregion

        #region Factory Methods
        public static void Execute(long indentId)
        {
            RefreshAllStatesFromIndentCommand command = new RefreshAllStatesFromIndentCommand(indentId);
            // On the client the command runs remotely through the data portal; elsewhere it
            // executes in process, and a portal failure is rethrown as its business exception.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }
        }
        #endregion
    }
}
