using System;
using System.Collections.Generic;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;
using System.Linq;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    /// <summary>
    /// The object to show in the position list
    /// </summary>
    [Serializable]
    public class IndentProcessDialogObjectPosition : BusinessBase<IndentProcessDialogObjectPosition>,
        IProcessingItemCreation, IIndentProcessDialogBindingObject
    {

        /// <summary>
        /// Property to identify the actual object - no matter if it has been already saved or not
        /// </summary>
        internal static readonly PropertyInfo<long> IndentProcessDialogObjectPositionIdProperty =
            RegisterProperty<long>(p => p.IndentProcessDialogObjectPositionId);

        /// <summary>
        /// Order number
        /// </summary>
        internal static readonly PropertyInfo<string> OrderNumberProperty =
            RegisterProperty<string>(p => p.OrderNumber);

        internal static readonly PropertyInfo<string> MyArticleNumberProperty =
            RegisterProperty<string>(p => p.MyArticleNumber);

        internal static readonly PropertyInfo<string> ArticleNameProperty =
            RegisterProperty<string>(p => p.ArticleName);

        internal static readonly PropertyInfo<Quantity> IndentQuantityProperty =
            RegisterProperty<Quantity>(p => p.IndentQuantity);

        internal static readonly PropertyInfo<Quantity> FreeStockQuantityProperty =
            RegisterProperty<Quantity>(p => p.FreeStockQuantity);

        internal static readonly PropertyInfo<Quantity> QuantityReservedProperty =
            RegisterProperty<Quantity>(p => p.QuantityReserved);

        internal static readonly PropertyInfo<Quantity> QuantityToReserveProperty =
            RegisterProperty<Quantity>(p => p.QuantityToReserve);

        internal static readonly PropertyInfo<Quantity> QuantityToReserveInOtherPositionsProperty =
            RegisterProperty<Quantity>(p => p.QuantityToReserveInOtherPositions);

        internal static readonly PropertyInfo<Quantity> QuantityOrderedProperty =
            RegisterProperty<Quantity>(p => p.QuantityOrdered);

        internal static readonly PropertyInfo<Quantity> QuantityToOrderProperty =
            RegisterProperty<Quantity>(p => p.QuantityToOrder);

        /// <summary>
        /// Quantity to order extra - bestimmt durch QuantityToOrder und QuantityToOrderExtra
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityToOrderExtraProperty =
            RegisterProperty<Quantity>(p => p.QuantityToOrderExtra);

        /// <summary>
        /// Quantity to reserve extra - bestimmt durch QuantityToReserve und QuantityToReserveExtra
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityToReserveExtraProperty =
            RegisterProperty<Quantity>(p => p.QuantityToReserveExtra);

        /// <summary>
        /// Max quantity to order or reserve
        /// </summary>
        internal static readonly PropertyInfo<Quantity> QuantityMaxProperty =
            RegisterProperty<Quantity>(p => p.QuantityMax);

        internal static readonly PropertyInfo<IndentProcessDialogObjectPositionNextStationEnum>
            NextStationTypeProperty = RegisterProperty<IndentProcessDialogObjectPositionNextStationEnum>(
                p => p.NextStationType);

        internal static readonly PropertyInfo<bool> IsDirectDispatchProperty =
            RegisterProperty<bool>(p => p.IsDirectDispatch);

        internal static readonly PropertyInfo<bool> DeliverToNextStationProperty =
            RegisterProperty<bool>(p => p.DeliverToNextStation);

        internal static readonly PropertyInfo<IndentProcessDialogObjectBettermentCollection>
            BettermentsProperty =
                RegisterProperty<IndentProcessDialogObjectBettermentCollection>(p => p.Betterments);

        internal static readonly PropertyInfo<long> PostTargetIdProperty =
            RegisterProperty<long>(p => p.PostTargetId);

        internal static readonly PropertyInfo<PrimaryReferenceType> PostTargetTypeProperty =
            RegisterProperty<PrimaryReferenceType>(p => p.PostTargetType);

        internal static readonly PropertyInfo<string> PostTargetNameProperty =
            RegisterProperty<string>(p => p.PostTargetName);

        internal static readonly PropertyInfo<long> DispatchTargetIdProperty =
            RegisterProperty<long>(p => p.DispatchTargetId);

        internal static readonly PropertyInfo<PrimaryReferenceType> DispatchTargetTypeProperty =
            RegisterProperty<PrimaryReferenceType>(p => p.DispatchTargetType);

        internal static readonly PropertyInfo<string> DispatchTargetNameProperty =
            RegisterProperty<string>(p => p.DispatchTargetName);

        internal static readonly PropertyInfo<long> IndentIdProperty =
            RegisterProperty<long>(p => p.IndentId);

        internal static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty =
            RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        internal static readonly PropertyInfo<long> HandleLacsProperty =
            RegisterProperty<long>(p => p.HandleLacs);

        internal static readonly PropertyInfo<long> IndentPositionIdProperty =
            RegisterProperty<long>(p => p.IndentPositionId);

        internal static readonly PropertyInfo<int> StorageLocationIdProperty =
            RegisterProperty<int>(p => p.StorageLocationId);

        /// <summary>
        /// Supplier name of article - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<string> SupplierArticleNameProperty =
            RegisterProperty<string>(p => p.SupplierArticleName);

        /// <summary>
        /// Supplier description of article - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<string> SupplierArticleDescriptionProperty =
            RegisterProperty<string>(p => p.SupplierArticleDescription);

        /// <summary>
        /// Order number - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<string> ArticleOrderNumberProperty =
            RegisterProperty<string>(p => p.ArticleOrderNumber);

        /// <summary>
        /// Id of color - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);

        /// <summary>
        /// Supplier name of color - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<string> SupplierColorNameProperty =
            RegisterProperty<string>(p => p.SupplierColorName);

        /// <summary>
        /// Id of size - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);

        /// <summary>
        /// Supplier name of size - for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<string> SupplierSizeNameProperty =
            RegisterProperty<string>(p => p.SupplierSizeName);

        /// <summary>
        /// Buying price for position
        /// </summary>
        internal static readonly PropertyInfo<decimal> BuyingPricePositionProperty =
            RegisterProperty<decimal>(p => p.BuyingPricePosition);

        /// <summary>
        /// Latest delivery date for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<DateTime> LatestDeliveryDateProperty =
            RegisterProperty<DateTime>(p => p.LatestDeliveryDate);

        /// <summary>
        /// Early delivery date for article/supplier combination
        /// </summary>
        internal static readonly PropertyInfo<DateTime> EarlyDeliveryDateProperty =
            RegisterProperty<DateTime>(p => p.EarlyDeliveryDate);

        /// <summary>
        /// Supplier text
        /// </summary>
        internal static readonly PropertyInfo<string> SupplierTextProperty =
            RegisterProperty<string>(p => p.SupplierText);

        /// <summary>
        /// Article id
        /// </summary>
        internal static readonly PropertyInfo<long> ArticleIdProperty =
            RegisterProperty<long>(p => p.ArticleId);

        /// <summary>
        /// The status if the supplier of the position is a production supplier
        /// </summary>
        internal static readonly PropertyInfo<bool> SupplierIsProductionSupplierProperty =
            RegisterProperty<bool>(p => p.SupplierIsProductionSupplier);

        /// <summary>
        /// The status if the position is for the next station a production supplier
        /// </summary>
        internal static readonly PropertyInfo<bool> NextStationIsProductionSupplierProperty =
            RegisterProperty<bool>(p => p.NextStationIsProductionSupplier);

        /// <summary>
        /// Is the article a main article?
        /// </summary>
        internal static readonly PropertyInfo<bool?> IsStockArticleProperty =
            RegisterProperty<bool?>(p => p.IsStockArticle);

        internal static readonly PropertyInfo<long> IndentNumberProperty =
            RegisterProperty<long>(p => p.IndentNumber);

        /// <summary>
        ///FullIndentNumber
        /// </summary>
        internal static readonly PropertyInfo<string> IndentNumberPrefixProperty =
            RegisterProperty<string>(p => p.IndentNumberPrefix);

        /// <summary>
        /// FullIndentNumber
        /// </summary>
        internal static readonly PropertyInfo<string> IndentNumberSuffixProperty =
            RegisterProperty<string>(p => p.IndentNumberSuffix);

        internal static readonly PropertyInfo<string> IndentCustomerNameProperty =
            RegisterProperty<string>(p => p.IndentCustomerName);

        /// <summary>
        /// Manager position data id
        /// </summary>
        private static readonly PropertyInfo<Guid> IndentManagerPositionDataIdProperty = RegisterProperty<Guid>(p => p.IndentManagerPositionDataId);

        /// <summary>
        /// Currency of the indent currency (different to currency of article/supplier combination
        /// </summary>
        private static readonly PropertyInfo<decimal> CurrencyFactorProperty = RegisterProperty<decimal>(p => p.CurrencyFactor);

        /// <summary>
        /// Currency of the indent currency (different to currency of article/supplier combination
        /// </summary>
        private static readonly PropertyInfo<string> CurrencyShowProperty = RegisterProperty<string>(p => p.CurrencyShow);

        /// <summary>
        /// Currency of the indent currency (different to currency of article/supplier combination
        /// </summary>
        private static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);

        /// <summary>
        /// Property to store if order is allowed - used in UpdateMaxBettermentQuantities
        /// </summary>
        private static readonly PropertyInfo<bool> OrderAllowedProperty = RegisterProperty<bool>(p => p.OrderAllowed);

        /// <summary>
        /// Timestamp for indent
        /// </summary>
        private static readonly PropertyInfo<byte[]> IndentTimestampProperty = RegisterProperty<byte[]>(p => p.IndentTimestamp);

        /// <summary>
        /// Temporary property that allows to write a temporary job reference to positions
        /// </summary>
        private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<string>(p => p.JobReference);

        /// <summary>
        /// Temporary property that allows to write a temporary delivery notice to positions
        /// </summary>
        private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);

        /// <summary>
        /// Temporary property that allows to write a temporary contact notice to positions
        /// </summary>
        private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<string>(p => p.ContactNotice);

        /// <summary>
        /// Temporary property that contains the buying price base quantity for this position
        /// </summary>
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);

        /// <summary>
        /// Temporary property that contains the selling price base quantity for this position
        /// </summary>
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);

        /// <summary>
        /// Temporary property that contains the purchase order base quantity for this position
        /// </summary>
        private static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);

        /// <summary>
        /// Temporary property that contains the minimum purchase order base quantity for this position
        /// </summary>
        private static readonly PropertyInfo<Quantity> MinimumPurchaseOrderQuantityProperty = RegisterProperty<Quantity>(p => p.MinimumPurchaseOrderQuantity);

        /// <summary>
        /// Temporary property that contains the administrative user that should be responsible for the indent
        /// </summary>
        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty = RegisterProperty<long?>(p => p.IndentAdministrativeUserId);

        /// <summary>
        /// To prevent id collisions
        /// </summary>
        private static long lastNewId = 0;

        /// <summary>
        /// To prevent execution of UpdateMaxBettermentQuantities while already running
        /// </summary>
        private bool _updateMaxBettermentQuantitiesRunning = false;

        /// <summary>
        /// Quantity to order extra - bestimmt durch QuantityToOrder und QuantityToOrderExtra
        /// </summary>
        public Quantity QuantityToOrderExtra
        {
            get { return GetProperty(QuantityToOrderExtraProperty); }
            // Setting the extra quantity at once passes the combined extra on to the betterments.
            set
            {
                SetProperty(QuantityToOrderExtraProperty, value);
                PutExtraQuantityToBetterments();
            }
        }

        /// <summary>
        /// Quantity to reserve extra - bestimmt durch QuantityToReserve und QuantityToReserveExtra
        /// </summary>
        public Quantity QuantityToReserveExtra
        {
            get { return GetProperty(QuantityToReserveExtraProperty); }
            // The same sharing as for the extra order quantity; both extras are added before they
            // are shared out.
            set
            {
                SetProperty(QuantityToReserveExtraProperty, value);
                PutExtraQuantityToBetterments();
            }
        }

        /// <summary>
        /// Manager position data id
        /// </summary>
        public Guid IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
            set { SetProperty(IndentManagerPositionDataIdProperty, value); }
        }

        /// <summary>
        /// Currency of the indent currency (different to currency of article/supplier combination
        /// </summary>
        public decimal CurrencyFactor
        {
            get { return GetProperty(CurrencyFactorProperty); }
            set { SetProperty(CurrencyFactorProperty, value); }
        }

        /// <summary>
        /// Currency of the indent currency (different to currency of article/supplier combination
        /// </summary>
        public string CurrencyShow
        {
            get { return GetProperty(CurrencyShowProperty); }
            set { SetProperty(CurrencyShowProperty, value); }
        }

        /// <summary>
        /// Currency of the indent currency (different to currency of article/supplier combination
        /// </summary>
        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }

        /// <summary>
        /// Property to store if order is allowed - used in UpdateMaxBettermentQuantities
        /// </summary>
        public bool OrderAllowed
        {
            get { return GetProperty(OrderAllowedProperty); }
            set { SetProperty(OrderAllowedProperty, value); }
        }

        /// <summary>
        /// Timestamp for indent
        /// </summary>
        public byte[] IndentTimestamp
        {
            get { return GetProperty(IndentTimestampProperty); }
            set { SetProperty(IndentTimestampProperty, value); }
        }

        /// <summary>
        /// Temporary property that allows to write a temporary job reference to positions
        /// </summary>
        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        /// <summary>
        /// Temporary property that allows to write a temporary delivery notice to positions
        /// </summary>
        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        /// <summary>
        /// Temporary property that allows to write a temporary contact notice to positions
        /// </summary>
        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }

        /// <summary>
        /// Temporary property that contains the buying price base quantity for this position
        /// </summary>
        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }

        /// <summary>
        /// Temporary property that contains the selling price base quantity for this position
        /// </summary>
        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
        }

        /// <summary>
        /// Temporary property that contains the purchase order base quantity for this position
        /// </summary>
        public Quantity PurchaseOrderBaseQuantity
        {
            get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
            set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }

        /// <summary>
        /// Temporary property that contains the minimum purchase order base quantity for this position
        /// </summary>
        public Quantity MinimumPurchaseOrderQuantity
        {
            get { return GetProperty(MinimumPurchaseOrderQuantityProperty); }
            set { SetProperty(MinimumPurchaseOrderQuantityProperty, value); }
        }

        /// <summary>
        /// Temporary property that contains the administrative user that should be responsible for the indent
        /// </summary>
        public long? IndentAdministrativeUserId
        {
            get { return GetProperty(IndentAdministrativeUserIdProperty); }
            set { SetProperty(IndentAdministrativeUserIdProperty, value); }
        }

        /// <summary>
        /// Constructor is private - use CreateNewObject to create an object
        /// </summary>
        private IndentProcessDialogObjectPosition()
        {
            // Force the use of the CreateNewObject method
        }

        /// <summary>
        /// Property to identify the actual object - no matter if it has been already saved or not
        /// </summary>
        public long IndentProcessDialogObjectPositionId
        {
            get { return GetProperty(IndentProcessDialogObjectPositionIdProperty); }
        }

        /// <summary>
        /// Order number
        /// </summary>
        public string OrderNumber
        {
            get { return GetProperty(OrderNumberProperty); }
            set { SetProperty(OrderNumberProperty, value); }
        }

        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        public Quantity IndentQuantity
        {
            get { return GetProperty(IndentQuantityProperty); }
            set { SetProperty(IndentQuantityProperty, value); }
        }

        /// <summary>
        /// Derived from the two open quantities only. Quantities already ordered or reserved do not
        /// affect the action.
        /// </summary>
        public IndentProcessDialogObjectPositionActionEnum Action
        {
            get
            {
                if (QuantityToReserve.Amount != 0)
                {
                    if (QuantityToOrder.Amount != 0)
                    {
                        return IndentProcessDialogObjectPositionActionEnum.OrderAndReserve;
                    }
                    return IndentProcessDialogObjectPositionActionEnum.Reservate;
                }
                if (QuantityToOrder.Amount != 0)
                {
                    return IndentProcessDialogObjectPositionActionEnum.Order;
                }
                return IndentProcessDialogObjectPositionActionEnum.Nothing;
            }
        }

        public Quantity FreeStockQuantity
        {
            get { return GetProperty(FreeStockQuantityProperty); }
            set { SetProperty(FreeStockQuantityProperty, value); }
        }

        public Quantity QuantityReserved
        {
            get { return GetProperty(QuantityReservedProperty); }
            set { SetProperty(QuantityReservedProperty, value); }
        }

        public Quantity QuantityToReserve
        {
            get { return GetProperty(QuantityToReserveProperty); }
            set { SetProperty(QuantityToReserveProperty, value); }
        }

        public Quantity QuantityToReserveInOtherPositions
        {
            get { return GetProperty(QuantityToReserveInOtherPositionsProperty); }
            set { SetProperty(QuantityToReserveInOtherPositionsProperty, value); }
        }

        public Quantity QuantityOrdered
        {
            get { return GetProperty(QuantityOrderedProperty); }
            set { SetProperty(QuantityOrderedProperty, value); }
        }

        public Quantity QuantityToOrder
        {
            get { return GetProperty(QuantityToOrderProperty); }
            set { SetProperty(QuantityToOrderProperty, value); }
        }

        /// <summary>
        /// Max quantity to order or reserve. If only one target is editable the values can be changed
        /// </summary>
        public Quantity QuantityMax
        {
            get { return GetProperty(QuantityMaxProperty); }
            set { SetProperty(QuantityMaxProperty, value); }
        }

        /// <summary>
        /// two types next station or normal target
        /// </summary>
        public IndentProcessDialogObjectPositionNextStationEnum NextStationType
        {
            get { return GetProperty(NextStationTypeProperty); }
            set { SetProperty(NextStationTypeProperty, value); }
        }

        /// <summary>
        /// If combination should dispatch directly to post
        /// </summary>
        public bool IsDirectDispatch
        {
            get { return GetProperty(IsDirectDispatchProperty); }
            set { SetProperty(IsDirectDispatchProperty, value); }
        }

        /// <summary>
        /// If combination should also deliver to next station
        /// </summary>
        public bool DeliverToNextStation
        {
            get { return GetProperty(DeliverToNextStationProperty); }
            set { SetProperty(DeliverToNextStationProperty, value); }
        }

        /// <summary>
        /// Optionaly connected combination - type - needed to identify combination
        /// </summary>
        public PrimaryReferenceType BindingType
        {
            // Always the article type, whatever the position holds.
            get { return PrimaryReferenceType.Article; }
        }

        /// <summary>
        /// Betterments of the combination set
        /// </summary>
        public IndentProcessDialogObjectBettermentCollection Betterments
        {
            get
            {
                // The collection is created when it is first read, so Betterments is never null;
                // it is set with LoadProperty so it does not mark the object as changed.
                if (!FieldManager.FieldExists(BettermentsProperty))
                {
                    LoadProperty(BettermentsProperty, new IndentProcessDialogObjectBettermentCollection());
                }
                return GetProperty(BettermentsProperty);
            }
        }

        /// <summary>
        /// Id of post target
        /// </summary>
        public long PostTargetId
        {
            get { return GetProperty(PostTargetIdProperty); }
            set { SetProperty(PostTargetIdProperty, value); }
        }

        /// <summary>
        /// Type of post target
        /// </summary>
        public PrimaryReferenceType PostTargetType
        {
            get { return GetProperty(PostTargetTypeProperty); }
            set { SetProperty(PostTargetTypeProperty, value); }
        }

        /// <summary>
        /// Name of post target
        /// </summary>
        public string PostTargetName
        {
            get { return GetProperty(PostTargetNameProperty); }
            set { SetProperty(PostTargetNameProperty, value); }
        }

        /// <summary>
        /// Indent dispatch target 
        /// </summary>
        public long DispatchTargetId
        {
            get { return GetProperty(DispatchTargetIdProperty); }
            set { SetProperty(DispatchTargetIdProperty, value); }
        }

        /// <summary>
        /// Indent dispatch target type
        /// </summary>
        public PrimaryReferenceType DispatchTargetType
        {
            get { return GetProperty(DispatchTargetTypeProperty); }
            set { SetProperty(DispatchTargetTypeProperty, value); }
        }

        /// <summary>
        /// Indent dispatch target name
        /// </summary>
        public string DispatchTargetName
        {
            get { return GetProperty(DispatchTargetNameProperty); }
            set { SetProperty(DispatchTargetNameProperty, value); }
        }

        /// <summary>
        /// Indent Id
        /// </summary>
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }

        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        /// <summary>
        /// Previous stations handle lacs
        /// </summary>
        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }

        /// <summary>
        /// To identify the indent position
        /// </summary>
        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        /// <summary>
        /// Supplier name of article - for article/supplier combination
        /// </summary>
        public string SupplierArticleName
        {
            get { return GetProperty(SupplierArticleNameProperty); }
            set { SetProperty(SupplierArticleNameProperty, value); }
        }

        /// <summary>
        /// Supplier description of article - for article/supplier combination
        /// </summary>
        public string SupplierArticleDescription
        {
            get { return GetProperty(SupplierArticleDescriptionProperty); }
            set { SetProperty(SupplierArticleDescriptionProperty, value); }
        }

        /// <summary>
        /// Order number - for article/supplier combination
        /// </summary>
        public string ArticleOrderNumber
        {
            get { return GetProperty(ArticleOrderNumberProperty); }
            set { SetProperty(ArticleOrderNumberProperty, value); }
        }

        /// <summary>
        /// Id of color - for article/supplier combination
        /// </summary>
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        /// <summary>
        /// Supplier name of color - for article/supplier combination
        /// </summary>
        public string SupplierColorName
        {
            get { return GetProperty(SupplierColorNameProperty); }
            set { SetProperty(SupplierColorNameProperty, value); }
        }

        /// <summary>
        /// Id of size - for article/supplier combination
        /// </summary>
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        /// <summary>
        /// Supplier name of size - for article/supplier combination
        /// </summary>
        public string SupplierSizeName
        {
            get { return GetProperty(SupplierSizeNameProperty); }
            set { SetProperty(SupplierSizeNameProperty, value); }
        }

        /// <summary>
        /// Buying price for position
        /// </summary>
        public decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set { SetProperty(BuyingPricePositionProperty, value); }
        }

        /// <summary>
        /// Early delivery date for article/supplier combination
        /// </summary>
        public DateTime EarlyDeliveryDate
        {
            get { return GetProperty(EarlyDeliveryDateProperty); }
            set { SetProperty(EarlyDeliveryDateProperty, value); }
        }

        /// <summary>
        /// Latest delivery date for article/supplier combination
        /// </summary>
        public DateTime LatestDeliveryDate
        {
            get { return GetProperty(LatestDeliveryDateProperty); }
            set { SetProperty(LatestDeliveryDateProperty, value); }
        }

        /// <summary>
        /// Supplier text
        /// </summary>
        public string SupplierText
        {
            get { return GetProperty(SupplierTextProperty); }
            set { SetProperty(SupplierTextProperty, value); }
        }

        /// <summary>
        /// Article id
        /// </summary>
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// The status if the supplier of the position is a production supplier
        /// </summary>
        public bool SupplierIsProductionSupplier
        {
            get { return GetProperty(SupplierIsProductionSupplierProperty); }
            set { SetProperty(SupplierIsProductionSupplierProperty, value); }
        }

        /// <summary>
        /// The status if the position is for the next station a production supplier
        /// </summary>
        public bool NextStationIsProductionSupplier
        {
            get { return GetProperty(NextStationIsProductionSupplierProperty); }
            set { SetProperty(NextStationIsProductionSupplierProperty, value); }
        }

        /// <summary>
        /// Is the article a main article?
        /// </summary>
        public bool? IsStockArticle
        {
            get { return GetProperty(IsStockArticleProperty); }
            set { SetProperty(IsStockArticleProperty, value); }
        }

        public long IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
            set { SetProperty(IndentNumberProperty, value); }
        }

        /// <summary>
        /// FullIndentNumber
        /// </summary>
        public string IndentNumberPrefix
        {
            get { return GetProperty(IndentNumberPrefixProperty); }
            set { SetProperty(IndentNumberPrefixProperty, value); }
        }

        /// <summary>
        /// FullIndentNumber
        /// </summary>
        public string IndentNumberSuffix
        {
            get { return GetProperty(IndentNumberSuffixProperty); }
            set { SetProperty(IndentNumberSuffixProperty, value); }
        }

        public string IndentCustomerName
        {
            get { return GetProperty(IndentCustomerNameProperty); }
            set { SetProperty(IndentCustomerNameProperty, value); }
        }

        /// <summary>
        /// Business rules
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Priority 0 runs the sign checks before the priority 1 checks on the same property.
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToReserveProperty) { Priority = 0 });
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToOrderProperty) { Priority = 0 });
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToReserveExtraProperty) { Priority = 0 });
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToOrderExtraProperty) { Priority = 0 });
            BusinessRules.AddRule(new CheckReservationAmountRule(QuantityToReserveProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckQuantityMaxAmountRule(QuantityToReserveProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckQuantityMaxAmountRule(QuantityToOrderProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckOrderAllowedRule(QuantityToOrderProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckOrderAllowedRule(QuantityToOrderExtraProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckExtraReserveQuantityRule(QuantityToReserveExtraProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckExtraOrderQuantityRule(QuantityToOrderExtraProperty) { Priority = 1 });
            // The Dependency rules tie the four open quantities and the two extras to each other,
            // so changing any one of them checks all the others again. A check such as the limit
            // on reserve plus order then shows its error on whichever field is still wrong. A
            // change of free stock checks the reservations again.
            BusinessRules.AddRule(new Dependency(FreeStockQuantityProperty, QuantityToReserveProperty));
            BusinessRules.AddRule(new Dependency(FreeStockQuantityProperty, QuantityToReserveExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveProperty, QuantityToReserveInOtherPositionsProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveProperty, QuantityToOrderExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveProperty, QuantityToReserveExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderProperty, QuantityToReserveProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderProperty, QuantityToReserveInOtherPositionsProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderProperty, QuantityToOrderExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderProperty, QuantityToReserveExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveInOtherPositionsProperty, QuantityToReserveProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveInOtherPositionsProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveInOtherPositionsProperty, QuantityToOrderExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveInOtherPositionsProperty, QuantityToReserveExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveExtraProperty, QuantityToReserveProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveExtraProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveExtraProperty, QuantityToReserveInOtherPositionsProperty));
            BusinessRules.AddRule(new Dependency(QuantityToReserveExtraProperty, QuantityToOrderExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderExtraProperty, QuantityToReserveProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderExtraProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderExtraProperty, QuantityToReserveInOtherPositionsProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderExtraProperty, QuantityToReserveExtraProperty));
        }

        /// <summary>
        /// The rule to check if reservation amount is valid
        /// </summary>
        private class CheckReservationAmountRule : Csla.Rules.BusinessRule
        {
            public CheckReservationAmountRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                IndentProcessDialogObjectPosition target = context.Target as IndentProcessDialogObjectPosition;
                if (target == null)
                {
                    return;
                }
                // The reservation plus the extra reservation must fit into the free stock that the
                // other positions leave over. SaveSub is used for that difference, so when other
                // positions claim more than the free stock the limit presumably stays at zero
                // rather than going negative. For example, free stock 10 and 4 claimed elsewhere
                // leave 6 to reserve here.
                if (target.QuantityToReserve + target.QuantityToReserveExtra > Quantity.SaveSub(target.FreeStockQuantity, target.QuantityToReserveInOtherPositions))
                {
                    string translationString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("moreReservatedThanFreeOnStorage");
                    context.AddErrorResult(PrimaryProperty, translationString);
                }
            }
        }

        /// <summary>
        /// The rule to check if quantity in order is valid - i.e. more to order than max can be ordered
        /// </summary>
        private class CheckQuantityMaxAmountRule : Csla.Rules.BusinessRule
        {
            public CheckQuantityMaxAmountRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                IndentProcessDialogObjectPosition target = context.Target as IndentProcessDialogObjectPosition;
                if (target == null)
                {
                    return;
                }
                // Only the normal quantities are checked against QuantityMax. The extra quantities
                // are not counted, so they may go beyond it.
                if (target.QuantityToReserve + target.QuantityToOrder > target.QuantityMax)
                {
                    string translationString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantUseMoreThanNeeded");
                    context.AddErrorResult(PrimaryProperty, translationString);
                }
            }
        }

        /// <summary>
        /// Rule to check if order in position is allowed
        /// </summary>
        private class CheckOrderAllowedRule : Csla.Rules.BusinessRule
        {
            public CheckOrderAllowedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                IndentProcessDialogObjectPosition target = context.Target as IndentProcessDialogObjectPosition;
                if (target == null)
                {
                    return;
                }
                // When ordering is not allowed, the normal and the extra order quantity must
                // together be zero.
                if (!target.OrderAllowed && (target.QuantityToOrder + target.QuantityToOrderExtra).Amount != 0)
                {
                    string translationString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("OrderingStockArticleWithIndentNotAllowed");
                    context.AddErrorResult(PrimaryProperty, translationString);
                }
            }
        }

        /// <summary>
        /// Rule to validate if extra order quantity could be set
        /// </summary>
        private class CheckExtraOrderQuantityRule : Csla.Rules.BusinessRule
        {
            public CheckExtraOrderQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                IndentProcessDialogObjectPosition target = context.Target as IndentProcessDialogObjectPosition;
                if (target == null)
                {
                    return;
                }
                // An extra order quantity is only valid on top of a normal order quantity.
                if (target.QuantityToOrder.Amount == 0 && target.QuantityToOrderExtra.Amount != 0)
                {
                    string translationString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantOrderExtraQuantityWithoutNormalQuantity");
                    context.AddErrorResult(PrimaryProperty, translationString);
                }
            }
        }

        /// <summary>
        /// Rule to validate if extra reserve quantity could be set
        /// </summary>
        private class CheckExtraReserveQuantityRule : Csla.Rules.BusinessRule
        {
            public CheckExtraReserveQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                IndentProcessDialogObjectPosition target = context.Target as IndentProcessDialogObjectPosition;
                if (target == null)
                {
                    return;
                }
                // An extra reservation is only valid on top of a normal reservation.
                if (target.QuantityToReserve.Amount == 0 && target.QuantityToReserveExtra.Amount != 0)
                {
                    string translationString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantReserverExtraQuantityWithoutNormalQuantity");
                    context.AddErrorResult(PrimaryProperty, translationString);
                }
            }
        }

        /// <summary>
        /// Factory Methode
        /// </summary>
        public static IndentProcessDialogObjectPosition CreateNewObject(Unit initialUnit)
        {
            // The unique id is set after the CSLA creation, and only this factory sets it. Objects
            // made another way keep the id 0.
            var retval = Csla.DataPortal.CreateChild<IndentProcessDialogObjectPosition>(initialUnit);
            retval.CreateUniqueId();
            return retval;
        }

        /// <summary>
        /// Protected method to call from factory after standard maintenance
        /// </summary>
        protected void Child_Create(Unit initialUnit)
        {
            // All properties have to have a value  - that is quite complicated because quantities carry a unit
            LoadProperty(BuyingPriceBaseQuantityProperty, new Quantity(0, initialUnit));
            // Every quantity starts at zero in the unit passed in. Quantity arithmetic in the
            // rules and in the betterment calculation expects a value with a unit, and the zero in
            // the same unit keeps the values comparable.
            LoadProperty(SellingPriceBaseQuantityProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityMaxProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityOrderedProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityReservedProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityToOrderProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityToOrderExtraProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityToReserveProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityToReserveExtraProperty, new Quantity(0, initialUnit));
            LoadProperty(FreeStockQuantityProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityToReserveInOtherPositionsProperty, new Quantity(0, initialUnit));
            LoadProperty(PurchaseOrderBaseQuantityProperty, new Quantity(0, initialUnit));
            LoadProperty(MinimumPurchaseOrderQuantityProperty, new Quantity(0, initialUnit));
            // The standard child creation runs after the quantities are loaded, so base setup sees
            // them already filled.
            Child_Create();
        }

        /// <summary>
        /// Assigns a temporary negative id to the new object
        /// </summary>
        private void CreateUniqueId()
        {
            // Interlocked.Decrement gives every new position in the process its own id, starting
            // at -1 and counting down. Two dialogs creating positions at the same time never get
            // the same value, and negative ids cannot meet the positive ids of stored data.
            LoadProperty(IndentProcessDialogObjectPositionIdProperty, Interlocked.Decrement(ref lastNewId));
        }

        /// <summary>
        /// Divide extra quantity and put it to betterments
        /// </summary>
        private void PutExtraQuantityToBetterments()
        {
            // The extra to order and the extra to reserve are pooled and shared out. Each
            // betterment with a quantity to order gets the pool times its ratio, for example a
            // pool of 10 and a ratio of 1/2 give 5. Betterments with nothing to order are left as
            // they are, and a pool below zero changes nothing.
            Quantity extraQuantity = QuantityToOrderExtra + QuantityToReserveExtra;
            if (extraQuantity.Amount >= 0)
            {
                foreach (IndentProcessDialogObjectBetterment elem in Betterments)
                {
                    if (elem.QuantityToOrder.Amount != 0)
                    {
                        elem.QuantityToOrderExtra = extraQuantity * elem.RatioToPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Update max quantities in first set
        /// </summary>
        void UpdateMaxBettermentQuantities()
        {
            // To prevent endless loop we have to check if this is running already
            if (_updateMaxBettermentQuantitiesRunning)
            {
                return;
            }
            _updateMaxBettermentQuantitiesRunning = true;
            // Without betterments there is nothing to update, but the flag must still be cleared
            // here. Otherwise every later call would return at once.
            if (Betterments.Count == 0)
            {
                _updateMaxBettermentQuantitiesRunning = false;
                return;
            }
            // The sets form a chain. The first set is limited by this position's quantities, and
            // each later set is limited by the set before it, so the order of the collection
            // matters.
            for (int iLoop = 0; iLoop < Betterments.Count; iLoop++)
            {
                IndentProcessDialogObjectBetterment actBetterment = Betterments[iLoop];
                // First set
                if (iLoop == 0)
                {
                    // Pull storage if is direct dispatch
                    if (IsDirectDispatch)
                    {
                        // In direct dispatch every quantity of this position, already ordered or
                        // reserved or still to order or reserve, is converted through the ratio of
                        // the first set, and that result alone is the maximum.
                        Quantity quantityInThisOrder = QuantityOrdered + QuantityReserved + QuantityToOrder +
                                                       QuantityToReserve;
                        // This maximum is not checked against any lower bound.
                        actBetterment.MaxQuantityToOrder =
                        ChildElement.CalculateRoundetQuantity(quantityInThisOrder, actBetterment.RatioToPosition.Denominator,
                            actBetterment.RatioToPosition.Numerator,
                            actBetterment.BelongsToResultRoundDigits, actBetterment.BelongsToQuantityType);
                        // Attention! We don't have to check below the maximum here
                        continue;
                    }
                    // Create quantity from available quantity
                    Quantity actQuantity = actBetterment.BettermentQuantityOrderable;
                    // The first set may order what it can order itself, plus the position's
                    // ordered and to-reserve quantities converted through its ratio. A production
                    // supplier set may also use the quantity still to order.
                    actQuantity += ChildElement.CalculateRoundetQuantity(QuantityOrdered, actBetterment.RatioToPosition.Denominator,
                        actBetterment.RatioToPosition.Numerator,
                        actBetterment.BelongsToResultRoundDigits, actBetterment.BelongsToQuantityType);
                    actQuantity += ChildElement.CalculateRoundetQuantity(QuantityToReserve, actBetterment.RatioToPosition.Denominator,
                        actBetterment.RatioToPosition.Numerator,
                        actBetterment.BelongsToResultRoundDigits, actBetterment.BelongsToQuantityType);
                    if (actBetterment.SupplierIsProductionSupplier)
                    {
                        actQuantity += ChildElement.CalculateRoundetQuantity(QuantityToOrder, actBetterment.RatioToPosition.Denominator,
                            actBetterment.RatioToPosition.Numerator,
                            actBetterment.BelongsToResultRoundDigits, actBetterment.BelongsToQuantityType);
                    }
                    actBetterment.MaxQuantityToOrder = actQuantity;
                }
                else
                {
                    // A later set is limited by the set before it. That set's quantity is first
                    // turned back to position units with the negated ratio, then into this set's
                    // units with its own ratio.
                    IndentProcessDialogObjectBetterment prevBetterment = Betterments[iLoop - 1];
                    if (prevBetterment.IsDirectDispatch)
                    {
                        // If the previous set dispatches directly, all that set still orders
                        // passes on here, and nothing else is added.
                        actBetterment.MaxQuantityToOrder = prevBetterment.QuantityToOrder * prevBetterment.RatioToPosition.Negate() * actBetterment.RatioToPosition;
                        // Attention! We don't have to check below the maximum here
                        continue;
                    }
                    // Create quantity calculating with prev set - consider ordered quantity
                    Quantity actQuantity = actBetterment.BettermentQuantityOrderable;
                    // The previous set's already ordered quantity always counts. Its quantity
                    // still to order counts only when this set's supplier is a production
                    // supplier.
                    actQuantity += prevBetterment.QuantityOrdered * prevBetterment.RatioToPosition.Negate() * actBetterment.RatioToPosition;
                    if (actBetterment.SupplierIsProductionSupplier)
                    {
                        // Consider the ordered quantity for the the set
                        actQuantity += prevBetterment.QuantityToOrder * prevBetterment.RatioToPosition.Negate() * actBetterment.RatioToPosition;
                    }
                    actBetterment.MaxQuantityToOrder = actQuantity;
                }
            }
            // The flag is only cleared on normal completion. If an exception is thrown in the loop
            // it stays set, and the maxima are never updated again on this object.
            _updateMaxBettermentQuantitiesRunning = false;
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Only changes to the quantity to order or to reserve alter the betterment maxima.
            // QuantityOrdered and QuantityReserved are read there as well, but changing them alone
            // does not start a recalculation.
            if (propertyName == QuantityToOrderProperty.Name ||
                propertyName == QuantityToReserveProperty.Name)
            {
                UpdateMaxBettermentQuantities();
            }
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // A change inside a betterment, for example to its quantity to order, can shift the
            // maxima of the sets after it, so the whole chain is recalculated.
            UpdateMaxBettermentQuantities();
        }
    }
}
