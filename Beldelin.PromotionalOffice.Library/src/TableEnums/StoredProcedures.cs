/*
 * Gives each name in the list a typed enum value, so code can pass a StoredProcedures member
 * instead of a raw string and get the exact identifier back with ToString(). No member sets a
 * value, so C# numbers them from 0 in declaration order. _ContactPerson_GetByOwner is 0,
 * CSLA_AdvancedInvoice_Insert is 5, and the last member, CSLA_CollectiveInvoice_Update, is 215,
 * which makes 216 members. A member's number therefore depends only on its position. Inserting,
 * removing or reordering a member shifts every value after it, while the names stay the same.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// There is no [Flags] attribute, so the values are consecutive integers and not bits;
    /// combining members with | gives a number with no meaning of its own.
    /// default(StoredProcedures), which is the value of any unassigned field of this type, is 0,
    /// and 0 is _ContactPerson_GetByOwner.
    /// </summary>
    public enum StoredProcedures
    {
        /// <summary>
        /// The leading underscore on this member and the next four is part of the identifier, so
        /// ToString() returns it too. These five take the values 0 to 4, and they come before the
        /// CSLA_ entries only because they are declared first.
        /// </summary>
        _ContactPerson_GetByOwner,

        /// <summary>
        /// This member (1) and _CustomerListView_ReplaceSource (2) share their names with
        /// _CustomerListView_GetPreviewForReplaceParameter and
        /// _CustomerListView_ReplaceSourceParameter, minus the Parameter suffix. Nothing in the
        /// type system links a member to its parameter enum beyond that spelling, so renaming one
        /// side leaves the other unchanged.
        /// </summary>
        _CustomerListView_GetPreviewForReplace,

        _CustomerListView_ReplaceSource,

        _Discount_GetByOwner,

        _Relay_GetByOwner,

        CSLA_AdvancedInvoice_Insert,

        CSLA_AdvancedInvoice_Update,

        CSLA_Article_CalculateBuyingRelaysOnSellingRelaysByArticleIdPercentage,

        CSLA_Article_CalculateRelaysOnByArticleIdChangeValueIsPercentageIsSellingRelay,

        CSLA_Article_CalculateSellingRelaysOnBuyingRelaysByArticleIdPercentage,

        CSLA_Article_Copy,

        CSLA_Article_Delete,

        CSLA_Article_GetDetailsByArticleId,

        CSLA_Article_GetSubArticleByArticleId,

        CSLA_Article_Insert,

        CSLA_Article_PriceToCalculate,

        CSLA_Article_Update,

        CSLA_ArticleGroup_CreateNew,

        CSLA_ArticleGroup_Update,

        CSLA_ArticleLanguage_Insert,

        CSLA_ArticleLanguage_Update,

        /// <summary>
        /// ToString() keeps the casing as written, so this member yields a lowercase "delete" while
        /// its neighbours end in "Insert" and "Update". Enum.Parse with its default case-sensitive
        /// matching accepts only this exact spelling.
        /// </summary>
        CSLA_ArticleMinimumAmount_delete,

        CSLA_ArticleMinimumAmount_Insert,

        CSLA_ArticleMinimumAmount_Update,

        CSLA_Catalog_CreateNew,

        CSLA_Catalog_Update,

        CSLA_ContactDetail_Insert,

        CSLA_ContactDetail_SimpleSave,

        CSLA_ContactPerson_GetAll,

        CSLA_ContactPerson_GetById,

        CSLA_ContactPerson_Insert,

        CSLA_ContactPerson_Update,

        CSLA_Creditlimit_Check,

        CSLA_Customer_Delete,

        CSLA_Customer_GetDetailsById,

        CSLA_Customer_Insert,

        CSLA_Customer_SetDispatchType,

        CSLA_Customer_Update,

        CSLA_CustomerUserEvent_Insert,

        CSLA_CustomerUserEvent_Update,

        CSLA_DeliveryTerm_Insert,

        CSLA_DeliveryTerm_Update,

        CSLA_Discount_Link,

        CSLA_Discount_UnLink,

        CSLA_DispatchType_Insert,

        CSLA_DispatchType_Update,

        CSLA_Duty_Insert,

        CSLA_Duty_Link,

        CSLA_Duty_UnLink,

        CSLA_Duty_Update,

        CSLA_Generalsettings_Update,

        CSLA_GetCalculatedQuantityByIndentPositionId,

        CSLA_GetLinkForBettermentRestrictionByArticleId,

        CSLA_GetLinkForBettermentRestrictionByArticleIdAndBettermendId,

        CSLA_Gutschrift_Insert,

        CSLA_Gutschrift_Update,

        CSLA_Idea_Insert,

        CSLA_Idea_Link,

        CSLA_Idea_UnLink,

        CSLA_Idea_Update,

        CSLA_Indent_Delete,

        CSLA_Indent_GetDetailsById,

        CSLA_Indent_HistorySearch,

        CSLA_Indent_Insert,

        CSLA_Indent_RefreshState,

        CSLA_Indent_SelectArticleForPosition,

        CSLA_Indent_Update,

        CSLA_IndentBetterment_Insert,

        CSLA_IndentBettermentIndentDetails_CheckAndSet,

        CSLA_IndentCategories_GetList,

        CSLA_IndentGeneralStatus_Select,

        CSLA_IndentIds_GetByOrderId,

        CSLA_IndentLinkIndentGeneralStatusUserEvent_Insert,

        CSLA_IndentLinkIndentGeneralStatusUserEvent_Update,

        CSLA_IndentPaymentMode_Insert,

        CSLA_IndentPaymentMode_Update,

        CSLA_IndentPosition_Insert,

        CSLA_IndentPositionView_GetByArticleIdColorIdSizeIdQuantityLanguageId,

        CSLA_Invoice_GetDetailsById,

        CSLA_Invoice_Insert,

        CSLA_Invoice_Update,

        CSLA_InvoiceBetterment_Insert,

        CSLA_InvoiceListView_Search,

        CSLA_InvoicePaymentMode_Insert,

        CSLA_InvoicePaymentMode_Update,

        CSLA_InvoicePosition_Insert,

        CSLA_Lieferschein_GetDetailsById,

        CSLA_Lieferschein_Insert,

        CSLA_LieferscheinBetterment_Insert,

        CSLA_LieferscheinPosition_Insert,

        CSLA_LinkArticleColorSize_DeleteForArticle,

        CSLA_LinkArticleColorSize_InsertForArticle,

        CSLA_LinkArticleColorSize_SearchArticleNumberOrEAN,

        CSLA_LinkArticleColorSize_UpdateForArticle,

        CSLA_LinkArticleSubArticle_Insert,

        CSLA_LinkArticleSubArticle_Update,

        CSLA_LinkCatalog_Delete,

        CSLA_LinkCatalog_Insert,

        CSLA_LinkCatalog_Update,

        CSLA_LinkFile,

        CSLA_LinkForBettermentRestriction_Insert,

        CSLA_LinkForBettermentRestriction_Update,

        CSLA_LinkForPositionRestriction_Insert,

        CSLA_LinkForPositionRestriction_Update,

        CSLA_LinkIndentArticleGroup_Insert,

        CSLA_LinkIndentInvoice_Insert,

        CSLA_LinkIndentPositionOrderPosition_Insert,

        CSLA_LinkLacsForAutomaticalInsert_GetByFromLacsId,

        CSLA_LinkLacsForAutomaticalInsert_Insert,

        CSLA_LinkLacsForAutomaticalInsert_Update,

        CSLA_LinkOrderOrderState_Delete,

        CSLA_LinkOrderOrderState_Insert,

        CSLA_LinkOrderOrderState_Update,

        CSLA_LinkSupplier_Insert,

        CSLA_LinkSupplier_Update,

        CSLA_LinkTenderArticleGroup_Insert,

        CSLA_MailingSign_CreateNew,

        CSLA_MailingSign_Link,

        CSLA_MailingSign_UnLink,

        CSLA_MailingSign_Update,

        CSLA_MarginCalculation_Delete,

        CSLA_MarginCalculation_GetList,

        CSLA_MarginCalculation_Insert,

        CSLA_MarginCalculation_Update,

        CSLA_Order_GetById,

        CSLA_Order_Insert,

        CSLA_Order_Search,

        CSLA_Order_Update,

        CSLA_OrderBetterment_Insert,

        CSLA_OrderBetterment_Update,

        CSLA_OrderIds_GetByIndentPositionIds,

        CSLA_OrderPaymentMode_Insert,

        CSLA_OrderPaymentMode_Update,

        CSLA_OrderPosition_Insert,

        CSLA_OrderPosition_Update,

        CSLA_OrderState_Delete,

        CSLA_OrderState_Insert,

        CSLA_OrderState_Update,

        CSLA_PackingList_CreateNew,

        CSLA_PackingList_Delete,

        CSLA_PackingList_GetByOrderId,

        CSLA_PackingList_GetDetailsById,

        CSLA_PackingList_Update,

        CSLA_PackingListBetterment_Insert,

        CSLA_PackingListListView_Search,

        CSLA_PackingListPosition_CreateNew,

        CSLA_PackingListPosition_Update,

        CSLA_PaymentMode_CreateNew,

        CSLA_PaymentMode_Update,

        CSLA_Position_Delete,

        CSLA_Position_GetList,

        CSLA_Position_Insert,

        CSLA_PositionLanguage_Insert,

        CSLA_PositionLanguage_Update,

        CSLA_PredefindText_Insert,

        CSLA_PredefindText_Update,

        CSLA_PrintGroup_CreateNew,

        CSLA_PrintGroup_Update,

        /// <summary>
        /// This member sits between CSLA_PrintGroup_Update (157) and CSLA_QuantityUnit_Insert
        /// (159), not where its name would fall among its neighbours, so it holds 158. Moving it
        /// would renumber every member between its old and new places.
        /// </summary>
        CSLA_BeldelinFileSystem_Copy,

        CSLA_QuantityUnit_Insert,

        CSLA_QuantityUnit_Update,

        CSLA_Relay_Insert,

        CSLA_Relay_Update,

        CSLA_RelayFutureChange_GetByOwner,

        CSLA_RelayFutureChange_Insert,

        CSLA_RelayFutureChange_Update,

        CSLA_Reminder_Delete,

        CSLA_Reminder_GetByOwner,

        CSLA_Reminder_Insert,

        CSLA_Reminder_Update,

        CSLA_SaleTax_Insert,

        CSLA_SaleTax_Link,

        CSLA_SaleTax_UnLink,

        CSLA_SaleTax_Update,

        CSLA_Stock_GetStockLocationsForArticleOrCreateNew,

        CSLA_StockPrice_Insert,

        CSLA_StockReceipt_BookByLinkArticleColorSizeId,

        CSLA_StockReceipt_GetDetailsById,

        CSLA_StockReceiptCollection_Insert,

        CSLA_StorageArea_Insert,

        CSLA_StorageAreaPackingListPosition_Delete,

        CSLA_StorageAreaPackingListPosition_Insert,

        CSLA_StorageAreaPackingListPosition_Update,

        CSLA_StorageAreaToUnblock,

        CSLA_SubArticle_Delete,

        CSLA_Supplier_GetDetailsById,

        CSLA_Supplier_Insert,

        CSLA_Supplier_SetDispatchType,

        CSLA_Supplier_Update,

        CSLA_Tender_GetDetailsById,

        CSLA_Tender_Insert,

        CSLA_Tender_SelectArticleForPosition,

        CSLA_Tender_Update,

        CSLA_TenderBetterment_Insert,

        CSLA_TenderBettermentTenderDetails_CheckAndSet,

        CSLA_TenderCategories_GetList,

        CSLA_TenderGeneralStatus_Select,

        CSLA_TenderLinkTenderGeneralStatusUserEvent_Insert,

        CSLA_TenderLinkTenderGeneralStatusUserEvent_Update,

        CSLA_TenderPaymentMode_Insert,

        CSLA_TenderPaymentMode_Update,

        CSLA_TenderPosition_Insert,

        CSLA_TenderPositionView_GetByArticleIdColorIdSizeIdQuantityLanguageId,

        CSLA_TenderPositionView_GetByArticleIdLanguageId,

        CSLA_TenderToChangeIndent_Insert,

        /// <summary>
        /// This name and the next one end in a lowercase "update", like the "delete" member above.
        /// ToString() and case-sensitive Enum.Parse both keep that casing as written.
        /// </summary>
        CSLA_UpdateIndentIds_update,

        CSLA_UpdateIndentPositionIds_update,

        CSLA_WeightUnit_Insert,

        CSLA_WeightUnit_Update,

        /// <summary>
        /// From here on, members follow CSLA_WeightUnit_Update (208) and are not placed by name.
        /// StockChanging is 209 and has no CSLA_ prefix, and the remaining six run up to 215.
        /// Appending at the end, as these members are, is the only placement that keeps every
        /// existing value unchanged.
        /// </summary>
        StockChanging,

        CSLA_TenderAssignedCustomEvent_GetListByOwner,

        CSLA_IndentAssignedCustomEvent_GetListByOwner,

        CSLA_PaymentMode_Delete,

        CSLA_PaymentMode_GetList,

        CSLA_CollectiveInvoice_Insert,

        CSLA_CollectiveInvoice_Update,
    }
}
