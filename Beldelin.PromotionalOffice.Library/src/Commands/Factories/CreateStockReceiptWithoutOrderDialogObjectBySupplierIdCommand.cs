/*
 * Builds the data for a stock receipt without order dialog that contains no positions, only a
 * supplier and a storage location. DataPortal_Execute creates the object and copies the supplier's
 * id, name, name affix and creditor number. It then copies the id and name of the storage location
 * found in the selection list. The caller reads Result after execution.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Create a Stock Receipt Without Order Dialog Object which is given to the BookStockReceiptWithoutOrderDialog
    /// </summary>
    [Serializable]
    class CreateStockReceiptWithoutOrderDialogObjectBySupplierIdCommand : POCommandBase<CreateStockReceiptWithoutOrderDialogObjectBySupplierIdCommand>
    {
        #region Private Member Variables

        /// <summary>
        /// Null until DataPortal_Execute has run; each run replaces it with a new object.
        /// </summary>
        private BookStockReceiptWithoutOrderDialogObject result;
        private readonly long supplierId;
        /// <summary>
        /// Key into StorageLocationSelectionList; the dialog receives the id and name of the
        /// matching item.
        /// </summary>
        private readonly int storageLocationId;

        #endregion

        #region Public Property

        public BookStockReceiptWithoutOrderDialogObject Result
        {
            get { return result; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of this object.
        /// </summary>
        /// <param name="supplierId">The supplier id</param>
        /// <param name="storageLocationId">The StorageLocationId</param>
        public CreateStockReceiptWithoutOrderDialogObjectBySupplierIdCommand(long supplierId, int storageLocationId)
        {
            this.supplierId = supplierId;
            this.storageLocationId = storageLocationId;
        }
        #endregion

        #region DataPortal_Execute
        /// <summary>
        /// builds the StockReceiptWithoutOrderDialogObject by the given supplierId
        /// </summary>
        protected override void DataPortal_Execute()
        {
            result = BookStockReceiptWithoutOrderDialogObject.Create();

            Supplier supplier = Supplier.GetSupplier(supplierId);

            result.SetSupplierData(supplier.SupplierId, supplier.Name, supplier.NameAffex, supplier.CreditorNumber);

            StorageLocationSelectionList stockLocationSelectionList = StorageLocationSelectionList.GetList();

            // The whole selection list is loaded and the item is picked from it by id.
            StorageLocationSelectionItem storageLocationSelectionItem = stockLocationSelectionList.GetItem(storageLocationId);

            result.SetStorageLocationData(storageLocationSelectionItem.StorageLocationId, storageLocationSelectionItem.StorageLocationName);
        } 
        #endregion
    }//CreateStockReceiptWithoutOrderDialogObjectBySupplierIdCommand
}
