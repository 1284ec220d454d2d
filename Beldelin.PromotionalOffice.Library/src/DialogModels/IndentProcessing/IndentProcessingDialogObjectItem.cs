using Csla;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    [Serializable]
    public class IndentProcessingDialogObjectItem : BusinessBase<IndentProcessingDialogObjectItem>
    {
        /// <summary>
        /// Shared by every instance in the process. It is only ever decremented, so each new item
        /// gets a lower id than the one before.
        /// </summary>
        private static long lastNewId = 0;

        private static readonly PropertyInfo<long> IndentProcessingDialogObjectItemIdProperty = RegisterProperty<long>(p => p.IndentProcessingDialogObjectItemId);

        private static readonly PropertyInfo<IndentProcessingType> ProcessingTypeProperty = RegisterProperty<IndentProcessingType>(p => p.ProcessingType);

        private static readonly PropertyInfo<bool> IsDirectDispatchProperty = RegisterProperty<bool>(p => p.IsDirectDispatch);

        private static readonly PropertyInfo<bool> DeliverToNextStationProperty = RegisterProperty<bool>(p => p.DeliverToNextStation);

        private static readonly PropertyInfo<OrderDeliveryNoteAddress> AddressProperty = RegisterProperty<OrderDeliveryNoteAddress>(p => p.Address);

        private static readonly PropertyInfo<IndentProcessingDialogObjectPositionCollection> PositionsProperty = RegisterProperty<IndentProcessingDialogObjectPositionCollection>(p => p.Positions);

        private static readonly PropertyInfo<long> PostTargetIdProperty = RegisterProperty<long>(p => p.PostTargetId);

        private static readonly PropertyInfo<PrimaryReferenceType> PostTargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.PostTargetType);

        private static readonly PropertyInfo<string> PostTargetNameProperty = RegisterProperty<string>(p => p.PostTargetName);

        private static readonly PropertyInfo<long> DispatchTargetIdProperty = RegisterProperty<long>(p => p.DispatchTargetId);

        private static readonly PropertyInfo<PrimaryReferenceType> DispatchTargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.DispatchTargetType);

        private static readonly PropertyInfo<string> DispatchTargetNameProperty = RegisterProperty<string>(p => p.DispatchTargetName);

        private static readonly PropertyInfo<long> SourceIdProperty = RegisterProperty<long>(p => p.SourceId);

        private static readonly PropertyInfo<PrimaryReferenceType> SourceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.SourceType);

        private static readonly PropertyInfo<string> SourceNameProperty = RegisterProperty<string>(p => p.SourceName);

        private static readonly PropertyInfo<OrderPaymentModeList> OrderPaymentModesProperty = RegisterProperty<OrderPaymentModeList>(p => p.OrderPaymentModes);

        private static readonly PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);

        private static readonly PropertyInfo<long?> DeliveryTermIdProperty = RegisterProperty<long?>(p => p.DeliveryTermId);

        /// <summary>
        /// New items default to today's date. The value is taken each time a default is needed, not
        /// once.
        /// </summary>
        private static readonly PropertyInfo<PODate> SupplierDateProperty = RegisterProperty<PODate>(p => p.SupplierDate, nameof(SupplierDate), new PODate(DateTime.Today));

        private static readonly PropertyInfo<PODate> WishDeliveryDateProperty = RegisterProperty<PODate>(p => p.WishDeliveryDate, nameof(WishDeliveryDate), new PODate(DateTime.Today));

        private static readonly PropertyInfo<string> HeaderTextProperty = RegisterProperty<string>(p => p.HeaderText);

        private static readonly PropertyInfo<string> FooterTextProperty = RegisterProperty<string>(p => p.FooterText);

        private static readonly PropertyInfo<string> InternOrderNoticeProperty = RegisterProperty<string>(p => p.InternOrderNotice);

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);

        private static readonly PropertyInfo<long> ProcessResultIdProperty = RegisterProperty<long>(p => p.ProcessResultId);

        private static readonly PropertyInfo<List<long>> ParentIdProperty = RegisterProperty<List<long>>(p => p.ParentIds);

        private static readonly PropertyInfo<long?> BelongsToOrderItemIdProperty = RegisterProperty<long?>(p => p.BelongsToOrderItemId);

        private static readonly PropertyInfo<bool> BookStockReceiptsFromEarlierCreatedOrdersProperty = RegisterProperty<bool>(p => p.BookStockReceiptsFromEarlierCreatedOrders);

        private static readonly PropertyInfo<bool> SupplierIsProductionSupplierProperty = RegisterProperty<bool>(p => p.SupplierIsProductionSupplier);

        private static readonly PropertyInfo<string> IndentCustomerNameProperty = RegisterProperty<string>(p => p.IndentCustomerName);

        private static readonly PropertyInfo<long> IndentNumberProperty = RegisterProperty<long>(p => p.IndentNumber);

        private static readonly PropertyInfo<Quantity> QuantityToBookFromEarlierCreatedOrdersProperty = RegisterProperty<Quantity>(p => p.QuantityToBookFromEarlierCreatedOrders);

        private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<string>(p => p.JobReference);

        private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);

        private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<string>(p => p.ContactNotice);

        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty = RegisterProperty<long?>(p => p.IndentAdministrativeUserId);

        internal static readonly PropertyInfo<string> IndentNumberPrefixProperty = RegisterProperty<string>(p => p.IndentNumberPrefix);
   
        internal static readonly PropertyInfo<string> IndentNumberSuffixProperty = RegisterProperty<string>(p => p.IndentNumberSuffix);

        /// <summary>
        /// Gets or sets the Quantity to book from earlier created orders.
        /// </summary>
        /// <value>The quantity to order.</value>
        public Quantity QuantityToBookFromEarlierCreatedOrders
        {
            get { return GetProperty(QuantityToBookFromEarlierCreatedOrdersProperty); }
            set { SetProperty(QuantityToBookFromEarlierCreatedOrdersProperty, value); }
        }

        /// <summary>
        /// Gets or sets the job reference.
        /// </summary>
        /// <value>The job reference.</value>
        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the delivery notice.
        /// </summary>
        /// <value>The delivery notice.</value>
        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the contact notice.
        /// </summary>
        /// <value>The contact notice.</value>
        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }


        /// <summary>
        /// Gets or sets the indent administrative user id.
        /// </summary>
        /// <value>The indent administrative user id.</value>
        public long? IndentAdministrativeUserId
        {
            get { return GetProperty(IndentAdministrativeUserIdProperty); }
            set { SetProperty(IndentAdministrativeUserIdProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndentProcessingDialogObjectItem"/> class.
        /// </summary>
        private IndentProcessingDialogObjectItem()
        { /* Require use of factory method */ }

        /// <summary>
        /// Gets the indent processing dialog object item id.
        /// </summary>
        /// <value>The indent processing dialog object item id.</value>
        public long IndentProcessingDialogObjectItemId { get { return GetProperty(IndentProcessingDialogObjectItemIdProperty); } }

        /// <summary>
        /// Gets or sets the processing type.
        /// </summary>
        /// <value>The processing type.</value>
        public IndentProcessingType ProcessingType
        {
            get { return GetProperty(ProcessingTypeProperty); }
            set { SetProperty(ProcessingTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is direct dispatch.
        /// </summary>
        /// <value><c>true</c> if this instance is direct dispatch; otherwise, <c>false</c>.</value>
        public bool IsDirectDispatch
        {
            get { return GetProperty(IsDirectDispatchProperty); }
            set { SetProperty(IsDirectDispatchProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [deliver to next station].
        /// </summary>
        /// <value><c>true</c> if [deliver to next station]; otherwise, <c>false</c>.</value>
        public bool DeliverToNextStation
        {
            get { return GetProperty(DeliverToNextStationProperty); }
            set { SetProperty(DeliverToNextStationProperty, value); }
        }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>The address.</value>
        public OrderDeliveryNoteAddress Address { get { if (FieldManager.FieldExists(AddressProperty) == false) LoadProperty(AddressProperty, OrderDeliveryNoteAddress.Create()); return GetProperty(AddressProperty); } }

        /// <summary>
        /// Gets the positions.
        /// </summary>
        /// <value>The positions.</value>
        public IndentProcessingDialogObjectPositionCollection Positions { get { if (FieldManager.FieldExists(PositionsProperty) == false) LoadProperty(PositionsProperty, new IndentProcessingDialogObjectPositionCollection()); return GetProperty(PositionsProperty); } }

        /// <summary>
        /// Gets or sets the post target id.
        /// </summary>
        /// <value>The post target id.</value>
        public long PostTargetId
        {
            get { return GetProperty(PostTargetIdProperty); }
            set { SetProperty(PostTargetIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the post target.
        /// </summary>
        /// <value>The type of the post target.</value>
        public PrimaryReferenceType PostTargetType
        {
            get { return GetProperty(PostTargetTypeProperty); }
            set { SetProperty(PostTargetTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of the post target.
        /// </summary>
        /// <value>The name of the post target.</value>
        public string PostTargetName
        {
            get { return GetProperty(PostTargetNameProperty); }
            set { SetProperty(PostTargetNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dispatch target id.
        /// </summary>
        /// <value>The dispatch target id.</value>
        public long DispatchTargetId
        {
            get { return GetProperty(DispatchTargetIdProperty); }
            set { SetProperty(DispatchTargetIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the dispatch target.
        /// </summary>
        /// <value>The type of the dispatch target.</value>
        public PrimaryReferenceType DispatchTargetType
        {
            get { return GetProperty(DispatchTargetTypeProperty); }
            set { SetProperty(DispatchTargetTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of the dispatch target.
        /// </summary>
        /// <value>The name of the dispatch target.</value>
        public string DispatchTargetName
        {
            get { return GetProperty(DispatchTargetNameProperty); }
            set { SetProperty(DispatchTargetNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source id.
        /// </summary>
        /// <value>The source id.</value>
        public long SourceId
        {
            get { return GetProperty(SourceIdProperty); }
            set { SetProperty(SourceIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the source.
        /// </summary>
        /// <value>The type of the source.</value>
        public PrimaryReferenceType SourceType
        {
            get { return GetProperty(SourceTypeProperty); }
            set { SetProperty(SourceTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of the source.
        /// </summary>
        /// <value>The name of the source.</value>
        public string SourceName
        {
            get { return GetProperty(SourceNameProperty); }
            set { SetProperty(SourceNameProperty, value); }
        }

        /// <summary>
        /// Gets the order payment modes.
        /// </summary>
        /// <value>The order payment modes.</value>
        public OrderPaymentModeList OrderPaymentModes { get { if (FieldManager.FieldExists(OrderPaymentModesProperty) == false) LoadProperty(OrderPaymentModesProperty, new OrderPaymentModeList()); return GetProperty(OrderPaymentModesProperty); } }

        /// <summary>
        /// Gets or sets the dispatch type id.
        /// </summary>
        /// <value>The dispatch type id.</value>
        public long? DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            set { SetProperty(DispatchTypeIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the delivery term id.
        /// </summary>
        /// <value>The delivery term id.</value>
        public long? DeliveryTermId
        {
            get { return GetProperty(DeliveryTermIdProperty); }
            set { SetProperty(DeliveryTermIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the supplier date.
        /// </summary>
        /// <value>The supplier date.</value>
        public DateTime SupplierDate
        {
            // The stored PODate is cast to DateTime, so callers see a plain date while the field
            // keeps the PODate wrapper.
            get { return (DateTime)GetProperty(SupplierDateProperty); }
            set
            {
                // Keeps the value from before the change, so code reading the change can compare
                // the old and new date. It is overwritten on every set, even when the value is the
                // same.
                SupplierDateBevorChange = GetProperty(SupplierDateProperty);
                SetProperty(SupplierDateProperty, new PODate(value));
            }
        }

        public PODate SupplierDateBevorChange { get; set; }
        /// <summary>
        /// Gets or sets the wish delivery date.
        /// </summary>
        /// <value>The wish delivery date.</value>
        public DateTime WishDeliveryDate
        {
            get { return (DateTime)GetProperty(WishDeliveryDateProperty); }
            set
            {
                // Keeps the previous wish delivery date in the same way as the supplier date.
                WishDeliveryDateBevorChange = GetProperty(WishDeliveryDateProperty);
                SetProperty(WishDeliveryDateProperty, new PODate(value));
            }
        }

        public PODate WishDeliveryDateBevorChange { get; set; }
        /// <summary>
        /// Gets or sets the header text.
        /// </summary>
        /// <value>The header text.</value>
        public string HeaderText
        {
            get { return GetProperty(HeaderTextProperty); }
            set { SetProperty(HeaderTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the footer text.
        /// </summary>
        /// <value>The footer text.</value>
        public string FooterText
        {
            get { return GetProperty(FooterTextProperty); }
            set { SetProperty(FooterTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the intern order notice.
        /// </summary>
        /// <value>The intern order notice.</value>
        public string InternOrderNotice
        {
            get { return GetProperty(InternOrderNoticeProperty); }
            set { SetProperty(InternOrderNoticeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the storage location id.
        /// </summary>
        /// <value>The storage location id.</value>
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        /// <summary>
        /// Gets the parent ids.
        /// </summary>
        /// <value>The parent ids.</value>
        public List<long> ParentIds 
        {
            // Created on first read, so callers can add ids without a null check.
            get { if (FieldManager.FieldExists(ParentIdProperty) == false) LoadProperty(ParentIdProperty, new List<long>()); return GetProperty(ParentIdProperty); }
        }

        public long ProcessResultId
        {
            get { return GetProperty(ProcessResultIdProperty); }
            // Reads and writes its own field, separate from StorageLocationId.
            set { SetProperty(ProcessResultIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the belongs to order item id.
        /// </summary>
        /// <value>The belongs to order item id.</value>
        public long? BelongsToOrderItemId
        {
            get { return GetProperty(BelongsToOrderItemIdProperty); }
            set { SetProperty(BelongsToOrderItemIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [book stock receipts from earlier created orders].
        /// </summary>
        /// <value><c>true</c> if [book stock receipts from earlier created orders]; otherwise, <c>false</c>.</value>
        public bool BookStockReceiptsFromEarlierCreatedOrders
        {
            get { return GetProperty(BookStockReceiptsFromEarlierCreatedOrdersProperty); }
            set { SetProperty(BookStockReceiptsFromEarlierCreatedOrdersProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [supplier is production supplier].
        /// </summary>
        /// <value><c>true</c> if [supplier is production supplier]; otherwise, <c>false</c>.</value>
        public bool SupplierIsProductionSupplier
        {
            get { return GetProperty(SupplierIsProductionSupplierProperty); }
            set { SetProperty(SupplierIsProductionSupplierProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the name of the indent customer.
        /// </summary>
        /// <value>The name of the indent customer.</value>
        public string IndentCustomerName
        {
            get { return GetProperty(IndentCustomerNameProperty); }
            set { SetProperty(IndentCustomerNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the indent number.
        /// </summary>
        /// <value>The indent number.</value>
        public long IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
            set { SetProperty(IndentNumberProperty, value); }
        }

        /// <summary>
        /// Gets or sets the indent number prefix.
        /// </summary>
        /// <value>The indent number prefix.</value>
        public string IndentNumberPrefix
        {
            get { return GetProperty(IndentNumberPrefixProperty); }
            set { SetProperty(IndentNumberPrefixProperty, value); }
        }

        /// <summary>
        /// Gets or sets the indent number suffix.
        /// </summary>
        /// <value>The indent number suffix.</value>
        public string IndentNumberSuffix
        {
            get { return GetProperty(IndentNumberSuffixProperty); }
            set { SetProperty(IndentNumberSuffixProperty, value); }
        }

        /// <summary>
        /// Gets the grouping text.
        /// </summary>
        /// <value>The grouping text.</value>
        public string GroupingText
        {
            // The Order type reads as order at / deliver to. Every other type reads as delivery
            // from / deliver to. Both use translated labels and the two target names.
            get { if (this.ProcessingType == IndentProcessingType.Order) return $"{TranslatorClass.GetLanguageString("IndentProcessingOrderAt")}: {this.PostTargetName}, {TranslatorClass.GetLanguageString("IndentProcessingDeliverTo")}: {this.DispatchTargetName}"; return $"{TranslatorClass.GetLanguageString("IndentProcessingDeliveryFrom")}: {this.PostTargetName}, {TranslatorClass.GetLanguageString("IndentProcessingDeliverTo")}: {this.DispatchTargetName}"; }
        }

        private static readonly PropertyInfo<decimal> CurrencyFactorProperty = RegisterProperty<decimal>(p => p.CurrencyFactor);

        /// <summary>
        /// Gets or sets the currency factor.
        /// </summary>
        /// <value>The currency factor.</value>
        public decimal CurrencyFactor
        {
            get { return GetProperty(CurrencyFactorProperty); }
            set { SetProperty(CurrencyFactorProperty, value); }
        }

        private static readonly PropertyInfo<string> CurrencyShowProperty = RegisterProperty<string>(p => p.CurrencyShow);

        /// <summary>
        /// Gets or sets the currency show.
        /// </summary>
        /// <value>The currency show.</value>
        public string CurrencyShow
        {
            get { return GetProperty(CurrencyShowProperty); }
            set { SetProperty(CurrencyShowProperty, value); }
        }

        private static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);

        /// <summary>
        /// Gets or sets the currency id.
        /// </summary>
        /// <value>The currency id.</value>
        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }

        /// <summary>
        /// Creates the new object.
        /// </summary>
        /// <returns>IndentProcessingDialogObjectItem.</returns>
        public static IndentProcessingDialogObjectItem CreateNewObject()
        {
            // CreateChild runs Child_Create, which sets up an empty positions collection. The
            // unique id is assigned only after the portal call returns.
            var item = Csla.DataPortal.CreateChild<IndentProcessingDialogObjectItem>();
            item.CreateUniqueId();
            return item;
        }

        /// <summary>
        /// Child_s the create.
        /// </summary>
        protected override void Child_Create()
        {
            base.Child_Create();
            // Loading the collection here makes it exist from the start. The lazy getter on
            // Positions then never has to create it for items made through the factory.
            LoadProperty(PositionsProperty, new IndentProcessingDialogObjectPositionCollection());
        }

        private void CreateUniqueId()
        {
            // New items get ids counting down from -1 (-1, -2, -3, ...) so they stay apart from
            // each other in the dialog. Interlocked keeps two threads from ever receiving the same
            // id.
            LoadProperty(IndentProcessingDialogObjectItemIdProperty, Interlocked.Decrement(ref lastNewId));
        }

        /// <summary>
        /// Gets the minimum earliest delivery date of all positions.
        /// </summary>
        /// <value>The minimum earliest delivery date of all positions.</value>
        public PODate MinimumDateOfAllPositions
        {
            get
            {
                // Starts from an empty date. The first position's date is taken as it is, and each
                // later position only lowers it. With no positions, the result stays empty.
                PODate result = new PODate();
                foreach (var position in this.Positions)
                {
                    if (result.IsEmpty == true)
                    {
                        result = position.LatestDeliveryDate;
                        continue;
                    }

                    // Keeps the earliest of the positions' latest delivery dates. Example: dates
                    // on the 5th, 3rd and 9th give the 3rd.
                    if (result > position.LatestDeliveryDate)
                    {
                        result = position.LatestDeliveryDate;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [all positions have same date].
        /// </summary>
        /// <value><c>true</c> if [all positions have same date]; otherwise, <c>false</c>.</value>
        public bool AllPositionsHaveSameDate
        {
            get
            {
                PODate checkDate = null;
                foreach (var position in this.Positions)
                {
                    if (checkDate.IsEmpty)
                    {
                        checkDate = position.LatestDeliveryDate;
                        continue;
                    }

                    if (checkDate != position.LatestDeliveryDate)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// A change to a position's state flags (valid, savable, new, dirty) must not run the rules
        /// again. Those changes are dropped here, before the base handler sees them.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            if (e.PropertyChangedArgs != null)
            {
                var ignoreValidation = new List<string>() { nameof(IsSelfValid), nameof(IsValid), nameof(IsSavable), nameof(IsNew), nameof(IsSelfDirty), nameof(IsDirty) };
                // Only a change to one of the listed names is skipped. Any other child property
                // change goes through to the base handler and the rule.
                if (ignoreValidation.Contains(e.PropertyChangedArgs.PropertyName))
                {
                    // These flags change as a result of validation. Validating again on them would
                    // start a new round of notifications.
                    return; // do not validate the object if someone ignores the validation dirty part
                }
            }
            base.OnChildChanged(e);
            // Marking Positions as changed reruns CheckPositionsRule. A changed quantity inside a
            // position is then checked again against its article's total.
            PropertyHasChanged(PositionsProperty);
        }

        /// <summary>
        /// Property-changed events for the state flags are swallowed in the same way, so they raise
        /// no notification and start no validation.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName != null)
            {
                var ignoreValidation = new List<string>() { nameof(IsSelfValid), nameof(IsValid), nameof(IsSavable), nameof(IsNew), nameof(IsSelfDirty), nameof(IsDirty) };
                if (ignoreValidation.Contains(propertyName))
                {
                    return; // do not validate the object if someone ignores the validation dirty part
                }
            }
            base.OnPropertyChanged(propertyName);
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // The single rule hangs on Positions, so it runs on any position change and whenever
            // the whole object is validated.
            BusinessRules.AddRule(new CheckPositionsRule(PositionsProperty));
        }

        private static void CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(IndentProcessingDialogObjectItem indentProcessingDialogObjectItem, RuleContext context)
        {
            // The helper dictionary already merges all positions of one article into a single
            // entry. Minimum and order unit are therefore checked against the article's total, not
            // each line. Example: two lines of 30 with a minimum of 50 give a total of 60 and
            // pass.
            var quantityCheckDictionary = GetQuantityCheckHelperDictionary(indentProcessingDialogObjectItem);
            var isError = false;
            StringBuilder errorBuilder = new StringBuilder();
            // The translator comes from the current business rules context, so messages are in
            // that context's language and not taken from a fixed resource.
            var languageService = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();
            foreach (var helper in quantityCheckDictionary.Values)
            {
                // The minimum check comes first. The order-unit check runs only when the minimum
                // is met, so each quantity yields at most one of these two messages.
                if (helper.Quantity < helper.MinimumPurchaseOrderQuantity)
                {
                    isError = true;
                    if (helper.DirectDispatch)
                    {
                        // The placeholders are numbered in the key's order: 0 is the minimum, 1 is
                        // the article name and 2 is the ordered quantity. Arguments are passed in
                        // that order.
                        errorBuilder.AppendLine(languageService.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch", helper.MinimumPurchaseOrderQuantity, helper.ArticleName, helper.Quantity));
                    }
                    else
                    {
                        errorBuilder.AppendLine(languageService.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", helper.MinimumPurchaseOrderQuantity, helper.ArticleName, helper.Quantity));
                    }
                }
                else if ((helper.Quantity % helper.PurchaseOrderBaseQuantity).Amount != 0)
                {
                    isError = true;
                    if (helper.DirectDispatch)
                    {
                        errorBuilder.AppendLine(languageService.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch", helper.PurchaseOrderBaseQuantity, helper.ArticleName, helper.Quantity));
                    }
                    else
                    {
                        errorBuilder.AppendLine(languageService.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", helper.PurchaseOrderBaseQuantity, helper.ArticleName, helper.Quantity));
                    }
                }

                // The rest quantity gets its own check, with the same order: minimum first, then
                // order unit. A null or zero rest quantity is skipped entirely.
                if (helper.RestQuantity != null && helper.RestQuantity.Amount != 0)
                {
                    if (helper.RestQuantity < helper.MinimumPurchaseOrderQuantity)
                    {
                        isError = true;
                        if (helper.DirectDispatch)
                        {
                            errorBuilder.AppendLine(languageService.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_WithDirectDispatch", helper.MinimumPurchaseOrderQuantity, helper.ArticleName, helper.RestQuantity));
                        }
                        else
                        {
                            errorBuilder.AppendLine(languageService.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_", helper.MinimumPurchaseOrderQuantity, helper.ArticleName, helper.RestQuantity));
                        }
                    }
                    else if ((helper.RestQuantity % helper.PurchaseOrderBaseQuantity).Amount != 0)
                    {
                        isError = true;
                        if (helper.DirectDispatch)
                        {
                            errorBuilder.AppendLine(languageService.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_WithDirectDispatch", helper.PurchaseOrderBaseQuantity, helper.ArticleName, helper.RestQuantity));
                        }
                        else
                        {
                            errorBuilder.AppendLine(languageService.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButRestOrderQuantityIs_2_", helper.PurchaseOrderBaseQuantity, helper.ArticleName, helper.RestQuantity));
                        }
                    }
                }
            }
            // Every failing article adds one line to the builder. All the lines end up in a single
            // error result on the rule, and no error is added when every article passes.
            if (isError)
            {
                context.AddErrorResult(errorBuilder.ToString());
            }
        }

        /// <summary>
        /// Returns one entry per article, holding the summed quantity to order with that article's
        /// minimum and order unit. Other types than Order, and positions with nothing to order,
        /// give no entries.
        /// </summary>
        internal static Dictionary<String, QuantityCheckHelper> GetQuantityCheckHelperDictionary(IndentProcessingDialogObjectItem item)
        {
            Dictionary<String, QuantityCheckHelper> quantityCheckDictionary = new Dictionary<string, QuantityCheckHelper>();
            // Only the Order processing type is checked. For any other type the dictionary stays
            // empty, so the rule never reports an error.
            if (item.ProcessingType != IndentProcessingType.Order)
            {
                return quantityCheckDictionary;
            }
            foreach (var position in item.Positions)
            {
                // The key is built from the article id alone, because the second part is always
                // the same. So all positions with one article fall into a single entry.
                var key = $"{position.ArticleId}-{false}";

                // SaveSum adds quantity for indent, extra for indent and quantity for stock into
                // one total per position.
                Quantity combinedQuantity = Quantity.SaveSum(position.QuantityForIndent, position.QuantityExtraForIndent);
                combinedQuantity = Quantity.SaveSum(combinedQuantity, position.QuantityForStock);

                // A position is left out of the check when its total is missing or zero, or when
                // it has any betterments.
                if (combinedQuantity == null || combinedQuantity.Amount == 0 || position.Betterments.Count > 0)
                {
                    continue;
                }

                if (quantityCheckDictionary.ContainsKey(key))
                {
                    // A repeated article only adds to the running total. Minimum, order unit and
                    // name come from the first position with that article and are not compared
                    // against later ones.
                    quantityCheckDictionary[key].Quantity = Quantity.SaveSum(quantityCheckDictionary[key].Quantity, combinedQuantity);
                }
                else
                {
                    var helper = new QuantityCheckHelper();
                    helper.ArticleId = position.ArticleId;
                    helper.Quantity = combinedQuantity;
                    helper.MinimumPurchaseOrderQuantity = position.MinimumPurchaseOrderQuantity;
                    helper.PurchaseOrderBaseQuantity = position.PurchaseOrderBaseQuantity;
                    helper.ArticleName = position.ArticleName;
                    quantityCheckDictionary.Add(key, helper);
                }
            }
            return quantityCheckDictionary;
        }
        /// <summary>
        /// Get Rule for Minimum and Base Order Quantity
        /// </summary>
        private class CheckPositionsRule : BusinessRule
        {
            public CheckPositionsRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // The positions property is the rule's only input, so the rule runs again whenever
                // positions are reported as changed.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // The rule is written for this class alone. Any other target is ignored without an
                // error.
                var indentProcessingDialogObjectItem = context.Target as IndentProcessingDialogObjectItem;
                if (indentProcessingDialogObjectItem == null)
                {
                    return;
                }
                CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(indentProcessingDialogObjectItem, context);
            }
        }
    }
}
