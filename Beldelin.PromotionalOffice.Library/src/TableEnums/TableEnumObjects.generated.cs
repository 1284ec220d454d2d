/*
 * Declares public enumerations with no explicit values and no attributes, so each member's
 * underlying int is its zero-based position and default(T) for each enum is its first member.
 * Nothing here holds state or runs code; the types only give names and numbers to the code that
 * uses them, and those numbers follow from declaration order alone. Several enums repeat another
 * enum's member list in the same order, in whole or in part, and equal names carry equal numbers
 * only where that order matches. Reordering, inserting or removing a member renumbers every member
 * after it.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	/// <summary>
	/// default(LinkArticleGroupColumns) is TargetId, because the first member takes 0. SourceId
	/// here is 2, while in LinkIdeaColumns and similar enums below it is 0, so the same name does
	/// not mean the same number across enums.
	/// </summary>
	public enum LinkArticleGroupColumns
	{
		TargetId,
		PrimaryReferenceTypeId,
		SourceId
	}
	/// <summary>
	/// Only two members, SourceId = 0 and TargetId = 1. A cast such as
	/// (LinkArticleLanguageColumns)2 still compiles, but it yields a value that Enum.IsDefined
	/// reports as false.
	/// </summary>
	public enum LinkArticleLanguageColumns
	{
		SourceId,
		TargetId
	}
	/// <summary>
	/// Seven members numbered 0 to 6, so TIMESTAMP is 6. Inserting a member before it would raise
	/// TIMESTAMP, and every member after the insertion point, by one.
	/// </summary>
	public enum LinkArticleSubArticleColumns
	{
		LinkArticleSubArticleId,
		ArticleId,
		SubArticleId,
		Absolute,
		Sortnumber,
		LacsId,
		TIMESTAMP
	}
	public enum LinkCatalogColumns
	{
		LinkCatalogId,
		SourceId,
		TargetId,
		PrimaryReferenceTypeId,
		UpdateTime,
		Notice,
		TIMESTAMP
	}
	public enum LinkForBettermentRestrictionColumns
	{
		LinkForBettermentRestrictionId,
		ArticleId,
		BettermentId,
		TIMESTAMP
	}
	public enum LinkForPositionRestrictionColumns
	{
		LinkForPositionRestrictionId,
		LinkForBettermentRestrictionId,
		LacsId,
		PositionId,
		TIMESTAMP
	}
	/// <summary>
	/// LinkIdeaColumns, LinkMailingSignColumns, LinkPMSColorColumns, LinkPaymentModeColumns,
	/// LinkPrintGroupColumns, LinkSaleTaxColumns and LinkSignColumns all list SourceId = 0,
	/// TargetId = 1 and PrimaryReferenceTypeId = 2. They are still distinct types, so a value of
	/// one needs an explicit cast before it can be used as another.
	/// </summary>
	public enum LinkIdeaColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	/// <summary>
	/// Starts with the same three members as LinkIdeaColumns and adds ArticleGroupId = 3, as
	/// LinkTenderArticleGroupColumns does. LinkUserColumns instead puts IsCreator at 3.
	/// </summary>
	public enum LinkIndentArticleGroupColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId,
		ArticleGroupId
	}
	public enum LinkIndentInvoiceColumns
	{
		LinkIndentInvoiceId,
		IndentId,
		InvoiceId
	}
	/// <summary>
	/// Shares only its first two members with LinkIndentInvoiceColumns by position. Value 2 is
	/// InvoiceId there but IndentNumberPrefix here, so converting one to the other through its int
	/// goes wrong from 2 on.
	/// </summary>
	public enum LinkIndentInvoiceViewColumns
	{
		LinkIndentInvoiceId,
		IndentId,
		IndentNumberPrefix,
		IndentNumber,
		IndentNumberSuffix,
		DateInsert,
		IndentCustomerText
	}
	public enum LinkIndentPositionOrderPositionColumns
	{
		LinkIndentPositionOrderPositionId,
		IndentPositionId,
		OrderPositionId,
		OrderedAmount,
		DeliveredAmount,
		OriginalOrderedQuantity,
		TIMESTAMP
	}
	public enum LinkInvoiceAdvancedInvoiceColumns
	{
		InvoiceId,
		AdvancedInvoiceId,
		AdvancedInvoiceSellingPrice,
		AdvancedInvoiceSaleTaxPercent,
		UsedSellingPrice,
		AdvancedInvoiceIsStorno,
		InvoiceIsStorno
	}
	/// <summary>
	/// The first seven members repeat LinkInvoiceAdvancedInvoiceColumns in the same order, so
	/// values 0 to 6 name the same member in both. AdvancedInvoiceNumberSuffix at 7 through
	/// InvoiceSellingPriceWithTax at 15 exist only here.
	/// </summary>
	public enum LinkInvoiceAdvancedInvoiceViewColumns
	{
		InvoiceId,
		AdvancedInvoiceId,
		AdvancedInvoiceSellingPrice,
		AdvancedInvoiceSaleTaxPercent,
		UsedSellingPrice,
		AdvancedInvoiceIsStorno,
		InvoiceIsStorno,
		AdvancedInvoiceNumberSuffix,
		AdvancedInvoiceNumber,
		AdvancedInvoiceNumberPrefix,
		InvoiceNumberSuffix,
		InvoiceNumber,
		InvoiceNumberPrefix,
		IndentId,
		InvoiceSellingPrice,
		InvoiceSellingPriceWithTax
	}
	public enum LinkLACSBettermentLACSColumns
	{
		LinkArticleColorSizeId,
		BettermentDetailsLinkLacsPositionId,
		TIMESTAMP
	}
	public enum LinkLACSPositionColumns
	{
		LinkLACSPositionId,
		LinkArticleColorSizeId,
		PositionId,
		BettermentLACSId,
		TIMESTAMP
	}
	public enum LinkLacsForAutomaticalInsertColumns
	{
		LinkLacsForAutomaticalInsertId,
		FromLacsId,
		ToLacsId,
		Quantity,
		ToArticleId,
		/// <summary>
		/// Spelled Timestamp here rather than TIMESTAMP as in most other enums. Enum.Parse and
		/// Enum.TryParse compare names case-sensitively unless ignoreCase is true, so the two
		/// spellings are different names.
		/// </summary>
		Timestamp
	}
	public enum LinkLinkArticleDBCurrencyCopyColumns
	{
		LinkArticleId,
		DBCurrencyCopyId,
		RelayId
	}
	public enum LinkMailingSignColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	public enum LinkOrderOrderStateColumns
	{
		LinkOrderOrderStateId,
		OrderId,
		OrderStateId,
		DateInsert,
		TIMESTAMP
	}
	public enum LinkPMSColorColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	public enum LinkPaymentModeColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	public enum LinkPrintGroupColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	public enum LinkProductionSubArticleStorageAreaColumns
	{
		LinkProductionSubArticleStorageAreaId,
		ProductionSubArticleId,
		IsFinished,
		Quantity,
		StorageAreaId,
		StorageLocationId,
		TIMESTAMP
	}
	public enum LinkSaleTaxColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	public enum LinkSignColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId
	}
	public enum LinkStockReceiptStockColumns
	{
		StockReceiptId,
		StorageAreaId,
		StorageAreaNameBackup,
		Quantity
	}
	public enum LinkStorageAreaStorageLocationColumns
	{
		StorageLocationId,
		StorageAreaId,
		Notice,
		IsActiv
	}
	public enum LinkSupplierColumns
	{
		LinkSupplierId,
		SourceId,
		TargetId,
		PrimaryReferenceTypeId,
		ArticleNumber,
		Notice,
		IsMain,
		UpdateTime,
		TIMESTAMP
	}
	public enum LinkTenderArticleGroupColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId,
		ArticleGroupId
	}
	public enum LinkUserColumns
	{
		SourceId,
		TargetId,
		PrimaryReferenceTypeId,
		IsCreator
	}
	public enum MailingSignColumns
	{
		MailingSignId,
		Show,
		Description,
		PrimaryReferenceTypeId,
		UpdateTime,
		TIMESTAMP
	}
	public enum MarginCalculationColumns
	{
		MarginCalculationId,
		PositionTotalBuyingPrice,
		WantedMargin,
		TIMESTAMP
	}
	/// <summary>
	/// OfferID, CustomerID and OfferStatusID end in upper-case ID, while ContactPersonId uses Id.
	/// ToString returns each name exactly as written, and a case-sensitive name lookup must match
	/// each spelling.
	/// </summary>
	public enum OfferListViewColumns
	{
		OfferID,
		OfferNumberPrefix,
		OfferNumber,
		OfferNumberSuffix,
		CreationDate,
		CustomerID,
		CustomerName,
		ContactPersonId,
		ContactPersonFirstName,
		ContactPersonLastName,
		TotalPrice,
		WishDeliveryDate,
		OfferStatusID,
		OfferStatusName
	}
	public enum OpenOrderPostionsViewColumns
	{
		OrderId,
		OrderPositionId,
		TotalOrderedQuantity,
		TotalReceiptQuantity,
		LinkArticleColorSizeId,
		HandleLacs,
		ArticleName,
		OrderNumber,
		IndentNumberPrefix,
		IndentNumber,
		IndentNumberSuffix,
		CustomerName,
		IndentWishDeliveryDate,
		IndentInsertDate,
		StorageLocationId,
		IndentOrderedQuantity,
		IndentReceiptQuantity
	}
	public enum OrderBettermentColumns
	{
		OrderBettermentId,
		OrderPositionId,
		LinkArticleColorSizeId,
		ArticleNumber,
		MyArticleNumber,
		UpdateTime,
		OrderedAmount,
		DeliveredAmount,
		ColorId,
		ColorName,
		SizeId,
		SizeName,
		BuyingPriceTotal,
		EarlyDeliveryDate,
		LatestDeliveryDate,
		IsExisting,
		WhoIsTheSupplier,
		ArticleName,
		DetailsId,
		BettermenpositionId,
		SetupCostDescription,
		SetupCostEK,
		SetupCostVK,
		ArticleDescription,
		ArticleOrderText,
		QuantityPriceValue,
		RelayEK,
		TIMESTAMP
	}
	/// <summary>
	/// 73 members, from OrderId = 0 to TIMESTAMP = 72; SupplierDate, for example, is 71.
	/// Lower-case-first names such as hasBeenPrinted and isChanceled come back from ToString
	/// exactly as spelled.
	/// </summary>
	public enum OrderColumns
	{
		OrderId,
		PrimaryReferenceTypeId,
		TargetId,
		StorageLocationId,
		OrderNumber,
		OrderDate,
		IsComplete,
		UpdateTime,
		SupplierName,
		SupplierCreditorNumber,
		SupplierAddressId,
		SupplierStreet,
		SupplierStreetNumber,
		SupplierPostCode,
		SupplierCity,
		SupplierCountryId,
		SupplierAddressUpdateTime,
		DispatchAddressId,
		DispatchStreet,
		DispatchStreetNumber,
		DispatchPostCode,
		DispatchCity,
		DispatchCountryId,
		DispatchAddressUpdateTime,
		Notice,
		DeliveryTermId,
		DeliveryTermShow,
		DeliveryTermDescription,
		DispatchTypeId,
		DispatchTypeShow,
		DispatchTypeDescription,
		PaymentMode,
		HeaderText,
		FooterText,
		InternOrderNotice,
		BuyingPriceTotal,
		hasBeenPrinted,
		WishDeliveryDate,
		isDirectDispatch,
		isChanceled,
		DispatchContactPersonId,
		SupplierContactPersonId,
		Initial,
		FirstName,
		LastName,
		DispatchTargetId,
		DisptachPrimaryReferenceType,
		BelongsToOrderId,
		BelongsToOrderNumber,
		SourcePrimaryReferenceType,
		SourcePrimaryId,
		PostAlternativeSalutation,
		PostGender,
		PostEMailContactDetailId,
		PostEMailContactDetailValue,
		SupplierNameAffex,
		PostFirstName,
		PostLastName,
		Salutation,
		PostLanguageId,
		DispatchAlternativeSalutation,
		DispatchGender,
		DispatchEMailContactDetailId,
		DispatchEMailContactDetailValue,
		DispatchCompanyName,
		DispatchCompanyNameAffex,
		DispatchFirstName,
		DispatchLastName,
		DispatchSalutation,
		DispatchLanguageId,
		DispatchSalesTax,
		SupplierDate,
		TIMESTAMP
	}
	/// <summary>
	/// The first 73 members match OrderColumns name for name and in order, so each shared member
	/// has the same number; SupplierDate is 71 in both. Moving or adding a member in only one of
	/// the two enums breaks that match.
	/// </summary>
	public enum OrderListViewColumns
	{
		OrderId,
		PrimaryReferenceTypeId,
		TargetId,
		StorageLocationId,
		OrderNumber,
		OrderDate,
		IsComplete,
		UpdateTime,
		SupplierName,
		SupplierCreditorNumber,
		SupplierAddressId,
		SupplierStreet,
		SupplierStreetNumber,
		SupplierPostCode,
		SupplierCity,
		SupplierCountryId,
		SupplierAddressUpdateTime,
		DispatchAddressId,
		DispatchStreet,
		DispatchStreetNumber,
		DispatchPostCode,
		DispatchCity,
		DispatchCountryId,
		DispatchAddressUpdateTime,
		Notice,
		DeliveryTermId,
		DeliveryTermShow,
		DeliveryTermDescription,
		DispatchTypeId,
		DispatchTypeShow,
		DispatchTypeDescription,
		PaymentMode,
		HeaderText,
		FooterText,
		InternOrderNotice,
		BuyingPriceTotal,
		hasBeenPrinted,
		WishDeliveryDate,
		isDirectDispatch,
		isChanceled,
		DispatchContactPersonId,
		SupplierContactPersonId,
		Initial,
		FirstName,
		LastName,
		DispatchTargetId,
		DisptachPrimaryReferenceType,
		BelongsToOrderId,
		BelongsToOrderNumber,
		SourcePrimaryReferenceType,
		SourcePrimaryId,
		PostAlternativeSalutation,
		PostGender,
		PostEMailContactDetailId,
		PostEMailContactDetailValue,
		SupplierNameAffex,
		PostFirstName,
		PostLastName,
		Salutation,
		PostLanguageId,
		DispatchAlternativeSalutation,
		DispatchGender,
		DispatchEMailContactDetailId,
		DispatchEMailContactDetailValue,
		DispatchCompanyName,
		DispatchCompanyNameAffex,
		DispatchFirstName,
		DispatchLastName,
		DispatchSalutation,
		DispatchLanguageId,
		DispatchSalesTax,
		SupplierDate,
		TIMESTAMP,
		/// <summary>
		/// These members extend the list past TIMESTAMP: SupplierName1 = 73, SupplierPhone = 74 and
		/// OrderStateId = 75. None of them has a counterpart in OrderColumns.
		/// </summary>
		SupplierName1,
		SupplierPhone,
		OrderStateId
	}
	public enum OrderPaymentModeColumns
	{
		OrderPaymentModeId,
		OrderId,
		PaymentModeId,
		PaymentTarget,
		Skonto,
		Show,
		Description,
		TIMESTAMP
	}
	public enum OrderPositionColumns
	{
		OrderPositionId,
		OrderId,
		LinkArticleColorSizeId,
		UpdateTime,
		HandleLacs,
		ColorId,
		ColorName,
		SizeId,
		SizeName,
		BuyingPriceTotal,
		EarlyDeliveryDate,
		LatestDeliveryDate,
		ContainsBetterment,
		WhoIsTheSupplier,
		ArticleName,
		ArticleNumber,
		ArticleDescription,
		ArticleOrderText,
		IsClosed,
		OriginalOrderedQuantity,
		CustomerToAppoint,
		ToHoldOutForCustomer,
		IsTemp,
		RelayEK,
		TIMESTAMP
	}
	public enum OrderPositionListViewColumns
	{
		OrderId,
		OrderNumber,
		OrderedAmount,
		DeliveredAmount,
		ArticleId,
		ArticleNumber,
		PrimaryReferenceTypeId,
		TargetId,
		SupplierName,
		ArticleText1,
		ArticleText2,
		ColorId,
		ColorName,
		SizeId,
		SizeName,
		Price,
		OrderDate
	}
	public enum PackingListBettermentColumns
	{
		PackingListBettermentId,
		PackingListPositionId,
		ArticleId,
		LinkArticleColorSizeId,
		SortNumber,
		ArticleNumber,
		MyArticleNumber,
		ShowBetterment,
		DateInsert,
		QuantityPriceValue,
		QuantityPackValue,
		QuantityUnitShow,
		UpdateTime,
		ColorId,
		ColorName,
		SizeId,
		SizeName,
		Quantity,
		BuyingPriceList,
		BuyingPricePosition,
		SellingPriceList,
		SellingPricePosition,
		SellingPriceDiscountValue,
		SellingPriceDiscountType,
		SupplierId,
		SupplierName,
		SupplierNameAffex,
		BettermentTime,
		MarginValue,
		/// <summary>
		/// TIMESTAMP sits in the middle here at 29, followed by SaleTaxId = 30 through RelayEK =
		/// 44. TIMESTAMP is therefore not always the last member in these enums.
		/// </summary>
		TIMESTAMP,
		SaleTaxId,
		SalePercent,
		SaleTaxIsActive,
		Relay,
		RelayComplete,
		PrintPosition,
		PrintPositionOnlyPrice,
		BettermentDetailsLinkLacsPositionId,
		DirectDispatch,
		DetailsId,
		BettermenpositionId,
		SetupCostDescription,
		SetupCostEK,
		SetupCostVK,
		RelayEK
	}
	public enum PackingListListViewColumns
	{
		PackingListId,
		PackingListNumber,
		DateInsert,
		IsClosed,
		WishDeliveryDate,
		StorageLocationId,
		StorageLocationNameBackup,
		PackerName,
		hasBeenPrinted,
		LieferscheinId,
		IndentId,
		IsCanceled
	}
	public enum PackingListPositionColumns
	{
		PackingListPositionId,
		PackingListId,
		ArticleId,
		LinkArticleColorSizeId,
		SortNumber,
		ArticleNumber,
		MyArticleNumber,
		HaveBetterment,
		HaveSubArticle,
		ShowBetterment,
		DateInsert,
		ParentArticle,
		WeightValue,
		WeightUnitId,
		WeightUnitShow,
		WeightUnitFactor,
		QuantityPriceValue,
		QuantityPackValue,
		DiscountArticle,
		UpdateTime,
		ColorId,
		ColorName,
		SizeId,
		SizeName,
		Quantity,
		Absolute,
		BuyingPriceList,
		BuyingPricePosition,
		SellingPriceList,
		SellingPricePosition,
		SellingPriceDiscountValue,
		SellingPriceDiscountType,
		SupplierId,
		SupplierName,
		SupplierNameAffex,
		MarginValue,
		/// <summary>
		/// TIMESTAMP is 36 here. IndentPositionBaseId, the last of the 57 members, is 56.
		/// </summary>
		TIMESTAMP,
		SaleTaxId,
		SalePercent,
		SaleTaxIsActive,
		Relay,
		RelayComplete,
		EarlyDeliveryDate,
		LatestDeliveryDate,
		PrintPosition,
		PrintPositionOnlyPrice,
		HandleLacs,
		DirectDispatch,
		PackingAmount,
		PackingAmountAbsolute,
		IndentPositionId,
		CustomerToAppoint,
		ToHoldOutForCustomer,
		IsTemp,
		RelayEK,
		IsProductionArticle,
		IndentPositionBaseId
	}
	public enum PositionColumns
	{
		PositionId,
		IsBase,
		/// <summary>
		/// TIMESTAMP is 2 and IsActive follows it as 3, so new members appended at the end would
		/// come after IsActive.
		/// </summary>
		TIMESTAMP,
		IsActive
	}
	public enum PositionLanguageColumns
	{
		PositionId,
		Language,
		Value,
		TIMESTAMP
	}
	public enum PositionStateColumns
	{
		PositionStateId,
		NAME,
		DBColor
	}
	/// <summary>
	/// Same five members in the same order as PredefinedTextColumns below, so values 0 to 4 line up
	/// between the two.
	/// </summary>
	public enum PreDefindTextViewColumns
	{
		PredefinedTextId,
		PredefinedTextShow,
		PredifinedTextEK,
		PredifinedTextVK,
		TIMESTAMP
	}
	public enum PredefinedTextColumns
	{
		PredefinedTextId,
		PredefinedTextShow,
		PredifinedTextEK,
		PredifinedTextVK,
		TIMESTAMP
	}
	public enum PrimaryReferenceTypeColumns
	{
		PrimaryReferenceTypeId,
		Name,
		Description
	}
	public enum PrintGroupColumns
	{
		PrintGroupId,
		Show,
		Description,
		UpdateTime,
		TIMESTAMP
	}
	public enum ProductionColumns
	{
		ProductionId,
		DateCreation,
		Quantity,
		UpdateTime,
		LinkArticleColorSizeId,
		ProductionStateId,
		ArticleColorSizeName,
		ArticleDescription,
		ArticleName,
		ProductionReasonNumber,
		ProductionReasonReservationId,
		StorageAreaId,
		StorageLocationId,
		StorageLocationName,
		CreatorId,
		TIMESTAMP
	}
	public enum ProductionOverviewColumns
	{
		ProductionId,
		DateCreation,
		Quantity,
		/// <summary>
		/// ProductionId, DateCreation and Quantity keep the values 0 to 2 they have in
		/// ProductionColumns. ProductionStateId, however, is 3 here and 5 there, because UpdateTime
		/// and LinkArticleColorSizeId are not listed here.
		/// </summary>
		ProductionStateId,
		ArticleColorSizeName,
		ArticleName,
		ProductionReasonNumber,
		StorageLocationId,
		StorageLocationName
	}
	public enum ProductionStateColumns
	{
		ProductionStateId,
		Name,
		Decription
	}
	public enum ProductionSubArticleColumns
	{
		ProductionSubArticleId,
		ProductionId,
		Absolute,
		ArticleName,
		QuantityPerPackage,
		LinkArticleColorSizeId,
		HandleLacs,
		ReservationId,
		TIMESTAMP
	}
	public enum ProjectColumns
	{
		ProjectId,
		Name,
		Notice,
		TIMESTAMP
	}
	public enum QuantityUnitColumns
	{
		QuantityUnitId,
		Show,
		UpdateTime,
		TIMESTAMP
	}
	public enum RelayFutureChangeColumns
	{
		RelayFutureChangeId,
		RelayId,
		TargetId,
		PrimaryReferenceTypeId,
		DateInsert,
		DateActivate,
		IsDeleted,
		Price,
		DBCurrencyId,
		Quantity,
		IsSellingRelay,
		AllRoundPrice,
		TIMESTAMP
	}
	public enum ReminderColumns
	{
		ReminderId,
		InsertTime,
		UpdateTime,
		ReminderTime
	}
	public enum SaleTaxColumns
	{
		SaleTaxId,
		Show,
		Percent,
		TIMESTAMP
	}
	/// <summary>
	/// Each of these members also appears in StockRotationColumns, shifted by one:
	/// StorageLocationId is 0 here and 1 there, and Description is 5 here and 6 there, since
	/// StockRotationColumns begins with StockRotationId. HandleLacs is 7 here but 10 there.
	/// </summary>
	public enum StockChangingParameter
	{
		StorageLocationId,
		StorageAreaId,
		LinkArticleColorSizeId,
		PrimaryReferenceTypeId,
		TargetId,
		Description,
		Amount,
		HandleLacs
	}
	/// <summary>
	/// A single member, so StorageAreaId is both the only defined value and default(StockColumns).
	/// </summary>
	public enum StockColumns
	{
		StorageAreaId
	}
	public enum StockPriceColumns
	{
		StockPriceId,
		LacsId,
		StockPrice,
		Date,
		IsActive,
		TIMESTAMP
	}
	public enum StockReceiptColumns
	{
		StockReceiptId,
		Quantity,
		Notice,
		DeliveryReceiptNummer,
		Date,
		ArticleId,
		CopyArticleText1,
		CopyArticleText2,
		SizeId,
		SizeNameBackup,
		ColorId,
		ColorNameBackup,
		PrimaryReferenceTypeId,
		TargetId,
		SupplierNameBackup,
		SupplierCreditNumber,
		StorageLocationId,
		StorageLocationNameBackup,
		UpdateTime,
		LinkArticleColorSizeId,
		HandleLacs,
		StockReceiptCollectionId,
		IsCanceled,
		TIMESTAMP
	}
	/// <summary>
	/// Identical to StockReceiptColumns in names and order: 24 members from StockReceiptId = 0 to
	/// TIMESTAMP = 23. A value converted between the two through its int keeps its name.
	/// </summary>
	public enum StockReceiptOverviewColumns
	{
		StockReceiptId,
		Quantity,
		Notice,
		DeliveryReceiptNummer,
		Date,
		ArticleId,
		CopyArticleText1,
		CopyArticleText2,
		SizeId,
		SizeNameBackup,
		ColorId,
		ColorNameBackup,
		PrimaryReferenceTypeId,
		TargetId,
		SupplierNameBackup,
		SupplierCreditNumber,
		StorageLocationId,
		StorageLocationNameBackup,
		UpdateTime,
		LinkArticleColorSizeId,
		HandleLacs,
		StockReceiptCollectionId,
		IsCanceled,
		TIMESTAMP
	}
	public enum StockRotationColumns
	{
		StockRotationId,
		StorageLocationId,
		StorageAreaId,
		LinkArticleColorSizeId,
		PrimaryReferenceTypeId,
		TargetId,
		Description,
		Difference,
		NewQuantity,
		UpdateTime,
		HandleLacs,
		TIMESTAMP
	}
	public enum StockTakingColumns
	{
		StockTakingId,
		Notice,
		InsertDate,
		LinkArticleColorSizeId,
		QuantityOld,
		QuantityNew,
		StorageLocationId,
		StorageAreaId
	}
	public enum StorageLocationColumns
	{
		StorageLocationId,
		Name,
		IsDefault,
		IsActiv,
		TIMESTAMP
	}
	public enum StorageLocationViewColumns
	{
		StorageLocationId,
		Name,
		/// <summary>
		/// StorageLocationId, Name and IsActiv have the same values as in StorageLocationColumns
		/// (0, 1 and 3). Value 2, however, is UpdateTime here and IsDefault there.
		/// </summary>
		UpdateTime,
		IsActiv
	}

}
