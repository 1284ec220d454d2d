/*
 * Builds a reservation list for the active version of an indent, with one item for each stock-held
 * position, showing its ordered, reserved, delivered and free-on-storage quantities. The public
 * Execute sends the command through the CSLA data portal when called on the client, or runs it
 * directly on the server, then binds the result's event handlers and returns it.
 * DataPortal_Execute resolves the active indent and rejects it if it has a successor or is locked,
 * unless a setting allows locked indents. It then fills each item from the indent manager's
 * position data and from article info cached per article id. Free storage can also be capped by
 * future stock rotation.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    internal class CreateIndentReservationListCommand : POCommandBase<CreateIndentReservationListCommand>
    {
        #region Constructor
        /// <summary>
        /// The constructor is private, so Execute is the only way to create and run this command.
        /// </summary>
        private CreateIndentReservationListCommand(long indentId) {            
            _indentId = indentId;
        }
        #endregion

        #region Result   
        private NewIndentReservationList _result;
        #endregion

        #region Server-side code
        /// <summary>
        /// CSLA's data portal runs this method inside a TransactionScope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            {
                var settingObject = POSettings.GetSettingObject(false);
                // The setting is read once per run and copied onto the result, so the list can
                // tell whether its free quantities were capped.
                var futureStockRotationBlocksReservation = settingObject.GetSettingBool("IndentSettings", "FutureStockRotationBlocksReservation");

                _result = new NewIndentReservationList();
                
                // The id passed in may belong to an older version of the indent. Everything after
                // this point uses the active version, so the result's IndentId can differ from the
                // argument.
                long activeVersionOfIndentId = Indent.GetActiveIndentId(_indentId);

                _result.IndentId = activeVersionOfIndentId;
                _result.FutureStockRotationBlocksReservation = futureStockRotationBlocksReservation;

                var loadedIndent = Indent.GetByPrimaryIdOnServer(activeVersionOfIndentId);
                _result.StorageLocationId = loadedIndent.StorageLocationId;

                // The cache is recreated on every run and is marked NonSerialized, so it is never
                // sent across the data portal.
                _infoItemDictionaryCache = new Dictionary<long, ArticleInfoDialogItem>();


                // A list is only built for the current version; an indent with a successor throws
                // before any item is added.
                if (loadedIndent.HasSuccessor) {
                    throw new InvalidOperationException("CanNotCreateReservationListForNonActualIndent");
                }

                // Locked is nullable, so both null and false pass. True passes only when the
                // CanOrderReservateBlockedIndent setting is set; otherwise the method throws.
                if (loadedIndent.Locked != null)
                {
                    if (loadedIndent.Locked.Value)
                    {
                        var canOrderReservateBlockedIndent = POSettings.GetSettingObject(false).GetSettingBool("IndentSettings", "CanOrderReservateBlockedIndent");

                        if (!canOrderReservateBlockedIndent)
                        {
                            throw new InvalidOperationException("CanNotCreateReservationListForLockedIndent");
                        }
                    }
                }


                foreach (IndentPosition position in loadedIndent.IndentPositions)
                {
                    // Expense, non-stock, direct-dispatch and production positions are skipped, so
                    // only positions served from stock get an item.
                    if (position.IsExpense || !position.IsStockArticle || position.DirectDispatch ||
                            position.IsProductionArticle) continue;

                    if (!position.IsStockArticle || position.DirectDispatch) continue;

                    // The item is created with the unit of the position's purchase order base
                    // quantity.
                    var reservationItem =
                        new NewIndentReservationItem(position.PurchaseOrderBaseQuantity.Unit);

                    // The item is added to the list before its fields are filled in, and it is
                    // marked as top-level with ParentId 0.
                    _result.Add(reservationItem);
                    reservationItem.ParentId = 0;

                    reservationItem.IndentPositionId = position.IndentPositionId;
                    reservationItem.ArticleName = position.ArticleText1;
                    reservationItem.ArticleDescription = position.CustomerTextArticleDescription;
                    reservationItem.ArticleNumber = position.MyArticleNumber;
                    reservationItem.OrderNumber = position.ArticleNumber;
                    reservationItem.ColorName = position.ColorName();
                    reservationItem.SizeName = position.SizeName();
                    reservationItem.QuantityOrdered = position.OrderedAmount;
                    reservationItem.SupplierName = position.SupplierName;
                    reservationItem.LinkArticleColorSizeId = position.LinkArticleColorSizeId;
                    reservationItem.ArticleId = position.ArticleId;
                    reservationItem.IndentPositionEarlyDeliveryDate = position.EarlyDeliveryDate;

                    var indentManager = loadedIndent.Manager;
                    var managerdata = indentManager.GetPostionData(position.IndentPositionId);

                    // Total is the indent quantity plus its correction; for example, 100 plus 5
                    // gives 105. The Old and New pairs below start equal, so a later difference
                    // between them shows what the user changed.
                    reservationItem.QuantityTotal = managerdata.IndentQuantity +
                                                    managerdata.IndentQuantityCorrection;


                    reservationItem.QuantityOnPackingLists = managerdata.CustomerQuantityDeliverable;
                    reservationItem.QuantityReservatedOld = managerdata.ArticleQuantityReservated;
                    reservationItem.QuantityReservatedNew = managerdata.ArticleQuantityReservated;
                    reservationItem.QuantityDelivered = managerdata.CustomerQuantityDelivered;
                    reservationItem.ExtraQuantityOld = managerdata.IndentQuantityCorrection;
                    reservationItem.ExtraQuantityNew = managerdata.IndentQuantityCorrection;

                    // Positions that share an article reuse one ArticleInfoDialogItem load instead
                    // of fetching it again.
                    var info = GetArticleInfoItemFromCache(position.ArticleId);

                    // The color-size entry is looked up by the manager data's
                    // LinkArticleColorSizeId, not by the position's.
                    var driss = info.ColorSizeList.GetItem(managerdata.LinkArticleColorSizeId);

                    var storageLocation = driss.StorageLocationList.GetItem(loadedIndent.StorageLocationId);

                    // If the article has no entry for this storage location, the free quantities
                    // keep whatever value the item's constructor gave them.
                    if (storageLocation != null)
                    {
                        reservationItem.QuantityFreeOnStorage = storageLocation.AmountFreeToUse;
                        reservationItem.QuantityFreeOnStorageOriginal = storageLocation.AmountFreeToUse;
                    }

                    if (futureStockRotationBlocksReservation)
                    {
                        var stockrotationList = IndentFactory.GetFutureStockRotationInfoCollection(position.ArticleId, managerdata.LinkArticleColorSizeId, loadedIndent.StorageLocationId, -1);

                        // When this returns null, nothing counts as available, so both free
                        // quantities become zero. Otherwise free stock is capped: for example, 40
                        // free and 25 available gives 25.
                        var january = stockrotationList.GetQuantityAvailableTodayForPositionWithDate(position.EarlyDeliveryDate);

                        if (january == null)
                        {

                            reservationItem.QuantityFreeOnStorage = reservationItem.QuantityTotal.CreateZero();
                            reservationItem.QuantityFreeOnStorageOriginal = reservationItem.QuantityTotal.CreateZero();

                        }
                        else
                        {

                            reservationItem.QuantityFreeOnStorage = Quantity.Min(reservationItem.QuantityFreeOnStorage, january);
                            // Original is set to the capped value, so it reflects the limit and
                            // not the raw free stock.
                            reservationItem.QuantityFreeOnStorageOriginal = reservationItem.QuantityFreeOnStorage;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Loads the article info the first time an article id is requested and returns the stored
        /// instance on every later call within the same run.
        /// </summary>
        private ArticleInfoDialogItem GetArticleInfoItemFromCache(long articleId)
        {
            if (!_infoItemDictionaryCache.ContainsKey(articleId))
            {
                _infoItemDictionaryCache.Add(articleId, ArticleInfoDialogItem.GetByArticleId(articleId, false));
            }
            return _infoItemDictionaryCache[articleId];
        }

        #endregion

        #region Properties
        private readonly long _indentId;
        [NonSerialized] private Dictionary<long, ArticleInfoDialogItem> _infoItemDictionaryCache;
        #endregion




        #region Public
        /// <summary>
        /// Runs the command and returns the filled reservation list.
        /// </summary>
        public static NewIndentReservationList Execute(long indentId)
        {
            var cmd = new CreateIndentReservationListCommand(indentId);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // The data portal's wrapper is dropped so that callers receive the business
                    // exception thrown on the server.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            // Handlers are bound here after any trip through the data portal, so they are attached
            // in the process that receives the list.
            cmd._result.BindEventHandler();
            return cmd._result;
        }
        #endregion
    }

}
