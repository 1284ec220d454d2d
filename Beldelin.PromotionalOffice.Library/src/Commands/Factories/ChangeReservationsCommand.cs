/*
 * Applies changed reservation quantities of an indent. For each entry it computes the change in
 * reserved and extra quantity, refuses any increase that the article's free stock cannot cover,
 * and then adjusts and saves the matching indent manager position data. Once all entries are
 * processed, the states of the whole indent are refreshed. Execute sends the command through the
 * data portal on the client and runs it in-process otherwise; the work runs in a transaction
 * scope, so a stock failure on one entry undoes the changes saved for earlier entries.
 */
using System.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [System.Serializable]
    class ChangeReservationsCommand : POCommandBase<ChangeReservationsCommand>
    {
        private readonly NewIndentReservationList _indentReservationList;

        private ChangeReservationsCommand(NewIndentReservationList indentReservationList)
        {
            _indentReservationList = indentReservationList;
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            using (Database.GetConnectionManager())
            {
                foreach (var item in _indentReservationList)
                {
                    ChangeReservation(item.IndentPositionId, item.QuantityReservatedOld, item.QuantityReservatedNew, item.ExtraQuantityOld, item.ExtraQuantityNew);
                }

                // Runs once, after every entry has been saved, using the list's IndentId.
                Indent.RefreshAllStatesFromIndent(_indentReservationList.IndentId);
            }

        }

        private static void ChangeReservation(long indentPositionId, Quantity quantityReservatedOld, Quantity quantityReservatedNew, Quantity extraQuantityOld, Quantity extraQuantityNew)
        {
            var indentManagerPositionDataItem = IndentManagerPositionDataItem.GetByIndentPositionId(indentPositionId);

            // Both values are deltas (new minus old) and may be negative; only a positive delta
            // triggers the stock check.
            var quantity = quantityReservatedNew - quantityReservatedOld;
            var extraQuantityDifference = extraQuantityNew - extraQuantityOld;

            if (quantity.Amount > 0 || extraQuantityDifference.Amount > 0)
            {
                long articleId;
                // Looks up the ArticleId of the position's LinkArticleColorSize row, which is
                // needed to load the article's free stock.
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = @"SELECT * FROM [LinkArticleColorSize] WHERE [LinkArticleColorSizeId] = @param";
                        command.Parameters.AddWithValue("@param", indentManagerPositionDataItem.LinkArticleColorSizeId);

                        using (var dataReader = new SafeDataReader(command.ExecuteReader()))
                        {
                            dataReader.Read();
                            articleId = dataReader.GetInt64("ArticleId");
                        }
                    }
                }

                var articleInfoDialogItem = ArticleInfoDialogItem.GetByArticleId(articleId, false);
                var articleInfoDialogColorSizeItem =
                    articleInfoDialogItem.ColorSizeList.GetItem(indentManagerPositionDataItem.
                                                                    LinkArticleColorSizeId);

                // Both deltas are subtracted from the free amount, so a negative delta lowers the
                // demand. Example: with 5 free, reserved +4 and extra +2 give -1, and
                // "QuantityNotOnStock" is thrown before anything is changed.
                if ((articleInfoDialogColorSizeItem.AmountFreeToUse - quantity - extraQuantityDifference).Amount < 0)
                {
                    throw new System.InvalidOperationException("QuantityNotOnStock");
                }
            }

            // Example: with reserved +2 and extra -1, reserved rises by 2, correction falls by 1,
            // and missing falls by 2 and then by 1 more. A positive extra delta goes onto reserved
            // instead of missing.
            indentManagerPositionDataItem.ArticleQuantityReservated += quantity;
            indentManagerPositionDataItem.IndentQuantityCorrection += extraQuantityDifference;

            indentManagerPositionDataItem.ArticleQuantityMissing -= quantity;
            if (extraQuantityDifference.Amount > 0)
                indentManagerPositionDataItem.ArticleQuantityReservated += extraQuantityDifference;
            else
                indentManagerPositionDataItem.ArticleQuantityMissing += extraQuantityDifference;
            
            

            // Without betterments, the packable customer quantity grows by the reserved delta plus
            // any positive extra delta; a negative extra delta is not taken off.
            if (indentManagerPositionDataItem.ManagerBetterments.Count == 0)
            {
                indentManagerPositionDataItem.CustomerQuantityPackable += quantity;
                if (extraQuantityDifference.Amount > 0)
                    indentManagerPositionDataItem.CustomerQuantityPackable += extraQuantityDifference;
                
            }
            else
            {
                // With betterments, only the item returned for sort number 1 is adjusted, with its
                // quantities scaled by RatioToPosition. A positive extra delta also raises its
                // quantity to order.
                var indentManagerBettermentDataItem = indentManagerPositionDataItem.ManagerBetterments.GetNextItemWithValueBySortNumber(1);
                indentManagerBettermentDataItem.BettermentQuantityOrderable += quantity * indentManagerBettermentDataItem.RatioToPosition;
                if (extraQuantityDifference.Amount > 0)
                {
                    var extraQuantity = extraQuantityDifference * indentManagerBettermentDataItem.RatioToPosition;
                    indentManagerBettermentDataItem.BettermentQuantityOrderable += extraQuantity;
                    indentManagerBettermentDataItem.BettermentQuantityToOrder += extraQuantity;
                }
            }


            // Each entry is persisted here; the indent-wide state refresh happens only afterwards,
            // in DataPortal_Execute.
            indentManagerPositionDataItem.Save();
        }

        public static void Execute(NewIndentReservationList indentReservationList)
        {
            var cmd = new ChangeReservationsCommand(indentReservationList);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Only the inner business exception is rethrown, without the data portal
                    // wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
        }
    }
}
