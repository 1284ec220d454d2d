/*
 * Builds a CSLA child object that groups several indent-processing dialog items under one cover.
 * It holds post and dispatch targets, a processing type, display texts, one main item, a list of
 * items and a list of positions. The two lists are created on first read and are never replaced,
 * so callers fill them in place. GetPreviewItem combines the parts: with no items it returns the
 * main item itself; otherwise it builds a new item that takes its header data from the main item
 * and its positions from this cover.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    /// <summary>
    /// Each value is kept in the CSLA field manager through a registered PropertyInfo, not in a
    /// plain field. GetProperty and SetProperty therefore go through CSLA's property handling for
    /// this business object.
    /// </summary>
    [Serializable]
    public class IndentProcessingDialogCoverObjectItem : BusinessBase<IndentProcessingDialogCoverObjectItem>
    {

        #region " DESIGNER SPECIFIC "

        /// <summary>
        /// RegisterProperty uses the lambda to tie this metadata to the PostTargetId property by
        /// name. The accessors below must pass this same PropertyInfo instance.
        /// </summary>
        private static readonly Csla.PropertyInfo<long> PostTargetIdProperty = RegisterProperty<long>(p => p.PostTargetId);

        public long PostTargetId
        {
            get
            {
                return GetProperty(PostTargetIdProperty);
            }
            set
            {
                SetProperty(PostTargetIdProperty, value);
            }
        }

        /// <summary>
        /// Paired with PostTargetId: the id on its own does not say which kind of reference it
        /// points to, and this type supplies that.
        /// </summary>
        private static readonly Csla.PropertyInfo<PrimaryReferenceType> PostTargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.PostTargetType);

        public PrimaryReferenceType PostTargetType
        {
            get
            {
                return GetProperty(PostTargetTypeProperty);
            }
            set
            {
                SetProperty(PostTargetTypeProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<long> DispatchTargetIdProperty = RegisterProperty<long>(p => p.DispatchTargetId);

        public long DispatchTargetId
        {
            get
            {
                return GetProperty(DispatchTargetIdProperty);
            }
            set
            {
                SetProperty(DispatchTargetIdProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<PrimaryReferenceType> DispatchTargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.DispatchTargetType);

        public PrimaryReferenceType DispatchTargetType
        {
            get
            {
                return GetProperty(DispatchTargetTypeProperty);
            }
            set
            {
                SetProperty(DispatchTargetTypeProperty, value);
            }
        }

        /// <summary>
        /// Kept on the cover as its own value. GetPreviewItem does not read it; the preview takes
        /// ProcessingType from the main item instead.
        /// </summary>
        private static readonly Csla.PropertyInfo<IndentProcessingType> ProcessingTypeProperty = RegisterProperty<IndentProcessingType>(p => p.ProcessingType);

        public IndentProcessingType ProcessingType
        {
            get
            {
                return GetProperty(ProcessingTypeProperty);
            }
            set
            {
                SetProperty(ProcessingTypeProperty, value);
            }
        }

        /// <summary>
        /// Registered here, but its accessor is in the simple-properties region below. It has no
        /// lazy default, so it stays null until something assigns it.
        /// </summary>
        private static readonly PropertyInfo<IndentProcessingDialogObjectItem> MainIndentProcessingDialogObjectItemProperty = RegisterProperty<IndentProcessingDialogObjectItem>(p => p.MainIndentProcessingDialogObjectItem);

        private static readonly Csla.PropertyInfo<BindingList<IndentProcessingDialogObjectItem>> IndentProcessingDialogObjectItemListProperty = RegisterProperty<BindingList<IndentProcessingDialogObjectItem>>(p => p.IndentProcessingDialogObjectItemList);

        public BindingList<IndentProcessingDialogObjectItem> IndentProcessingDialogObjectItemList
        {
            get
            {
                // FieldExists is false until a value has been loaded for this property. An empty
                // list is then created once, and every later read returns that same instance.
                // LoadProperty stores it without the change marking that SetProperty would cause,
                // so a read alone does not make the object look edited.
                if (!FieldManager.FieldExists(IndentProcessingDialogObjectItemListProperty))
                {
                    LoadProperty(IndentProcessingDialogObjectItemListProperty, new BindingList<IndentProcessingDialogObjectItem>());
                }
                return GetProperty(IndentProcessingDialogObjectItemListProperty);
            }
        }

        private static readonly Csla.PropertyInfo<BindingList<IndentProcessingDialogObjectPosition>> IndentProcessingDialogObjectPositionListProperty = RegisterProperty<BindingList<IndentProcessingDialogObjectPosition>>(p => p.IndentProcessingDialogObjectPositionList);

        /// <summary>
        /// Read-only reference with no setter; positions are added to or removed from this list
        /// directly. GetPreviewItem copies these positions, not the main item's, into a combined
        /// preview.
        /// </summary>
        public BindingList<IndentProcessingDialogObjectPosition> IndentProcessingDialogObjectPositionList
        {
            get
            {
                // Same lazy, create-once pattern as the item list above.
                if (!FieldManager.FieldExists(IndentProcessingDialogObjectPositionListProperty))
                {
                    LoadProperty(IndentProcessingDialogObjectPositionListProperty, new BindingList<IndentProcessingDialogObjectPosition>());
                }
                return GetProperty(IndentProcessingDialogObjectPositionListProperty);
            }
        }

        #region " SIMPLE PROPERTIES "

        /// <summary>
        /// Source of all header data for a combined preview. GetPreviewItem returns this object
        /// unchanged when the item list is empty, and reads from it on every other path, so it must
        /// be set before a preview is requested with items present.
        /// </summary>
        public IndentProcessingDialogObjectItem MainIndentProcessingDialogObjectItem
        {
            get { return GetProperty(MainIndentProcessingDialogObjectItemProperty); }
            set { SetProperty(MainIndentProcessingDialogObjectItemProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> GroupingTextProperty = RegisterProperty<string>(p => p.GroupingText);

        public string GroupingText
        {
            get
            {
                return GetProperty(GroupingTextProperty);
            }
            set
            {
                SetProperty(GroupingTextProperty, value);
            }
        }

        /// <summary>
        /// Flag held on the cover. GetPreviewItem reads the main item's flag of the same name, not
        /// this one.
        /// </summary>
        private static readonly Csla.PropertyInfo<bool> SupplierIsProductionSupplierProperty = RegisterProperty<bool>(p => p.SupplierIsProductionSupplier);

        public bool SupplierIsProductionSupplier
        {
            get
            {
                return GetProperty(SupplierIsProductionSupplierProperty);
            }
            set
            {
                SetProperty(SupplierIsProductionSupplierProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<string> PostTargetNameProperty = RegisterProperty<string>(p => p.PostTargetName);

        public string PostTargetName
        {
            get
            {
                return GetProperty(PostTargetNameProperty);
            }
            set
            {
                SetProperty(PostTargetNameProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<string> DispatchTargetNameProperty = RegisterProperty<string>(p => p.DispatchTargetName);

        public string DispatchTargetName
        {
            get
            {
                return GetProperty(DispatchTargetNameProperty);
            }
            set
            {
                SetProperty(DispatchTargetNameProperty, value);
            }
        }

        #endregion


        #endregion

        #region " FACTORY METHODS "

        /// <summary>
        /// MarkAsChild makes CSLA treat this object as part of a parent, so it is saved through
        /// that parent and not on its own.
        /// </summary>
        public IndentProcessingDialogCoverObjectItem()
        { 
            // show that this object is a child object
            MarkAsChild();
        }

        #endregion

        /// <summary>
        /// Returns the object to preview. With an empty item list it returns the main item itself,
        /// so edits to the result change the main item. Otherwise it returns a new, separate item.
        /// </summary>
        public IndentProcessingDialogObjectItem GetPreviewItem()
        {
            // Example: a cover with zero items returns MainIndentProcessingDialogObjectItem as is.
            // A cover with 2 items and 3 positions gets a new item with the main item's header
            // data and those 3 positions.
            if (IndentProcessingDialogObjectItemList.Count == 0)
            {
                return MainIndentProcessingDialogObjectItem;
            }
            var result = IndentProcessingDialogObjectItem.CreateNewObject();
            // The new item's existing address objects are filled from the main item's addresses;
            // the main item's address objects are not assigned to it.
            result.Address.DispatchAddress.SetContent(MainIndentProcessingDialogObjectItem.Address.DispatchAddress);
            result.Address.PostAddress.SetContent(MainIndentProcessingDialogObjectItem.Address.PostAddress);
            // The target ids, names and types below come from the main item, not from this cover's
            // own properties of the same names.
            result.DeliveryTermId = MainIndentProcessingDialogObjectItem.DeliveryTermId;
            result.DispatchTargetId = MainIndentProcessingDialogObjectItem.DispatchTargetId;
            result.DispatchTargetName = MainIndentProcessingDialogObjectItem.DispatchTargetName;
            result.DispatchTargetType = MainIndentProcessingDialogObjectItem.DispatchTargetType;
            result.DispatchTypeId = MainIndentProcessingDialogObjectItem.DispatchTypeId;
            result.FooterText = MainIndentProcessingDialogObjectItem.FooterText;
            result.HeaderText = MainIndentProcessingDialogObjectItem.HeaderText;
            result.IndentCustomerName = MainIndentProcessingDialogObjectItem.IndentCustomerName;
            result.IndentNumber = MainIndentProcessingDialogObjectItem.IndentNumber;
            result.IndentNumberPrefix = MainIndentProcessingDialogObjectItem.IndentNumberPrefix;
            result.IndentNumberSuffix = MainIndentProcessingDialogObjectItem.IndentNumberSuffix;
            result.InternOrderNotice = MainIndentProcessingDialogObjectItem.InternOrderNotice;
            result.IsDirectDispatch = MainIndentProcessingDialogObjectItem.IsDirectDispatch;
            result.PostTargetId = MainIndentProcessingDialogObjectItem.PostTargetId;
            result.PostTargetName = MainIndentProcessingDialogObjectItem.PostTargetName;
            result.PostTargetType = MainIndentProcessingDialogObjectItem.PostTargetType;
            // The currency factor, display value and id are copied together, so the preview uses
            // the main item's currency settings as one set.
            result.CurrencyFactor = MainIndentProcessingDialogObjectItem.CurrencyFactor;
            result.CurrencyShow = MainIndentProcessingDialogObjectItem.CurrencyShow;
            result.CurrencyId = MainIndentProcessingDialogObjectItem.CurrencyId;
            result.ProcessingType = MainIndentProcessingDialogObjectItem.ProcessingType;
            result.SourceId = MainIndentProcessingDialogObjectItem.SourceId;
            result.SourceName = MainIndentProcessingDialogObjectItem.SourceName;
            result.SourceType = MainIndentProcessingDialogObjectItem.SourceType;
            result.StorageLocationId = MainIndentProcessingDialogObjectItem.StorageLocationId;
            result.SupplierDate = MainIndentProcessingDialogObjectItem.SupplierDate;
            result.SupplierIsProductionSupplier = MainIndentProcessingDialogObjectItem.SupplierIsProductionSupplier;
            result.WishDeliveryDate = MainIndentProcessingDialogObjectItem.WishDeliveryDate;
            result.JobReference = MainIndentProcessingDialogObjectItem.JobReference;
            result.DeliveryNotice = MainIndentProcessingDialogObjectItem.DeliveryNotice;
            result.ContactNotice = MainIndentProcessingDialogObjectItem.ContactNotice;
            result.IndentAdministrativeUserId = MainIndentProcessingDialogObjectItem.IndentAdministrativeUserId;
            
            // The payment mode objects themselves are added to the new item's collection, so the
            // main item and the preview share the same instances.
            foreach (var orderPaymentMode in MainIndentProcessingDialogObjectItem.OrderPaymentModes)
            {
                result.OrderPaymentModes.Add(orderPaymentMode);
            }
            // The positions come from the cover's position list, not from the main item's
            // positions. The same position objects are added to the preview, so the cover and the
            // preview hold shared instances.
            foreach (var position in IndentProcessingDialogObjectPositionList)
            {
                result.Positions.Add(position);
            }
            return result;
        }

    }

}
