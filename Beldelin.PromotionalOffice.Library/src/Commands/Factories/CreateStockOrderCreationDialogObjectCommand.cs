/*
 * Prepares a new stock order dialog object for one supplier. It fills in the supplier's identity
 * and main post address, its currency with display sign and buying factor, and its payment modes
 * and dispatch type. The dispatch address comes from the default storage location. Execute runs
 * this through the data portal on the client, replacing a portal failure with the business
 * exception it carries, then checks rules on the result.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{

    [Serializable()]
    class CreateStockOrderCreationDialogObjectCommand : POCommandBase<CreateStockOrderCreationDialogObjectCommand>
    {
        private readonly long _supplierId;
        private StockOrderCreationDialogObject _result;


        private CreateStockOrderCreationDialogObjectCommand(long supplierId)
        {
            _supplierId = supplierId;
        }

        protected override void DataPortal_Execute()
        {
            _result = StockOrderCreationDialogObject.Create();
            Supplier supplier = Supplier.GetSupplier(_supplierId);
            _result.Address.PostAddress.SetContent(supplier.GetMainAddress(AddressType.PostAddress));

            _result.SupplierId = supplier.SupplierId;
            _result.SupplierName = supplier.Name;
            _result.CreditorNumber = supplier.CreditorNumber;
            _result.IsProductionSupplier = supplier.IsProductionSupplier;

            Currency currency = Currency.GetById(supplier.CurrencyId);
            _result.CurrencyId = currency.CurrencyId;
            _result.CurrencyShow = currency.DialogSign;
            _result.CurrencyFactor = currency.BuyingFactor;

            _result.Address.PostAddress.SetContent(supplier.GetMainAddress(AddressType.PostAddress));


            // The storage location comes from the default entry of the storage location selection
            // list, not from the supplier. The first address stored for that location becomes the
            // dispatch address.
            var storageLocationItem = DialogModels.StorageLocationSelection.StorageLocationSelectionList.GetList().GetDefaultLocation();

            Models.PersonManagement.AddressList addressList = Models.PersonManagement.AddressList.GetByOwner(Common.PrimaryReferenceType.StorageLocation, storageLocationItem.StorageLocationId);

            Models.PersonManagement.Address storageLocationAddress = addressList[0];


            _result.StorageLocationId = storageLocationItem.StorageLocationId;
            _result.Address.DispatchAddress.SetContent(storageLocationAddress);

            foreach (PaymentModeRelation p in supplier.PaymentModes)
            {
                // Each supplier payment mode relation is wrapped in a newly created order payment
                // mode assignment for the dialog.
                _result.OrderPaymentModes.Add(Beldelin.PromotionalOffice.Library.Models.Base.AssignedPaymentMode<Beldelin.PromotionalOffice.Library.Models.StockManagement.OrderPaymentMode>.CreateNewObject(p));
            }

            _result.DispatchTypeId = supplier.DispatchTypeId;
        }

        public static StockOrderCreationDialogObject Execute(long supplierId)
        {
            CreateStockOrderCreationDialogObjectCommand command = new CreateStockOrderCreationDialogObjectCommand(supplierId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                // A DataPortalException is replaced by its BusinessException, so callers catch the
                // underlying business error rather than the portal wrapper. Inline execution
                // throws directly.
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

            // Rules are checked after execution on the calling side, so the dialog opens with its
            // validation state already evaluated.
            command._result.CheckRules();

            return command._result;
        }


    }
}
