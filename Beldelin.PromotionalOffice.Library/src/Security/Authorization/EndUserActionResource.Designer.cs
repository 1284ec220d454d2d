namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EndUserActionResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EndUserActionResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Beldelin.PromotionalOffice.Library.Security.Authorization.EndUserActionResource", typeof(EndUserActionResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ActivateProductAction {
            get {
                return ResourceManager.GetString("ActivateProductAction", resourceCulture);
            }
        }
        
        public static string BookPaymentAction {
            get {
                return ResourceManager.GetString("BookPaymentAction", resourceCulture);
            }
        }
        
        public static string BookStockReceiptAction {
            get {
                return ResourceManager.GetString("BookStockReceiptAction", resourceCulture);
            }
        }
        
        public static string CancelCreditNote {
            get {
                return ResourceManager.GetString("CancelCreditNote", resourceCulture);
            }
        }
        
        public static string CancelDeliveryNoteAction {
            get {
                return ResourceManager.GetString("CancelDeliveryNoteAction", resourceCulture);
            }
        }
        
        public static string CancelInvoiceAction {
            get {
                return ResourceManager.GetString("CancelInvoiceAction", resourceCulture);
            }
        }
        
        public static string CancelOrderAction {
            get {
                return ResourceManager.GetString("CancelOrderAction", resourceCulture);
            }
        }
        
        public static string CancelPackingListAction {
            get {
                return ResourceManager.GetString("CancelPackingListAction", resourceCulture);
            }
        }
        
        public static string CanCopyContentOfSearchBaseControl {
            get {
                return ResourceManager.GetString("CanCopyContentOfSearchBaseControl", resourceCulture);
            }
        }
        
        public static string CanSummarizeInSearchBaseControl {
            get {
                return ResourceManager.GetString("CanSummarizeInSearchBaseControl", resourceCulture);
            }
        }
        
        public static string ChangeIndentStatusAction {
            get {
                return ResourceManager.GetString("ChangeIndentStatusAction", resourceCulture);
            }
        }
        
        public static string ChangeInvoiceDateAction {
            get {
                return ResourceManager.GetString("ChangeInvoiceDateAction", resourceCulture);
            }
        }
        
        public static string ChangeInvoiceNoticeAction {
            get {
                return ResourceManager.GetString("ChangeInvoiceNoticeAction", resourceCulture);
            }
        }
        
        public static string ChangeOrderStateAction {
            get {
                return ResourceManager.GetString("ChangeOrderStateAction", resourceCulture);
            }
        }
        
        public static string ChangeProductLinksAction {
            get {
                return ResourceManager.GetString("ChangeProductLinksAction", resourceCulture);
            }
        }
        
        public static string ChangeProductPriceAction {
            get {
                return ResourceManager.GetString("ChangeProductPriceAction", resourceCulture);
            }
        }
        
        public static string ChangeProductRestrictionsAction {
            get {
                return ResourceManager.GetString("ChangeProductRestrictionsAction", resourceCulture);
            }
        }
        
        public static string ChangeTenderStatusAction {
            get {
                return ResourceManager.GetString("ChangeTenderStatusAction", resourceCulture);
            }
        }
        
        public static string ChangeTenderValidUpToDateAction {
            get {
                return ResourceManager.GetString("ChangeTenderValidUpToDateAction", resourceCulture);
            }
        }
        
        public static string CloseIndentAction {
            get {
                return ResourceManager.GetString("CloseIndentAction", resourceCulture);
            }
        }
        
        public static string CloseOrderAction {
            get {
                return ResourceManager.GetString("CloseOrderAction", resourceCulture);
            }
        }
        
        public static string CloseTenderAction {
            get {
                return ResourceManager.GetString("CloseTenderAction", resourceCulture);
            }
        }
        
        public static string CombineIndentsAction {
            get {
                return ResourceManager.GetString("CombineIndentsAction", resourceCulture);
            }
        }
        
        public static string CombineTendersAction {
            get {
                return ResourceManager.GetString("CombineTendersAction", resourceCulture);
            }
        }
        
        public static string ConvertCustomerToSupplierAction {
            get {
                return ResourceManager.GetString("ConvertCustomerToSupplierAction", resourceCulture);
            }
        }
        
        public static string ConvertExpiredTenderAction {
            get {
                return ResourceManager.GetString("ConvertExpiredTenderAction", resourceCulture);
            }
        }
        
        public static string ConvertIndentToTenderAction {
            get {
                return ResourceManager.GetString("ConvertIndentToTenderAction", resourceCulture);
            }
        }
        
        public static string ConvertSupplierToCustomerAction {
            get {
                return ResourceManager.GetString("ConvertSupplierToCustomerAction", resourceCulture);
            }
        }
        
        public static string ConvertTenderToIndentAction {
            get {
                return ResourceManager.GetString("ConvertTenderToIndentAction", resourceCulture);
            }
        }
        
        public static string CopyCustomerAction {
            get {
                return ResourceManager.GetString("CopyCustomerAction", resourceCulture);
            }
        }
        
        public static string CopyOrderAction {
            get {
                return ResourceManager.GetString("CopyOrderAction", resourceCulture);
            }
        }
        
        public static string CopyProductAction {
            get {
                return ResourceManager.GetString("CopyProductAction", resourceCulture);
            }
        }
        
        public static string CopySupplierAction {
            get {
                return ResourceManager.GetString("CopySupplierAction", resourceCulture);
            }
        }
        
        public static string CopyTenderAction {
            get {
                return ResourceManager.GetString("CopyTenderAction", resourceCulture);
            }
        }
        
        public static string CreateAdvancedInvoiceAction {
            get {
                return ResourceManager.GetString("CreateAdvancedInvoiceAction", resourceCulture);
            }
        }
        
        public static string CreateCreditNoteAction {
            get {
                return ResourceManager.GetString("CreateCreditNoteAction", resourceCulture);
            }
        }
        
        public static string CreateCustomerAction {
            get {
                return ResourceManager.GetString("CreateCustomerAction", resourceCulture);
            }
        }
        
        public static string CreateDeliveryNoteAction {
            get {
                return ResourceManager.GetString("CreateDeliveryNoteAction", resourceCulture);
            }
        }
        
        public static string CreateIndentAction {
            get {
                return ResourceManager.GetString("CreateIndentAction", resourceCulture);
            }
        }
        
        public static string CreateInvoiceAction {
            get {
                return ResourceManager.GetString("CreateInvoiceAction", resourceCulture);
            }
        }
        
        public static string CreateOrderAction {
            get {
                return ResourceManager.GetString("CreateOrderAction", resourceCulture);
            }
        }
        
        public static string CreateProductAction {
            get {
                return ResourceManager.GetString("CreateProductAction", resourceCulture);
            }
        }
        
        public static string CreateStockPurchaseOrderAction {
            get {
                return ResourceManager.GetString("CreateStockPurchaseOrderAction", resourceCulture);
            }
        }
        
        public static string CreateStockReceipt {
            get {
                return ResourceManager.GetString("CreateStockReceipt", resourceCulture);
            }
        }
        
        public static string CreateSupplierAction {
            get {
                return ResourceManager.GetString("CreateSupplierAction", resourceCulture);
            }
        }
        
        public static string CreateTenderAction {
            get {
                return ResourceManager.GetString("CreateTenderAction", resourceCulture);
            }
        }
        
        public static string CreateWordTemplateAction {
            get {
                return ResourceManager.GetString("CreateWordTemplateAction", resourceCulture);
            }
        }
        
        public static string DeactivateProductAction {
            get {
                return ResourceManager.GetString("DeactivateProductAction", resourceCulture);
            }
        }
        
        public static string DeleteCustomerAction {
            get {
                return ResourceManager.GetString("DeleteCustomerAction", resourceCulture);
            }
        }
        
        public static string DeleteIndentAction {
            get {
                return ResourceManager.GetString("DeleteIndentAction", resourceCulture);
            }
        }
        
        public static string DeleteProductAction {
            get {
                return ResourceManager.GetString("DeleteProductAction", resourceCulture);
            }
        }
        
        public static string DeleteSupplierAction {
            get {
                return ResourceManager.GetString("DeleteSupplierAction", resourceCulture);
            }
        }
        
        public static string DeleteTenderAction {
            get {
                return ResourceManager.GetString("DeleteTenderAction", resourceCulture);
            }
        }
        
        public static string DeliveryIndentAction {
            get {
                return ResourceManager.GetString("DeliveryIndentAction", resourceCulture);
            }
        }
        
        public static string DisconnectOrderFromIndentAction {
            get {
                return ResourceManager.GetString("DisconnectOrderFromIndentAction", resourceCulture);
            }
        }
        
        public static string DoFastBookingAction {
            get {
                return ResourceManager.GetString("DoFastBookingAction", resourceCulture);
            }
        }
        
        public static string EditArticleAutoAddSettingAction {
            get {
                return ResourceManager.GetString("EditArticleAutoAddSettingAction", resourceCulture);
            }
        }
        
        public static string EditAssignedCustomerEventsAction {
            get {
                return ResourceManager.GetString("EditAssignedCustomerEventsAction", resourceCulture);
            }
        }
        
        public static string EditAutomaticDeliveryConditionsAction {
            get {
                return ResourceManager.GetString("EditAutomaticDeliveryConditionsAction", resourceCulture);
            }
        }
        
        public static string EditBettermentAction {
            get {
                return ResourceManager.GetString("EditBettermentAction", resourceCulture);
            }
        }
        
        public static string EditCustomerAction {
            get {
                return ResourceManager.GetString("EditCustomerAction", resourceCulture);
            }
        }
        
        public static string EditCustomerEventsAction {
            get {
                return ResourceManager.GetString("EditCustomerEventsAction", resourceCulture);
            }
        }
        
        public static string EditCustomerSpecialPriceAction {
            get {
                return ResourceManager.GetString("EditCustomerSpecialPriceAction", resourceCulture);
            }
        }
        
        public static string EditDeliveryNoteAction {
            get {
                return ResourceManager.GetString("EditDeliveryNoteAction", resourceCulture);
            }
        }
        
        public static string EditDeliveryTermsAction {
            get {
                return ResourceManager.GetString("EditDeliveryTermsAction", resourceCulture);
            }
        }
        
        public static string EditDepositManualUnblocked {
            get {
                return ResourceManager.GetString("EditDepositManualUnblocked", resourceCulture);
            }
        }
        
        public static string EditDispatchTypesAction {
            get {
                return ResourceManager.GetString("EditDispatchTypesAction", resourceCulture);
            }
        }
        
        public static string EditExtendedSettingsAction {
            get {
                return ResourceManager.GetString("EditExtendedSettingsAction", resourceCulture);
            }
        }
        
        public static string EditExternalFileViewerSettingsAction {
            get {
                return ResourceManager.GetString("EditExternalFileViewerSettingsAction", resourceCulture);
            }
        }
        
        public static string EditIndentAction {
            get {
                return ResourceManager.GetString("EditIndentAction", resourceCulture);
            }
        }
        
        public static string EditIndentAssignedCustomerEventAction {
            get {
                return ResourceManager.GetString("EditIndentAssignedCustomerEventAction", resourceCulture);
            }
        }
        
        public static string EditIndentCategories {
            get {
                return ResourceManager.GetString("EditIndentCategories", resourceCulture);
            }
        }
        
        public static string EditIndentPositionStateCustomerDefinedFieldSettingsAction {
            get {
                return ResourceManager.GetString("EditIndentPositionStateCustomerDefinedFieldSettingsAction", resourceCulture);
            }
        }
        
        public static string EditIndentReservationAction {
            get {
                return ResourceManager.GetString("EditIndentReservationAction", resourceCulture);
            }
        }
        
        public static string EditIndentUserEvents {
            get {
                return ResourceManager.GetString("EditIndentUserEvents", resourceCulture);
            }
        }
        
        public static string EditNewsAction {
            get {
                return ResourceManager.GetString("EditNewsAction", resourceCulture);
            }
        }
        
        public static string EditPaymentModesAction {
            get {
                return ResourceManager.GetString("EditPaymentModesAction", resourceCulture);
            }
        }
        
        public static string EditProductAction {
            get {
                return ResourceManager.GetString("EditProductAction", resourceCulture);
            }
        }
        
        public static string EditReminderSettingsAction {
            get {
                return ResourceManager.GetString("EditReminderSettingsAction", resourceCulture);
            }
        }
        
        public static string EditReportAction {
            get {
                return ResourceManager.GetString("EditReportAction", resourceCulture);
            }
        }
        
        public static string EditStockManagmentAction {
            get {
                return ResourceManager.GetString("EditStockManagmentAction", resourceCulture);
            }
        }
        
        public static string EditSupplierAction {
            get {
                return ResourceManager.GetString("EditSupplierAction", resourceCulture);
            }
        }
        
        public static string EditSupplierWebshopActions {
            get {
                return ResourceManager.GetString("EditSupplierWebshopActions", resourceCulture);
            }
        }
        
        public static string EditTenderAction {
            get {
                return ResourceManager.GetString("EditTenderAction", resourceCulture);
            }
        }
        
        public static string EditTenderAssignedCustomerEventAction {
            get {
                return ResourceManager.GetString("EditTenderAssignedCustomerEventAction", resourceCulture);
            }
        }
        
        public static string EditTenderCategoryAction {
            get {
                return ResourceManager.GetString("EditTenderCategoryAction", resourceCulture);
            }
        }
        
        public static string EditTenderEventAction {
            get {
                return ResourceManager.GetString("EditTenderEventAction", resourceCulture);
            }
        }
        
        public static string EditTextBlocksAction {
            get {
                return ResourceManager.GetString("EditTextBlocksAction", resourceCulture);
            }
        }
        
        public static string EditTwinFieldSettingsAction {
            get {
                return ResourceManager.GetString("EditTwinFieldSettingsAction", resourceCulture);
            }
        }
        
        public static string EditVLogSettingsAction {
            get {
                return ResourceManager.GetString("EditVLogSettingsAction", resourceCulture);
            }
        }
        
        public static string EditWebshopProductGroupMappingAction {
            get {
                return ResourceManager.GetString("EditWebshopProductGroupMappingAction", resourceCulture);
            }
        }
        
        public static string EditWebshopsAction {
            get {
                return ResourceManager.GetString("EditWebshopsAction", resourceCulture);
            }
        }
        
        public static string ExportCreditNoteToTwinfieldAction {
            get {
                return ResourceManager.GetString("ExportCreditNoteToTwinfieldAction", resourceCulture);
            }
        }
        
        public static string ExportCustomerAction {
            get {
                return ResourceManager.GetString("ExportCustomerAction", resourceCulture);
            }
        }
        
        public static string ExportCustomerViaXsltAction {
            get {
                return ResourceManager.GetString("ExportCustomerViaXsltAction", resourceCulture);
            }
        }
        
        public static string ExportCustomizingAction {
            get {
                return ResourceManager.GetString("ExportCustomizingAction", resourceCulture);
            }
        }
        
        public static string ExportInvoiceAction {
            get {
                return ResourceManager.GetString("ExportInvoiceAction", resourceCulture);
            }
        }
        
        public static string ExportInvoiceActionToTwinfield {
            get {
                return ResourceManager.GetString("ExportInvoiceActionToTwinfield", resourceCulture);
            }
        }
        
        public static string ExportProductToWebshopAction {
            get {
                return ResourceManager.GetString("ExportProductToWebshopAction", resourceCulture);
            }
        }
        
        public static string ExportTenderToXmlAction {
            get {
                return ResourceManager.GetString("ExportTenderToXmlAction", resourceCulture);
            }
        }
        
        public static string ExportToVLogAction {
            get {
                return ResourceManager.GetString("ExportToVLogAction", resourceCulture);
            }
        }
        
        public static string ImportContactPersonAction {
            get {
                return ResourceManager.GetString("ImportContactPersonAction", resourceCulture);
            }
        }
        
        public static string ImportCustomerAction {
            get {
                return ResourceManager.GetString("ImportCustomerAction", resourceCulture);
            }
        }
        
        public static string ImportCustomizingAction {
            get {
                return ResourceManager.GetString("ImportCustomizingAction", resourceCulture);
            }
        }
        
        public static string ImportFromVLogAction {
            get {
                return ResourceManager.GetString("ImportFromVLogAction", resourceCulture);
            }
        }
        
        public static string ImportIndentAction {
            get {
                return ResourceManager.GetString("ImportIndentAction", resourceCulture);
            }
        }
        
        public static string ImportPaymentAction {
            get {
                return ResourceManager.GetString("ImportPaymentAction", resourceCulture);
            }
        }
        
        public static string ImportProductAction {
            get {
                return ResourceManager.GetString("ImportProductAction", resourceCulture);
            }
        }
        
        public static string ImportSupplierAction {
            get {
                return ResourceManager.GetString("ImportSupplierAction", resourceCulture);
            }
        }
        
        public static string ImportTenderAction {
            get {
                return ResourceManager.GetString("ImportTenderAction", resourceCulture);
            }
        }
        
        public static string IndentXmlExportAction {
            get {
                return ResourceManager.GetString("IndentXmlExportAction", resourceCulture);
            }
        }
        
        public static string LoadExternProgrammsAction {
            get {
                return ResourceManager.GetString("LoadExternProgrammsAction", resourceCulture);
            }
        }
        
        public static string ManageOrderStatesAction {
            get {
                return ResourceManager.GetString("ManageOrderStatesAction", resourceCulture);
            }
        }
        
        public static string MoveArticleToOtherAreaAction {
            get {
                return ResourceManager.GetString("MoveArticleToOtherAreaAction", resourceCulture);
            }
        }
        
        public static string OnlineStockRequestAction {
            get {
                return ResourceManager.GetString("OnlineStockRequestAction", resourceCulture);
            }
        }
        
        public static string OverrideMarginThreshold {
            get {
                return ResourceManager.GetString("OverrideMarginThreshold", resourceCulture);
            }
        }
        
        public static string PreFinalCalculationAction {
            get {
                return ResourceManager.GetString("PreFinalCalculationAction", resourceCulture);
            }
        }
        
        public static string PrintArticleListAction {
            get {
                return ResourceManager.GetString("PrintArticleListAction", resourceCulture);
            }
        }
        
        public static string PrintCreditNoteAction {
            get {
                return ResourceManager.GetString("PrintCreditNoteAction", resourceCulture);
            }
        }
        
        public static string PrintCustomerListAction {
            get {
                return ResourceManager.GetString("PrintCustomerListAction", resourceCulture);
            }
        }
        
        public static string PrintDeliveryNoteAction {
            get {
                return ResourceManager.GetString("PrintDeliveryNoteAction", resourceCulture);
            }
        }
        
        public static string PrintIndentAction {
            get {
                return ResourceManager.GetString("PrintIndentAction", resourceCulture);
            }
        }
        
        public static string PrintIndentCustomerOverview {
            get {
                return ResourceManager.GetString("PrintIndentCustomerOverview", resourceCulture);
            }
        }
        
        public static string PrintIndentListAction {
            get {
                return ResourceManager.GetString("PrintIndentListAction", resourceCulture);
            }
        }
        
        public static string PrintInvoiceAction {
            get {
                return ResourceManager.GetString("PrintInvoiceAction", resourceCulture);
            }
        }
        
        public static string PrintInvoiceListAction {
            get {
                return ResourceManager.GetString("PrintInvoiceListAction", resourceCulture);
            }
        }
        
        public static string PrintInvoiceReminderAction {
            get {
                return ResourceManager.GetString("PrintInvoiceReminderAction", resourceCulture);
            }
        }
        
        public static string PrintProformaDeliveryNoteAction {
            get {
                return ResourceManager.GetString("PrintProformaDeliveryNoteAction", resourceCulture);
            }
        }
        
        public static string PrintPurchaseOrderAction {
            get {
                return ResourceManager.GetString("PrintPurchaseOrderAction", resourceCulture);
            }
        }
        
        public static string PrintSupplierListAction {
            get {
                return ResourceManager.GetString("PrintSupplierListAction", resourceCulture);
            }
        }
        
        public static string PrintTenderAction {
            get {
                return ResourceManager.GetString("PrintTenderAction", resourceCulture);
            }
        }
        
        public static string PrintTenderListAction {
            get {
                return ResourceManager.GetString("PrintTenderListAction", resourceCulture);
            }
        }
        
        public static string ProductQuickCalculation {
            get {
                return ResourceManager.GetString("ProductQuickCalculation", resourceCulture);
            }
        }
        
        public static string PromotionalContentProductImportAction {
            get {
                return ResourceManager.GetString("PromotionalContentProductImportAction", resourceCulture);
            }
        }
        
        public static string ReplaceCustomerAction {
            get {
                return ResourceManager.GetString("ReplaceCustomerAction", resourceCulture);
            }
        }
        
        public static string ReserverStorageAreaAction {
            get {
                return ResourceManager.GetString("ReserverStorageAreaAction", resourceCulture);
            }
        }
        
        public static string ResetCustomizingAction {
            get {
                return ResourceManager.GetString("ResetCustomizingAction", resourceCulture);
            }
        }
        
        public static string ResetPaymentAction {
            get {
                return ResourceManager.GetString("ResetPaymentAction", resourceCulture);
            }
        }
        
        public static string RestoreLayoutAction {
            get {
                return ResourceManager.GetString("RestoreLayoutAction", resourceCulture);
            }
        }
        
        public static string SendSamplesAction {
            get {
                return ResourceManager.GetString("SendSamplesAction", resourceCulture);
            }
        }
        
        public static string SetupReportPackAction {
            get {
                return ResourceManager.GetString("SetupReportPackAction", resourceCulture);
            }
        }
        
        public static string ShowAgendaAction {
            get {
                return ResourceManager.GetString("ShowAgendaAction", resourceCulture);
            }
        }
        
        public static string ShowArticleInfoDialogAction {
            get {
                return ResourceManager.GetString("ShowArticleInfoDialogAction", resourceCulture);
            }
        }
        
        public static string ShowArticleOverviewAction {
            get {
                return ResourceManager.GetString("ShowArticleOverviewAction", resourceCulture);
            }
        }
        
        public static string ShowCancelOverview {
            get {
                return ResourceManager.GetString("ShowCancelOverview", resourceCulture);
            }
        }
        
        public static string ShowCdhDatabaseViewerAction {
            get {
                return ResourceManager.GetString("ShowCdhDatabaseViewerAction", resourceCulture);
            }
        }
        
        public static string ShowCreditNotesAction {
            get {
                return ResourceManager.GetString("ShowCreditNotesAction", resourceCulture);
            }
        }
        
        public static string ShowCustomerEventsAction {
            get {
                return ResourceManager.GetString("ShowCustomerEventsAction", resourceCulture);
            }
        }
        
        public static string ShowCustomerNoticesAction {
            get {
                return ResourceManager.GetString("ShowCustomerNoticesAction", resourceCulture);
            }
        }
        
        public static string ShowCustomerUserEventsHistoryAction {
            get {
                return ResourceManager.GetString("ShowCustomerUserEventsHistoryAction", resourceCulture);
            }
        }
        
        public static string ShowDeliveryNotesAction {
            get {
                return ResourceManager.GetString("ShowDeliveryNotesAction", resourceCulture);
            }
        }
        
        public static string ShowIndentHistoryAction {
            get {
                return ResourceManager.GetString("ShowIndentHistoryAction", resourceCulture);
            }
        }
        
        public static string ShowIndentNoticesAction {
            get {
                return ResourceManager.GetString("ShowIndentNoticesAction", resourceCulture);
            }
        }
        
        public static string ShowIndentOverviewAction {
            get {
                return ResourceManager.GetString("ShowIndentOverviewAction", resourceCulture);
            }
        }
        
        public static string ShowIndentPositionStatesAction {
            get {
                return ResourceManager.GetString("ShowIndentPositionStatesAction", resourceCulture);
            }
        }
        
        public static string ShowIndentPositionStatusDialogAction {
            get {
                return ResourceManager.GetString("ShowIndentPositionStatusDialogAction", resourceCulture);
            }
        }
        
        public static string ShowIndentStateOverview {
            get {
                return ResourceManager.GetString("ShowIndentStateOverview", resourceCulture);
            }
        }
        
        public static string ShowInvoicesActions {
            get {
                return ResourceManager.GetString("ShowInvoicesActions", resourceCulture);
            }
        }
        
        public static string ShowLastContactDataForCustomerAction {
            get {
                return ResourceManager.GetString("ShowLastContactDataForCustomerAction", resourceCulture);
            }
        }
        
        public static string ShowOrderRecommendationsAction {
            get {
                return ResourceManager.GetString("ShowOrderRecommendationsAction", resourceCulture);
            }
        }
        
        public static string ShowPackingListAction {
            get {
                return ResourceManager.GetString("ShowPackingListAction", resourceCulture);
            }
        }
        
        public static string ShowProductionPlanningAction {
            get {
                return ResourceManager.GetString("ShowProductionPlanningAction", resourceCulture);
            }
        }
        
        public static string ShowPurchaseOrderOverviewAction {
            get {
                return ResourceManager.GetString("ShowPurchaseOrderOverviewAction", resourceCulture);
            }
        }
        
        public static string ShowStatisticsAction {
            get {
                return ResourceManager.GetString("ShowStatisticsAction", resourceCulture);
            }
        }
        
        public static string ShowStockAction {
            get {
                return ResourceManager.GetString("ShowStockAction", resourceCulture);
            }
        }
        
        public static string ShowStockReceiptOverviewAction {
            get {
                return ResourceManager.GetString("ShowStockReceiptOverviewAction", resourceCulture);
            }
        }
        
        public static string ShowStockReceiptsAction {
            get {
                return ResourceManager.GetString("ShowStockReceiptsAction", resourceCulture);
            }
        }
        
        public static string ShowTenderHistoryAction {
            get {
                return ResourceManager.GetString("ShowTenderHistoryAction", resourceCulture);
            }
        }
        
        public static string ShowTenderNoticesAction {
            get {
                return ResourceManager.GetString("ShowTenderNoticesAction", resourceCulture);
            }
        }
        
        public static string ShowTenderOverviewAction {
            get {
                return ResourceManager.GetString("ShowTenderOverviewAction", resourceCulture);
            }
        }
        
        public static string StartFileManagerAction {
            get {
                return ResourceManager.GetString("StartFileManagerAction", resourceCulture);
            }
        }
        
        public static string StockTakingAction {
            get {
                return ResourceManager.GetString("StockTakingAction", resourceCulture);
            }
        }
        
        public static string SynchronizePaymentWithTwinfieldAction {
            get {
                return ResourceManager.GetString("SynchronizePaymentWithTwinfieldAction", resourceCulture);
            }
        }
        
        public static string UnblockManyStorageAreasAction {
            get {
                return ResourceManager.GetString("UnblockManyStorageAreasAction", resourceCulture);
            }
        }
        
        public static string UnblockSingleStorageAreaAction {
            get {
                return ResourceManager.GetString("UnblockSingleStorageAreaAction", resourceCulture);
            }
        }
        
        public static string UseBackOfficeAction {
            get {
                return ResourceManager.GetString("UseBackOfficeAction", resourceCulture);
            }
        }
        
        public static string UseExternalFileViewerAction {
            get {
                return ResourceManager.GetString("UseExternalFileViewerAction", resourceCulture);
            }
        }
        
        public static string UserAdministrationAction {
            get {
                return ResourceManager.GetString("UserAdministrationAction", resourceCulture);
            }
        }
        
        public static string WriteCustomerLetterAction {
            get {
                return ResourceManager.GetString("WriteCustomerLetterAction", resourceCulture);
            }
        }
        
        public static string WriteSupplierLetterAction {
            get {
                return ResourceManager.GetString("WriteSupplierLetterAction", resourceCulture);
            }
        }
    }
}
