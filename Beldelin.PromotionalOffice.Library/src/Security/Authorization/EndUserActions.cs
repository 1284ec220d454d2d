/*
 * Loads the end-user actions stored in the EndUserAction table into a read-only list of integer
 * ids and names, and also holds a fixed Guid for each individual action. Three static factory
 * methods hand a SingleCriteria to the CSLA data portal, and the criteria's type decides which
 * private DataPortal_Fetch runs. A bool criteria reads every action and, when true, passes each
 * name through a resource lookup. An int criteria reads only the actions linked to one role. Each
 * fetch unlocks the list, adds one name/value pair per row, and then locks it again.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.Resources;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
	/// <summary>
	/// Serializable so the data portal can carry the finished list between client and server; the
	/// resource manager field is left out of that copy.
	/// </summary>
	[Serializable]
	public class EndUserActions : NameValueListBase<int, string>
	{
		#region Ids

		/// <summary>
		/// Each action also has a fixed Guid, but the fetch methods below key their entries by the
		/// integer EndUserActionId column, so these Guids never appear in the list itself. The Guid
		/// constructor accepts both braced and unbraced strings and yields the same value either
		/// way, so the mixed formats in this region are equivalent.
		/// </summary>
		public static readonly Guid ConvertCustomerToSupplierActionId = new Guid("0AE57DA0-8308-426C-8CE2-296FF4521AE8");
		public static readonly Guid CreateCustomerActionId = new Guid("98962BF1-5BF5-489B-8608-76780548704D");
		public static Guid DeleteCustomerActionId = new Guid("{F7855786-0AFD-4383-8EB7-D252490710B9}");
		public static Guid DesignReportActionId = new Guid("4C37181F-F5F0-44A6-8104-493041F48DC5");
		public static Guid UserAdministrationActionId = new Guid("6BFE0A3D-21B5-440E-91AC-066206F453CE");
		public static Guid ReplaceCustomerActionId = new Guid("{ABC0BDFD-EB7C-438E-AAB7-144C14C4AAAE}");
		public static Guid ImportProductActionId = new Guid("{C5558936-3D37-40E9-A89F-93B870EB1D10}");
		public static Guid ImportCustomerActionId = new Guid("{DD2DB628-2E61-4F15-A51D-441C9C19CEB8}");
		public static Guid ImportSupplierActionId = new Guid("{C5FECBA0-9766-4519-A868-15AF0958CD9D}");
		public static Guid StartFileManagerActionId = new Guid("{135D4D88-9D48-4F3E-B341-E943E8ED990A}");
		public static Guid EditNewsActionId = new Guid("{FD090848-81D6-4242-8102-BB20923FA8F2}");
		public static Guid EditIndentPositionStateCustomerDefinedFieldSettingsActionId = new Guid("{58DD3544-0169-4ADB-B1B4-B8423A503CD3}");
		public static Guid EditExtendedSettingsActionId = new Guid("{3418C55C-375C-458D-ABDA-C7F1BF1CFBC1}");
		public static Guid ShowStatisticsActionId = new Guid("E6B6F94F-4563-4FBC-BA6A-905C76F50334");
		public static Guid EditTextBlocksActionId = new Guid("{BCDA0FC2-4077-4CB9-A9B1-1C1DE696CC5A}");
		public static Guid CreateWordTemplateActionId = new Guid("{72380DEE-6886-4E60-9DD3-10ADAA05E968}");
		public static Guid ExportCustomizingActionId = new Guid("{F93D1A70-F53B-46D5-93DA-4B19F1AD74F2}");
		public static Guid ResetCustomizingActionId = new Guid("{33AD7489-23BB-488B-96A4-267DB26582EA}");
		public static Guid EditWebshopProductGroupMappingActionId = new Guid("{48E85BDC-6CC5-4FEC-920B-B2731FFBC64C}");
		public static Guid EditWebshopsActionId = new Guid("83EE46F7-7B3A-4625-94A6-A86691DD5216");
		public static Guid EditVLogSettingsActionId = new Guid("{454F2283-8AB4-4239-BB5C-BFA7AE98ED34}");
		public static Guid SetupReportPackActionId = new Guid("{C55D5DCA-678D-4592-910F-E651798BDBB9}");
		public static Guid EditTwinFieldSettingsActionId = new Guid("{475D32DD-625D-487F-AA12-07C5F7491453}");
		public static Guid UseBackOfficeActionId = new Guid("{FC67AC2B-57AD-46BF-B847-6495B007F1E4}");
		public static Guid CreateInvoiceActionId = new Guid("{FBCCBB25-A25B-419F-9F21-87918AED1BF0}");
        public static Guid CloseTenderActionId = new Guid("2BE7A461-BFE0-4278-8D5D-C357DE93B41B");
        public static Guid ConvertTenderToIndentActionId = new Guid("{746AC588-6B3D-4F38-825E-7E68B16944A2}");
        public static Guid CreateTenderActionId = new Guid("5F1B7B10-3672-4D19-80B7-2CE02C6CFC97");
        public static Guid EditCustomerActionId = new Guid("D6B81430-8F78-4FEE-BAA1-D24886011229");
        public static Guid EditArticleActionId = new Guid("35E3B346-7D79-4394-A0BC-F305F4E9A288");
        public static Guid ExportProductToWebshopActionId = new Guid("{B5485EFA-12CD-4440-8F68-F4A772734A2D}");
        public static Guid ExportCreditNoteToTwinfieldActionId = new Guid("{1B4F73A3-B0FC-40D5-9453-63E945117B0F}");
        public static Guid ShowOrderRecommendationsActionId = new Guid("{B9183CE2-E90D-439C-9882-783232B412B2}");
        public static Guid PrintProformaDeliveryNoteActionId = new Guid("{447BE13A-B767-4D89-94D0-A3261FFC9694}");
        public static Guid CancelOrderActionId = new Guid("{63D7512F-02FF-4BA5-B0B5-43E12E9555A5}");
        public static Guid CloseOrderActionId = new Guid("{F03FBD42-485D-4C3B-A114-F32A4A98E41C}");
        public static Guid DisconnectOrderFromIndentActionId = new Guid("{600AA25E-E788-4794-BEFA-35E89DAB3798}");
        public static Guid ShowStockReceiptsActionId = new Guid("{4A737012-EC73-4E0C-A17C-16C07F7FACD0}");
        public static Guid BookStockReceiptActionId = new Guid("{0E5EA6C2-EA88-4802-B95B-FA1A7C1C380A}");
        public static Guid ChangeOrderStateActionId = new Guid("{87D8A446-3D24-4668-ADAE-17B099D0CA67}");
        public static Guid ManageOrderStatesActionId = new Guid("{9C676BD5-7161-4F85-B25F-848307C126ED}");
        public static Guid CreateProductActionId = new Guid("{6DBE3C1A-2654-4E05-9809-5CC6A220CE03}");
        public static Guid PromotionalContentProductImportActionId = new Guid("{3E58A1B0-CA43-4BC9-990E-8E92802C20C2}");
        public static Guid DeleteArticleActionId = new Guid("{B8EC4DB9-1D42-4EA4-A305-3E1F14E91A06}");
        public static Guid ShowInvoicesActionsId = new Guid("{0E33C13C-6EDC-4A12-B012-6EC74BB70B98}");
        public static Guid ChangeProductPriceActionId = new Guid("{1DD5027C-81A1-4B4B-BF12-A7C75A36DCF0}");
        public static Guid CreateStockPurchaseOrderActionId = new Guid("{2FBFB94F-342B-40B2-AC74-C8B33DD0DFF5}");
        public static Guid ChangeProductRestrictionsActionId = new Guid("{845A270E-3E1D-4E89-9F99-9E7977079220}");
        public static Guid ChangeProductLinksActionId = new Guid("{C9BD5DC0-599A-481E-BDC9-DB684448B547}");
        public static Guid DeactivateProductActionId = new Guid("{4BCEAB8E-D77C-4897-861D-B427123247C3}");
        public static Guid ActivateProductActionId = new Guid("{11B6677D-FD3B-4D07-96FD-A24240CB29E5}");
        public static Guid EditCustomerSpecialPriceActionId = new Guid("{271F297B-BD4C-4263-9F96-EF2548C0F929}");
        public static Guid EditDeliveryNoteActionId = new Guid("{7C45A616-FC10-4586-BA98-E68753FB8B20}");
        public static Guid CreateIndentActionId = new Guid("{B3D349C7-0160-4F02-9EFC-E8621AF78FB0}");
        public static Guid ImportIndentActionId = new Guid("C1F084BA-30F4-47D8-B17E-31EC9CF59EDC");
        public static Guid ImportTenderActionId = new Guid("348FB72C-7B3E-4293-AA87-FE4DAA31C694");
        public static Guid ShowCreditNotesActionId = new Guid("D94F3D3E-FE95-482C-9AC9-EE4E8A71B13E");
        public static Guid ShowStockActionId = new Guid("FE2415E7-F001-4166-A744-39122302AB68");
        public static Guid CreateStockReceiptId = new Guid("3E2D470F-0126-474D-A900-7042F2F74C38");
        public static Guid ShowProductionPlanningActionId = new Guid("1AC739DD-8774-4ADF-9AFA-CA19215D8BB2");
        public static Guid EditCustomerEventsActionId = new Guid("8FC07A58-C4D4-4D36-B679-4FBB461553D6");
        public static Guid EditAssignedCustomerEventsActionId = new Guid("A72DFA30-F6D0-4672-BC7D-1B9D0EBE0533");
        public static Guid IndentXmlExportActionId = new Guid("847BE36A-1C60-486D-A75A-1534145B0D9F");
        public static Guid CloseIndentActionId = new Guid("7767FDF1-DE54-472E-B975-4456A4E018A9");
        public static Guid SendSamplesActionId = new Guid("9E2C232D-40FE-45C1-A022-7330428ECEB4");
        public static Guid DeleteTenderActionId = new Guid("3728003F-A3C1-4744-8451-C134B7FCFD49");
        public static Guid EditSupplierActionId = new Guid("FBD4D365-AF9F-490A-9A5D-B844AF8E2DC1");
        public static Guid ImportFromVLogActionId = new Guid("F7406A51-9719-4656-A67B-2FAB7EDB970D");
        public static Guid ExportToVLogActionId = new Guid("1BAFA718-36D9-4B9F-A351-B8A49A14C07E");
        public static Guid CancelDeliveryNoteActionId = new Guid("0AAD1711-EE21-44DC-B62D-E66BC9874BF6");
        public static Guid EditSupplierWebshopActionsId = new Guid("0807F75A-61F6-448B-A808-A8E1FA6E07BB");
        public static Guid CreateSupplierActionId = new Guid("0B6C289A-4787-4A15-8806-BBC36C757DE1");
        public static Guid DeleteSupplierActionId = new Guid("5E426004-115B-4F76-B544-ECC992CC3653");
        public static Guid ConvertSupplierToCustomerActionId = new Guid("4B8BDA34-4327-48F4-B037-8A39289426FA");
        public static Guid DeliveryIndentActionId = new Guid("60F044F8-F50A-4275-A96E-940A9E29688A");
        public static Guid CreateOrderActionId = new Guid("04DB7133-EB85-4123-A170-6D6088872E35");
        public static Guid ShowPackingListActionId = new Guid("E56CE30A-1DEB-45F3-9F0D-D1E4060F22D5");
        public static Guid ShowCdhDatabaseViewerActionId = new Guid("DC65DE2E-36C5-40E4-94C1-ABCED97E82DF");
        public static Guid EditIndentCategoriesId = new Guid("C8A32E55-DC45-4FEB-865D-320AD27B563E");
        public static Guid EditIndentUserEventsId = new Guid("3F8467D7-E0F0-472A-A247-1E67959A11E7");
        public static Guid DeleteIndentActionId = new Guid("EB576064-23C9-4523-B3EC-CBE92E87DDAC");
        public static Guid EditIndentReservationActionId = new Guid("5F57FFD5-5CF5-4CF3-B6DD-06BEA225EDCC");
        public static Guid CreateAdvancedInvoiceActionId = new Guid("971CD9B9-5BEA-4268-B58E-939D9791C37A");
        public static Guid ShowCancelOverviewId = new Guid("F139E445-8624-4A03-A991-E4883EFAF7E7");
        public static Guid CreateCreditNoteActionId = new Guid("1665A2BD-184F-4639-A7C0-9F97E73695C7");
        public static Guid CancelCreditNoteId = new Guid("2473512D-BC91-4AF9-B7A8-B6593FAF9076");
        public static Guid ExportInvoiceActionId = new Guid("0D3B03F5-BB32-4AD3-B0B0-4BCEBB4C27B1");
        public static Guid PreFinalCalculationActionId = new Guid("B4F3DF24-C965-440C-ACE8-BBC57BFFA820");
        public static Guid BookPaymentActionId = new Guid("019C9453-8785-4AA4-8B21-D2268B524FD6");
        public static Guid ResetPaymentActionId = new Guid("1047DF8D-6FC3-48E9-A1AF-A39BA1C9AFF0");
        public static Guid ImportPaymentActionId = new Guid("33B90FA4-F610-48F5-BB26-F6015A0019D5");
        public static Guid EditReminderSettingsActionId = new Guid("E84B0E39-DA1C-45CD-881C-291F909F63AE");
        public static Guid SynchronizePaymentWithTwinfieldActionId = new Guid("A43C515A-03BF-4AB2-90F9-9742005D0824");
        public static Guid ExportInvoiceActionToTwinfieldId = new Guid("CEE5464B-CF4D-4A44-A6D7-5577A12453A0");
        public static Guid CancelPackingListActionId = new Guid("C3AA60E8-D36E-4AA8-8CB7-607E5C235639");
        public static Guid CreateDeliveryNoteActionId = new Guid("F3373FC6-A3AE-4D59-BE83-7C6EDB050703");
        public static Guid EditTenderAssignedCustomerEventActionId = new Guid("398485E5-5AB1-44F1-8D0F-EFCFAC2B5A7F");
        public static Guid EditTenderEventActionId = new Guid("50D6CF6B-D136-4A31-A829-9FE4D6387710");
        public static Guid EditTenderCategoryActionId = new Guid("12A952AF-742B-422F-BDC5-97023401BC07");
        public static Guid EditTenderActionId = new Guid("EB748832-8B7F-4EC5-9B40-56B4B57E71FF");
        public static Guid ChangeTenderStatusActionId = new Guid("A2F7BD2E-7A3C-40C8-9998-EC56795726F4");
        public static Guid EditIndentActionId = new Guid("099ABE21-E396-4E45-8856-140FF0314327");
        public static Guid ChangeIndentStatusActionId = new Guid("83E457FA-8538-4800-B612-10D180AD3088");
        public static Guid OverrideMarginThresholdId = new Guid("B9129CB9-50F3-4DD9-A02E-5826E294B39B");
        public static Guid PrintIndentCustomerOverviewId = new Guid("485B68E6-DEB8-4D3C-97F8-693E866732A2");
        public static Guid EditDepositManualUnblockedId = new Guid("B22D6817-01D4-4CBF-80D3-AFF9D0E0FEFC");
        public static Guid CopyArticleActionId = new Guid("83ABCBB3-0836-44B6-B514-78884B447902");
        public static Guid EditIndentAssignedCustomerEventActionId = new Guid("B2BF60CE-1E1E-4EA5-B6EE-262A8023D535");
        public static Guid ShowCustomerNoticesActionId = new Guid("3B84F8F1-064B-4C27-8B46-A82BBCB65459");
        public static Guid ProductQuickCalculationId = new Guid("98C809A0-9832-42F1-8F7C-8AD928A94ACF");
        public static Guid ConvertIndentToTenderId = new Guid("B784D8C4-890A-49E1-9D3D-3E7A33AEA8F1");
        public static Guid CopyCustomerActionId = new Guid("174EBFA0-C2EA-4CF6-A6F5-EFAD271AF18C");
        public static Guid ExportCustomerViaXsltActionId = new Guid("F49A7DA5-2FB9-463C-A6E2-2C5ECFDEA3D2");
        public static Guid ExportCustomerActionId = new Guid("56F5D5D0-3BAC-4A0C-981F-3434D50FA8B2");
        public static Guid ShowIndentStateOverviewId = new Guid("A2FA0FB4-B051-4A06-8843-A669AB1434F0");
        public static Guid PrintInvoiceActionId = new Guid("46F794BD-8385-437E-A41A-0B2B8F331160");
        public static Guid PrintInvoiceReminderActionId = new Guid("248FB0C9-ABA0-4205-BA93-5D923DDA8F27");
        public static Guid PrintInvoiceListActionId = new Guid("F763B5DC-EFFB-41CB-96AD-80C919708089");
        public static Guid CancelInvoiceActionId = new Guid("3EC451F3-9143-451B-9CC2-54A99F1DD733");
        public static Guid ChangeInvoiceNoticeActionId = new Guid("E4223860-67A3-4DBD-856C-C13F27D1B631");
        public static Guid ShowIndentOverviewActionId = new Guid("CB361D70-1EBD-4791-B05E-77287F1838C1");
        public static Guid ShowDeliveryNotesActionId = new Guid("24D329C8-DB0C-424F-B50F-E8402712F9BB");
        public static Guid PrintCreditNoteActionId = new Guid("4BB97BB6-E236-47FC-8AF2-D83B70D937ED");
        public static Guid ImportCustomizingActionId = new Guid("CED8F628-81CD-456A-B2E0-EFC96F1C5B35");
        public static Guid ShowTenderOverviewActionId = new Guid("DE651392-CE5B-48ED-ABAA-DA893412F211");
        public static Guid ShowPurchaseOrderOverviewActionId = new Guid("20907CAB-BC3A-4DBD-992F-D2773D25A8BF");
        public static Guid EditAutomaticDeliveryConditionsActionId = new Guid("CD72E56B-ED51-47CC-9094-FC8A46F83459");
        public static Guid WriteCustomerLetterActionId = new Guid("4ADAD635-0D9A-4017-A47F-959668B7CFB4");
        public static Guid ShowLastContactDataForCustomerActionId = new Guid("B4A96E84-1A8B-497E-9D80-3931668326DD");
        public static Guid ShowCustomerUserEventsHistoryActionId = new Guid("F8A5F12E-52D4-4E44-B8D0-9EF34DABBE62");
        public static Guid PrintCustomerListActionId = new Guid("A8FB66B5-D973-41D5-AE79-9DBC0952A4B6");
        public static Guid ShowArticleInfoDialogActionId = new Guid("6A1901D2-DA18-4232-8243-742A4463B61F");
        public static Guid OnlineStockRequestActionId = new Guid("186864DB-F22B-4691-BAC3-E84EE87F29C4");
        public static Guid PrintArticleListActionId = new Guid("45DBC1E6-583C-4AA0-8126-2B3765576C4D");
        public static Guid WriteSupplierLetterActionId = new Guid("D06AE39A-35CA-40C5-B6DB-3050FF9EC2C7");
        public static Guid ShowArticleOverviewActionId = new Guid("09FBC326-C9F9-4FC8-931B-A3C9F411490C");
        public static Guid PrintSupplierListActionId = new Guid("91F924DF-7512-48C4-AFDC-687782EEE6B6");
        public static Guid CombineTendersActionId = new Guid("3C3FE980-9D19-4701-8EEF-F6FD6A24498C");
        public static Guid ShowTenderHistoryActionId = new Guid("A624D95D-941E-43B4-80A8-81E6742D74BF");
        public static Guid ShowTenderNoticesActionId = new Guid("3C24E474-2AEB-4C71-918A-8630D7F69F4C");
        public static Guid PrintTenderActionId = new Guid("5F94A5CC-F99A-4A16-8F05-90EEE3332BA9");
        public static Guid PrintTenderListActionId = new Guid("CE1E0AB5-77AB-49E4-B6F6-C47E85D48A13");
        public static Guid ExportTenderToXmlActionId = new Guid("F729BF37-21DA-4ABC-ADB9-F58922237237");
        public static Guid PrintIndentActionId = new Guid("B61D93B1-9E1A-4907-A95B-669CC281AA38");
        public static Guid PrintIndentListActionId = new Guid("79E41F76-CF07-41E1-A948-BAE8BF9159CD");
        public static Guid ShowIndentNoticesActionId = new Guid("E7135EA3-578F-48EE-BFE7-4A581ADAA0C9");
        public static Guid DoFastBookingActionId = new Guid("3696DD4B-E5D7-480E-BC36-E95DC1C69555");
        public static Guid CombineIndentsActionId = new Guid("0DFB8AFE-E13D-4A9F-BB8E-3558279ED89D");
        public static Guid ShowIndentPositionStatusDialogActionId = new Guid("072D727D-3BB3-4C27-BA31-503DAA6EC99F");
        public static Guid ShowIndentHistoryActionId = new Guid("DA4AEECF-CF29-4DC5-A433-6262D56EF4C0");
        public static Guid PrintPurchaseOrderActionId = new Guid("D5EF7FD1-820C-4261-A01B-F62FE0497DA8");
        public static Guid CopyOrderActionId = new Guid("30AF87BC-E10B-4745-B869-524B42C0F178");
        public static Guid PrintDeliveryNoteActionId = new Guid("0D462540-E106-4117-B3D7-D94A5061098C");
        public static Guid EditDispatchTypesActionId = new Guid("4CD2D2E7-EC2C-4A3D-A90A-C5092AD0120F");
        public static Guid EditDeliveryTermsActionId = new Guid("3796BA23-87B1-4A05-B699-451EF7B616B6");
        public static Guid EditPaymentModesActionId = new Guid("4C7D47E7-A70B-4A5A-8C64-0A6C8FB63B00");
        public static Guid ShowAgendaActionId = new Guid("F7A77035-373D-49A2-A574-05AE35855142");
        public static Guid CopyTenderActionId = new Guid("940746AA-8653-4F26-8748-7FBDE592373A");
        public static Guid CopySupplierActionId = new Guid("E835098E-252C-4FDE-83E9-7BA936F0BE78");
        public static Guid ChangeInvoiceDateActionId = new Guid("332FA41B-813C-48E4-9DA3-C3831599B312");
        public static Guid EditStockManagmentActionId = new Guid("D00C0496-D82D-4168-B9C6-0920A2F540C5");
        public static Guid ReserverStorageAreaActionId = new Guid("0C788EA4-D875-4397-A924-C243EB80B51E");
        public static Guid ShowStockReceiptOverviewActionId = new Guid("5D128116-3AE0-4A49-A94E-B0CBE718406B");
        public static Guid UnblockManyStorageAreasActionId = new Guid("222D6393-B7BF-4B39-9246-89957FE56677");
        public static Guid MoveArticleToOtherAreaActionId = new Guid("F7F64310-3D92-4484-AF9C-939F462C67F1");
        public static Guid UnblockSingleStorageAreaActionId = new Guid("F1A54200-D0B8-4099-B292-CC1B61D405E5");
        public static Guid StockTakingActionId = new Guid("309C04D8-8D12-4ABD-96CC-76BF49BDE089");
        public static Guid LoadExternProgrammsActionId = new Guid("86C4C57E-F3E3-4D04-B983-B43014D2C63A");
        public static Guid RestoreLayoutActionId = new Guid("C400BB86-9B55-4CD5-B8CB-F906610CB710");
        public static Guid ImportContactPersonActionId = new Guid("{2C3F97AF-88A7-4B2F-ACA1-858A4537A282}");
        public static Guid EditArticleAutoAddSettingActionId = new Guid("{0D8247F8-9507-4E56-A1BE-C82708A0C7AB}");
        public static Guid EditExternalFileViewerSettingsActionId = new Guid("EE0FE22F-8169-4D4F-BFFB-3425A6CCC72F");
        public static Guid UseExternalFileViewerActionId = new Guid("0A25CFDA-713A-4C0F-9676-D1526315EBC0");
        public static Guid ConvertExpiredTenderActionId = new Guid("2F894C46-7997-427F-9CD9-7972E70460E4");
        public static Guid ChangeTenderValidUpToDateActionId = new Guid("DDD371B9-9477-4F85-9021-4C1C7F750764");
        public static Guid CanCopyContentOfSearchBaseControlId = new Guid("F6FCEDF9-4D16-4CF3-B3E6-42AE8D96E5BB");
        public static Guid CanSummarizeInSearchBaseControlId = new Guid("230140E2-328A-41FB-A8E5-9DB9C9CADF32");

		#endregion

		/// <summary>
		/// Not serialized, so a copy of the list that arrives through serialization has no resource
		/// manager, and Translate handles that by returning names unchanged. Only the bool fetch
		/// sets it, so it stays null for role-assigned lists.
		/// </summary>
		[NonSerialized]
		private ResourceManager _resourceManager;

		/// <summary>
		/// Private so instances come only from the factory methods below, through the data portal,
		/// which constructs the object itself before calling the matching fetch.
		/// </summary>
		private EndUserActions()
		{
		}

		/// <summary>
		/// Runs for GetList and GetTranslatedList; the data portal picks it because the criteria
		/// carries a bool. It reads every row of EndUserAction with no filter and no ORDER BY, so
		/// list order is whatever the database returns, and an empty table gives an empty list.
		/// When the criteria value is true each name goes through Translate; otherwise it is stored
		/// as read.
		/// </summary>
		private void DataPortal_Fetch(SingleCriteria<EndUserActions, bool> criteria)
		{
			// Built from the resource type, so lookups use that type's assembly and resource base
			// name and resolve against the current UI culture. It has to be set before the reader
			// loop because Translate checks it on every row.
			_resourceManager = new ResourceManager(typeof(EndUserActionResource));

			// The using blocks dispose the command and the connection manager on every exit path,
			// including an exception thrown by the query or by a row read.
			using (var ctx = Database.GetConnectionManager())
			{
				using (var cmd = ctx.CreateCommand())
				{
					// Add is refused while IsReadOnly is true, so the list must be unlocked before
					// loading. Change events are switched off so that bound clients do not get one
					// notification per added row.
					IsReadOnly = false;
					RaiseListChangedEvents = false;

					// Column order matters here: the loop reads the id at ordinal 0 as Int32 and
					// the name at ordinal 1 as a string.
					cmd.CommandText = @"SELECT EndUserActionId, EndUserActionName FROM EndUserAction";


					using (var dr = cmd.ExecuteReader())
					{
						while (dr.Read())
						{
							var id = dr.GetInt32(0);
							// GetString throws on a database NULL, so a row without a name aborts
							// the whole fetch rather than being skipped.
							var name = dr.GetString(1);

							// Example: with a true criteria and a name that has a resource entry,
							// the stored text is that entry's value for the current culture. With
							// false, or with no entry, the raw column text is stored. The key is
							// always the integer id.
							Add(new NameValuePair(id, criteria.Value ? Translate(name) : name));
						}
					}

					// Locks the list again so callers cannot add or remove entries, and turns
					// change notification back on for any later changes.
					IsReadOnly = true;
					RaiseListChangedEvents = true;
				}
			}
		}

		/// <summary>
		/// Treats value as a resource key and returns the resource text, falling back to value
		/// itself when there is no resource manager or no entry for the key. Example: for a key
		/// with no entry, GetString returns null and the untranslated name comes back. If the
		/// resource set itself cannot be located, GetString throws instead of returning null, so
		/// the fallback does not cover that case.
		/// </summary>
		private string Translate(string value)
		{
			if (_resourceManager != null)
			{
				string getTranslatedString = _resourceManager.GetString(value);
				if (getTranslatedString != null) return getTranslatedString;
			}

			return value;
		}

		/// <summary>
		/// Runs for GetRoleAssignedActionList; the data portal picks it because the criteria
		/// carries an int. The inner join drops any link row whose action id has no match in
		/// EndUserAction, and a role with no links gives an empty list. Names here are never
		/// translated, unlike in the bool fetch. Duplicate link rows for the same role and action
		/// would add the same pair twice.
		/// </summary>
		private void DataPortal_Fetch(SingleCriteria<EndUserActions, int> roleIdCriteria)
		{
			using (var ctx = Database.GetConnectionManager())
			{
				using (var cmd = ctx.CreateCommand())
				{
					// Same unlock, load and relock sequence as the other fetch, for the same
					// reasons.
					IsReadOnly = false;
					RaiseListChangedEvents = false;

					// The id comes from the link table and the name from EndUserAction, in the
					// same two-column shape the other fetch reads.
					cmd.CommandText = @"SELECT 
UserRoles_EndUserActions.EndUserActionId, 
EndUserAction.EndUserActionName
FROM dbo.UserRoles_EndUserActions 
INNER JOIN dbo.EndUserAction ON EndUserAction.EndUserActionId = UserRoles_EndUserActions.EndUserActionId
 WHERE RoleId = @roleId";

					// The role id is bound as a typed parameter rather than spliced into the SQL
					// text, and its type matches the int criteria value.
					cmd.Parameters.Add("@roleId", Devart.Data.SqlServer.SqlType.Int).Value = roleIdCriteria.Value;

					using (var dr = cmd.ExecuteReader())
					{
						while (dr.Read())
						{				
							// Same ordinal layout as the other fetch, with the id at 0 read as
							// Int32 and the name at 1 read as a string, and the same failure on a
							// NULL name.
							Add(new NameValuePair(dr.GetInt32(0), dr.GetString(1)));	
						}
					}

					IsReadOnly = true;
					RaiseListChangedEvents = true;
				}
			}
		}

		/// <summary>
		/// Returns every action with names exactly as stored. Each call fetches a new list from the
		/// database, and nothing in this class caches it.
		/// </summary>
		public static EndUserActions GetList()
		{
			return DataPortal.Fetch<EndUserActions>(new SingleCriteria<EndUserActions, bool>(false));
		}
        
		/// <summary>
		/// Returns the same rows as GetList, but the true criteria makes the fetch replace each
		/// name with its resource text for the current UI culture wherever an entry exists.
		/// </summary>
		public static EndUserActions GetTranslatedList()
		{
			return DataPortal.Fetch<EndUserActions>(new SingleCriteria<EndUserActions, bool>(true));
		}

		/// <summary>
		/// Returns only the actions linked to roleId. Because this criteria carries an int instead
		/// of a bool, the data portal routes it to the role fetch, so the two criteria types must
		/// stay distinct.
		/// </summary>
		public static EndUserActions GetRoleAssignedActionList(int roleId)
		{
			return DataPortal.Fetch<EndUserActions>(new SingleCriteria<EndUserActions, int>(roleId));
		}
	}
}
