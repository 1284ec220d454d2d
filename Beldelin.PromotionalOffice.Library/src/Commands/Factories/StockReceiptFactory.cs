/*
 * Builds the dialog objects for stock receipts and passes filled ones back to booking commands.
 * For an order, the main overload reads the order and its positions in-process and checks that the
 * order is still open. It turns each position into a dialog position with one row per order
 * reservation and, for non-betterment orders, one more row for what is left over for free storage.
 * Each row gets candidate storage areas, looked up once per location, article variant and lacs
 * through a per-call cache. The without-order, automatic and subitem variants instead run a
 * command through the CSLA data portal and unwrap its business exception.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using static Beldelin.PromotionalOffice.Library.Helpers.Commands.GetValueFromTableCommand;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptAutomatic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;


namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    public static class StockReceiptFactory
    {

        #region "public functions"



        #region "from order"
        /// <summary>
        /// Shortcut for the common case: no automatic area creation, and area lists are filled even
        /// for reservations that are not stock articles.
        /// </summary>
        public static StockReceiptDialogObject CreateStockReceiptDialogObjectByOrderId(long orderId, bool includeDefaultPurchasingCosts = false)
        {
            return CreateStockReceiptDialogObjectByOrderId(orderId, false, true, includeDefaultPurchasingCosts);
        }

        /// <summary>
        /// useAutoArea has the cache create an automatic area per article and stops free areas from
        /// being offered. withAreasForNonStockArticles fills area lists for rows that are not stock
        /// articles too. includeDefaultPurchasingCosts reads each variant's default purchasing
        /// costs. Throws ArgumentException with a language key when the order is canceled or
        /// complete, or when a betterment order's packing list has no delivery note.
        /// </summary>
        public static StockReceiptDialogObject CreateStockReceiptDialogObjectByOrderId(long orderId, bool useAutoArea,
            bool withAreasForNonStockArticles, bool includeDefaultPurchasingCosts)
        {

            
            var dialogObject=new StockReceiptDialogObject();
            // One cache per call, so area lookups are shared only across the positions of this
            // order.
            var storageAreaList = new StorageAreaCacheList();
            var order = Order.GetByPrimaryId(orderId);
            if (order.IsCanceled)
            {
                throw new ArgumentException("OrderAlreadyCanceled");
            }
            if (order.IsComplete)
            {
                throw new ArgumentException("OrderAlreadyClosed");
            }

            // For betterment orders the goods must already have gone out to the supplier: a linked
            // packing list whose LieferscheinId is 0 blocks the receipt.
            if (order.IsBettermentOrder)
            {
                PackingList linkedPackingList= PackingList.GetByOrderId(orderId);
                if (linkedPackingList.LieferscheinId == 0)
                {
                    throw new ArgumentException("ProductsNotDeliveredToSupplierStockReceiptNotPossible");
                }
            }
            
            dialogObject.IsProductionSupplier = Supplier.IsSupplierProductionSupplier(order.TargetId);

            var settings = POSettings.GetSettingObject();
            // Read once before the loop; it is applied only to reservations of positions that
            // contain betterments.
            var maximumStockReceiptFromBettermentOrderIsDeliveredQuantity=
                settings.GetSettingBool("Limits", "MaximumStockReceiptFromBettermentOrderIsDeliveredQuantity");
            

            dialogObject.OrderId = order.PrimaryId;
            dialogObject.OrderTimestamp = order.Timestamp;
            dialogObject.TargetId = order.TargetId;
            dialogObject.TargetPrimaryReferenceType = order.PrimaryReferenceType;
            dialogObject.TargetNumber = order.SupplierCreditorNumber;
            dialogObject.SupplierName = order.Address.PostAddress.CompanyName;
            dialogObject.StorageLocationId = order.StorageLocationId;
            var storageLocation= StorageLocationSelectionList.GetList().GetItem(order.StorageLocationId);
            // A location missing from the selection list leaves StorageLocationName unset rather
            // than failing.
            if (storageLocation != null)
            {
                dialogObject.StorageLocationName = storageLocation.StorageLocationName;
            }

            // Stays null with automatic areas, and FillStorageAreaList then offers no free areas.
            StorageAreaList freeAreaList = null;
            if (!useAutoArea)
            {
                freeAreaList = StorageAreaList.GetFreeAreas(order.StorageLocationId);
            }

            foreach (var orderPos in order.OrderPositions)
            {
                // Cached per location, article variant and HandleLacs. With useAutoArea, the first
                // lookup also runs GetAreaOrCreateAutoAreaCommand before the list is read.
                var possiblePositionAreas = storageAreaList.GetAreasForArticle(order.StorageLocationId, orderPos.LinkArticleColorSizeId,orderPos.HandleLacs,useAutoArea);
                var newPos = dialogObject.Positions.AddNew();
                newPos.OrderPositionId = orderPos.PrimaryId;
                newPos.ArticleNumber = orderPos.ArticleNumber;
                newPos.ArticleNameOrderResult= orderPos.ArticleNameOrderResult;
                newPos.ArticleDescription = orderPos.ArticleDescription;
                newPos.ColorName = orderPos.ColorName;
                newPos.SizeName = orderPos.SizeName;
                // What is still outstanding: 100 ordered and 40 delivered gives 60.
                newPos.OpenQuantityOnOrder = orderPos.OrderedAmount-orderPos.DeliveredAmount;
                newPos.LinkArticleColorSizeId = orderPos.LinkArticleColorSizeId;
                newPos.BuyingPricePerUnit = orderPos.BuyingPriceSingle;
                newPos.ContainsBetterments = orderPos.ContainsBetterment;
                newPos.HandleLacs = orderPos.HandleLacs;
                newPos.ArticleId = orderPos.ArticleId;
                newPos.SizeId = orderPos.SizeId;
                newPos.ColorId = orderPos.ColorId;

                if (includeDefaultPurchasingCosts)
                {
                    var gvfcPara = new GetValueFromTableCommandParameter("LinkArticleColorSize",
                        "DefaultPurchasingCosts", "LinkArticleColorSizeId", orderPos.LinkArticleColorSizeId);
                    var result = Helpers.Commands.GetValueFromTableCommand.Execute(gvfcPara);
                    // Only a single matching row is used; zero rows or several rows leave
                    // PurchasingCosts unset.
                    if (result.Count == 1)
                    {
                        newPos.PurchasingCosts = (decimal?)result[0]["DefaultPurchasingCosts"];
                    }
                }


                // Starts at the open quantity and is reduced by every reservation's open quantity;
                // what remains goes to the free-storage row. Example: 60 open with reservations
                // open 25 and 20 leaves 15. Nothing clamps it, so reservations larger than the
                // open amount make it negative.
                var amountForFreeStorage = newPos.OpenQuantityOnOrder;
                // Overwritten on each reservation, so it ends with the IsStockArticle flag of the
                // last reservation, or true when the position has none; the free-storage row takes
                // this flag.
                var buildReservationList = true;
                foreach (var reservation in orderPos.OrderPositionReservations)
                {
                    var newReservation = newPos.ReservationList.AddNew();
                    newReservation.LinkOrderPositionIndentManagementDataId = reservation.LinkOrderPositionIndentManagementDataId;
                    newReservation.ReservationTargetId = reservation.IndentId;
                    newReservation.ReservationTargetName = reservation.IndentCustomerName;
                    newReservation.ReservationTargetNumber = reservation.IndentNumberFull;
                    // Ordered plus extra minus received, e.g. 20 + 5 - 10 = 15.
                    newReservation.OpenQuantityOnReservation = reservation.OrderedQuantity + reservation.OrderedQuantityExtra - reservation.ReceivedQuantity;
                    // The correction starts at zero, created from the open quantity through
                    // CreateZero rather than from a bare number.
                    newReservation.StorageCorrectionQuantity = newReservation.OpenQuantityOnReservation.CreateZero();
                    newReservation.IndentManagerPositionDataId = reservation.IndentManagerPositionDataId;
                    newReservation.IndentManagerBettermentDataId = reservation.IndentManagerBettermentDataId;
                    newReservation.HandleLacs = orderPos.HandleLacs;
                    newReservation.LinkArticleColorSizeId = orderPos.LinkArticleColorSizeId;
                    newReservation.IsStockArticle = reservation.IsStockArticle;

                    if (orderPos.ContainsBetterment)
                    {
                        newReservation.BookMoreThanSendNotAllowed = maximumStockReceiptFromBettermentOrderIsDeliveredQuantity;
                    }

                    buildReservationList = reservation.IsStockArticle;
                    amountForFreeStorage = amountForFreeStorage - newReservation.OpenQuantityOnReservation;

                    // Rows that are not stock articles get no area choices unless the caller asked
                    // for them.
                    if (newReservation.IsStockArticle || withAreasForNonStockArticles)
                    {
                        newReservation.FillStorageAreaList(orderPos.LinkArticleColorSizeId, orderPos.HandleLacs,
                            useAutoArea, freeAreaList,
                            possiblePositionAreas, reservation.OrderedQuantity.Unit);
                    }

                    // Production suppliers also get a second area list for storage corrections. It
                    // is built from the areas holding the variant with HandleLacs 0, with no free
                    // areas added.
                    if (dialogObject.IsProductionSupplier)
                    {
                        var possibleCorrectionAreas = StorageAreaList.GetListWithArticle(1, //Hard Coded, Storage correction only works in Halle 1
                            newReservation.LinkArticleColorSizeId, 0);
                        newReservation.StorageCorrectionStorageAreas.FillStorageAreaList(
                            newReservation.LinkArticleColorSizeId, 0, false, null, possibleCorrectionAreas, reservation.OrderedQuantity.Unit);
                    }
                }

                // Betterment orders get no free-storage row, so amountForFreeStorage is not used
                // for them.
                if (!order.IsBettermentOrder)
                {
                    // Built with NewObject and added by hand. It carries no reservation target id,
                    // and its name is the translated AmountForFreeStorage text.
                    var freeStorageReservation = StockReceiptDialogReservationItem.NewObject();
                    newPos.ReservationList.Add(freeStorageReservation);
                    freeStorageReservation.HandleLacs = orderPos.HandleLacs;
                    freeStorageReservation.LinkArticleColorSizeId = orderPos.LinkArticleColorSizeId;
                    var translator =
                        DefaultApplicationContext.Current.GetService<Module.Translator.ITranslatorModule>();
                    freeStorageReservation.ReservationTargetName = translator.GetLanguageString("AmountForFreeStorage");
                    freeStorageReservation.OpenQuantityOnReservation = amountForFreeStorage;
                    freeStorageReservation.StorageCorrectionQuantity = freeStorageReservation.OpenQuantityOnReservation.CreateZero();
                    freeStorageReservation.IsStockArticle = buildReservationList;

                    if (freeStorageReservation.IsStockArticle || withAreasForNonStockArticles)
                    {
                        freeStorageReservation.FillStorageAreaList(orderPos.LinkArticleColorSizeId, orderPos.HandleLacs,
                            useAutoArea, freeAreaList,
                            possiblePositionAreas, amountForFreeStorage.Unit);
                    }

                    // Same kind of correction area list as on the reservation rows, keyed by the
                    // position's article variant.
                    if (dialogObject.IsProductionSupplier)
                    {
                        var possibleCorrectionAreas = StorageAreaList.GetListWithArticle(
                            1, //Hard Coded, Storage correction only works in Halle 1
                            orderPos.LinkArticleColorSizeId, 0);
                        freeStorageReservation.StorageCorrectionStorageAreas.FillStorageAreaList(
                            orderPos.LinkArticleColorSizeId, 0, false, null, possibleCorrectionAreas,
                            amountForFreeStorage.Unit);
                    }
                }
            }

            return dialogObject;
        }
        #endregion

        #region "from supplier without order"
        /// <summary>
        /// Builds the dialog for a receipt without an order, for one supplier at one storage
        /// location, by running the command through the data portal.
        /// </summary>
        public static BookStockReceiptWithoutOrderDialogObject CreateStockReceiptWithoutOrderDialogObjectBySupplierId(
            long supplierId, int storageLocationId)
        {
            try
            {
                var cmd = new CreateStockReceiptWithoutOrderDialogObjectBySupplierIdCommand(supplierId, storageLocationId);
                cmd =
                    Csla.DataPortal.Execute<CreateStockReceiptWithoutOrderDialogObjectBySupplierIdCommand>(
                        cmd);
                return cmd.Result;
            }
            catch (Csla.DataPortalException ex)
            {
                // A DataPortalException is replaced by the business exception it carries, so
                // callers see the error type raised inside the command.
                throw ex.BusinessException;
            }
        }
        #endregion

        #region "from article without order"

        /// <summary>
        /// Same data-portal pattern, starting from one article variant with a preset quantity
        /// instead of a supplier.
        /// </summary>
        public static BookStockReceiptWithoutOrderDialogObject CreateStockReceiptWithoutOrderDialogObjectByArticleId(
            long articleId, long lacsId, int storageLocationId, Quantity quantity)
        {
            try
            {
                var cmd = new CreateStockReceiptWithoutOrderDialogObjectByArticleId(articleId, lacsId, storageLocationId, quantity);
                cmd =
                    Csla.DataPortal.Execute<CreateStockReceiptWithoutOrderDialogObjectByArticleId>(
                        cmd);
                return cmd.Result;
            }
            catch (Csla.DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        #endregion

        #region "from article"
        /// <summary>
        /// Builds the automatic-by-order dialog for one variant and quantity at a storage location
        /// through the data portal.
        /// </summary>
        public static BookStockReceiptAutomaticByOrderDialogObject CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleId(
             long lacsId, int storageLocationId, Quantity quantity)
        {
            try
            {
                var cmd = new CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleIdCommand(lacsId, storageLocationId, quantity);
                cmd =
                    Csla.DataPortal.Execute<CreateBookStockReceiptAutomaticByOrderDialogObjectByArticleIdCommand>(
                        cmd);
                return cmd.Result;
            }
            catch (Csla.DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion


        #region "book stock changes from subitem (storage correction)"
        /// <summary>
        /// Books the receipts for one automatic-by-order subitem, where quantityForFreeStorage is
        /// the part going to free storage, and returns the command's Result flag.
        /// </summary>
        public static bool BookStockReceipts(BookStockReceiptAutomaticByOrderDialogSubItem dialogObject, Quantity quantityForFreeStorage)
        {
            try
            {
                var cmd =
                    new BookStockReceiptByBookStockReceiptAutomaticByOrderDialogSubItemCommand(dialogObject, quantityForFreeStorage);
                cmd = Csla.DataPortal.Execute(cmd);
                return cmd.Result;
            }
            catch (Csla.DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion

        /// <summary>
        /// Per-call cache of StorageAreaList lookups, keyed by location, article variant and
        /// HandleLacs.
        /// </summary>
        private class StorageAreaCacheList
        {
            internal StorageAreaList GetAreasForArticle(int storageLocationId,long linkArticleColorSizeId,long handleLacs, bool useAutoArea)
            {
                // Example: location 3, variant 1045 and lacs 0 give the key "3-1045-0".
                // useAutoArea is not part of the key, and each instance is only used inside one
                // factory call with a fixed flag.
                var key = string.Format("{0}-{1}-{2}", storageLocationId, linkArticleColorSizeId, handleLacs);
                if(_internalDictionary.ContainsKey(key))
                {
                    return _internalDictionary[key];
                }
                if (useAutoArea)
                {
                    // Runs only on a cache miss and before the list is read, so a newly created
                    // automatic area is part of the cached list.
                    GetAreaOrCreateAutoAreaCommand.Execute(linkArticleColorSizeId,handleLacs,storageLocationId);
                }
                _internalDictionary.Add(key,StorageAreaList.GetListWithArticle(storageLocationId, linkArticleColorSizeId, handleLacs));
                
                return _internalDictionary[key];
            }

            readonly Dictionary<string, StorageAreaList> _internalDictionary = new Dictionary<string, StorageAreaList>();
        }
        #endregion

        #region "book terms"
        /// <summary>
        /// Books the order-based dialog and returns the id the command produces.
        /// </summary>
        public static long BookStockReceipts(StockReceiptDialogObject stockReceiptDialogObject)
        {
            return BookStockReceiptByStockReceiptDialogObjectCommand.Execute(stockReceiptDialogObject);
        }

        /// <summary>
        /// Books the without-order dialog; nothing is returned.
        /// </summary>
        public static void BookStockReceipts(BookStockReceiptWithoutOrderDialogObject dialogObject)
        {
            BookStockReceiptByBookStockReceiptWithoutOrderDialogObjectCommand.Execute(dialogObject);
        }
        #endregion

    }
}
