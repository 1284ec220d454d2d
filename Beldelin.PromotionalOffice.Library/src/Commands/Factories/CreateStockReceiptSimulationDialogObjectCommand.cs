/*
 * Builds the data for a stock receipt simulation dialog: for an indent without a successor, it
 * lists how much could and should be delivered to the customer for each deliverable indent
 * position. DataPortal_Execute loads the indent and a limits setting, skips expense and production
 * article positions, and hands each remaining position with its manager data to
 * ParseIndentPosition. That method uses the ordered quantity when there are no betterments, or
 * else the remaining quantity of one betterment, and adds an item only for a non-zero amount.
 * ContainsOpenQuantityInStockOrder asks the database about linked stock orders. Execute validates
 * the finished object before returning it.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;

using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Create a Stock Receipt Simulation Dialog Object which is given to the StockReceiptSimulationDialog
    /// </summary>
    [Serializable]
    class CreateStockReceiptSimulationDialogObjectCommand : POCommandBase<CreateStockReceiptSimulationDialogObjectCommand>
    {
        #region Private Member Variables
        /// <summary> 
        /// Member variable for the given indent id 
        /// </summary>
        private readonly long _indentId;

        ///<summary>
        /// The result = StockReceiptSimulationDialogObject for the simulation
        ///</summary>
        private StockReceiptSimulationDialogObject _result;
        #endregion

        #region private constructor

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="indentId">Id of indent.</param>
        private CreateStockReceiptSimulationDialogObjectCommand(long indentId)
        {
            _indentId = indentId;
        }
        #endregion

        #region DataPortal_Execute

        /// <summary>
        /// Build the dialog object from the data delivered
        /// </summary>
        protected override void DataPortal_Execute()
        {
            _result = new StockReceiptSimulationDialogObject();

            _result.IndentId = _indentId;

            Indent indent = Indent.GetByPrimaryId(_indentId);

            // Only an indent without a successor may be simulated; otherwise an
            // InvalidDataException carrying this message key is thrown and no object is returned.
            if (indent.HasSuccessor)
            {
                throw new System.IO.InvalidDataException("CanNotCreateStockReceiptSimulationForNonActualIndent");
            }

            POSettings settings = POSettings.GetSettingObject();

            // Read once and applied only to items that come from a betterment; items from plain
            // ordered positions always get false.
            bool bookMoreThanSendNotAllowed = settings.GetSettingBool("Limits", "MaximumStockReceiptFromBettermentOrderIsDeliveredQuantity");

            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                // Skipped positions get no dialog item and cause no manager data lookup.
                if (indentPosition.IsExpense || indentPosition.IsProductionArticle) continue;

                IndentManagerPositionDataItem indentManagerPositionDataItem = indent.Manager.GetPostionData(indentPosition.IndentPositionId);

                this.ParseIndentPosition(indentPosition, indentManagerPositionDataItem, bookMoreThanSendNotAllowed);
            }
        }

        /// <summary>
        /// Parses the position if it is book able and fills the position list of the StockReceiptSimulationDialog
        /// </summary>
        private void ParseIndentPosition(IndentPosition indentPosition, IndentManagerPositionDataItem indentManagerPositionDataItem, bool bookMoreThanSendNotAllowed)
        {
            // Repeats the caller's filter, so the method adds nothing for these positions even
            // when called from elsewhere.
            if (indentPosition.IsExpense || indentPosition.IsProductionArticle) return;

            StockReceiptSimulationDialogPositionItem newPositionItem;

            if (indentManagerPositionDataItem.ManagerBetterments.Count == 0)
            {
                // Nothing ordered means nothing to receive, so no item is added.
                if (indentManagerPositionDataItem.ArticleQuantityOrdered.Amount == 0) return;

                newPositionItem = _result.PositionList.AddNew();

                // The database query runs only when the current user's company has the Storage
                // right, because && stops at a false first operand.
                if (Beldelin.PromotionalOffice.Common.Security.PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Storage) && this.ContainsOpenQuantityInStockOrder(indentManagerPositionDataItem.IndentManagerPositionDataId))
                {
                    // With a linked stock order the whole ordered quantity is offered, but the
                    // wanted amount starts at 0 in the same unit, e.g. 40 pieces ordered gives
                    // possible 40 and wanted 0 pieces.
                    newPositionItem.ContainsStockOrder = true;
                    newPositionItem.PossibleDeliverQuantityToCustomer = indentManagerPositionDataItem.ArticleQuantityOrdered;
                    newPositionItem.WantedDeliverQuantityToCustomer = new Quantity(0, newPositionItem.PossibleDeliverQuantityToCustomer.Unit);
                }
                else
                {
                    // Without a linked stock order, the wanted amount defaults to everything
                    // ordered.
                    newPositionItem.PossibleDeliverQuantityToCustomer = indentManagerPositionDataItem.ArticleQuantityOrdered;                
                    newPositionItem.WantedDeliverQuantityToCustomer = indentManagerPositionDataItem.ArticleQuantityOrdered;
                }
                newPositionItem.IndentManagerPositionDataId = indentManagerPositionDataItem.IndentManagerPositionDataId;
                newPositionItem.BookMoreThanSendNotAllowed = false;
            }
            else
            {
                // Uses the betterment whose sort number equals the number of betterments, e.g. the
                // one with sort number 3 when there are three.
                IndentManagerBettermentDataItem indentManagerBettermentDataItem = indentManagerPositionDataItem.ManagerBetterments.GetBySortNumber(indentManagerPositionDataItem.ManagerBetterments.Count);

                if (indentManagerBettermentDataItem.BettermentQuantityOrdered.Amount == 0) return;

                // Remaining quantity converted to the position: (ordered - not delivered) times
                // the negated ratio, e.g. ordered 100, not delivered 30 and a ratio of -1 give
                // (100 - 30) * 1 = 70.
                Quantity possibleTotal = (indentManagerBettermentDataItem.BettermentQuantityOrdered - indentManagerBettermentDataItem.BettermentQuantityNotDelivered) * indentManagerBettermentDataItem.RatioToPosition.Negate();

                // When ordered equals not delivered, e.g. 50 and 50, nothing remains and no item
                // is added.
                if (possibleTotal.Amount == 0) return;

                newPositionItem = _result.PositionList.AddNew();

                newPositionItem.PossibleDeliverQuantityToCustomer = possibleTotal;
                newPositionItem.WantedDeliverQuantityToCustomer = possibleTotal;
                newPositionItem.IndentManagerBettermentDataId = indentManagerBettermentDataItem.IndentManagerBettermentDataId;
                newPositionItem.BookMoreThanSendNotAllowed = bookMoreThanSendNotAllowed;
            }

            // Every early return above happens before AddNew, so each item that was added gets
            // these shared fields.
            newPositionItem.ArticleName = indentPosition.ArticleName;
            newPositionItem.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
            newPositionItem.HandleLACS = indentPosition.HandleLacs;
            newPositionItem.SortNumber = indentPosition.SortNumber;
            newPositionItem.ColorSizeName = indentPosition.ColorSizeName;
            newPositionItem.IndentPositionId = indentPosition.IndentPositionId;
            newPositionItem.ArticleNumber = indentPosition.ArticleNumber;
            newPositionItem.MyArticleNumber = indentPosition.MyArticleNumber;
        }

        /// <summary>
        /// Determines whether the [contains open quantity in stock order] [the specified indent manager position data id].
        /// </summary>
        /// <param name="indentManagerPositionDataId">The indent manager position data id.</param>
        /// <returns>
        ///   <c>true</c> if [contains open quantity in stock order] [the specified indent manager position data id]; otherwise, <c>false</c>.
        /// </returns>
        private bool ContainsOpenQuantityInStockOrder(Guid indentManagerPositionDataId)
        {
            // The connection comes from the data layer's connection manager and is released by the
            // using blocks together with the command.
            using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
            {
                using (SqlCommand command = cn.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;

                    #region query
                    // Sets the output bit to 1 when any order with IsStockOrder = 1 contains an
                    // order position linked to the given manager position data id, and to 0
                    // otherwise; quantities are not part of the condition.
                    command.CommandText = @"
IF EXISTS
(
    SELECT * FROM [Order] WHERE [Order].[IsStockOrder] = 1 AND [Order].[OrderId] IN 
    (
        SELECT [OrderPosition].[OrderId] FROM [OrderPosition] WHERE [OrderPosition].[OrderPositionId] IN 
        (
            SELECT [LinkOrderPositionIndentManagementData].[OrderPositionId] FROM [LinkOrderPositionIndentManagementData] WHERE [LinkOrderPositionIndentManagementData].[IndentManagerPositionDataId] = @IndentManagerPositionDataId
        )
    )
)
    SET @ContainsStockOrders = 1
ELSE
    SET @ContainsStockOrders = 0";
                    #endregion

                    command.Parameters.Add("IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = indentManagerPositionDataId;

                    // Declared as output so that the value assigned by the IF/ELSE can be read
                    // after ExecuteNonQuery.
                    SqlParameter containsStockOrders = command.Parameters.Add("ContainsStockOrders", SqlType.Bit);
                    containsStockOrders.Direction = System.Data.ParameterDirection.Output;

                    command.ExecuteNonQuery();

                    // Both branches of the query assign the bit, so the value is set whenever the
                    // statement completes.
                    return (bool)command.Parameters["ContainsStockOrders"].Value;
                }
            }
        }
        #endregion

        #region public static Execute - Method to create the command and call the database thru it
        /// <summary>
        /// Gets the stock receipt simulation dialog object by the given indent id.
        /// </summary>
        /// <param name="indentId">The indent id.</param>
        public static StockReceiptSimulationDialogObject Execute(long indentId)
        {
            CreateStockReceiptSimulationDialogObjectCommand command = new CreateStockReceiptSimulationDialogObjectCommand(indentId);
            // On the client the returned data portal instance replaces the local one, and a
            // DataPortalException is unwrapped to its business exception; otherwise the same
            // instance runs directly.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try { command = DataPortal.Execute<CreateStockReceiptSimulationDialogObjectCommand>(command); }
                catch (DataPortalException ex) { throw ex.BusinessException; }
            }
            else
            {
                command.DataPortal_Execute();
            }
            // Validation runs on the caller's side in both paths, after the object has been fully
            // built.
            command._result.CheckValidationRules();
            return command._result;
        }
        #endregion
    }
}
