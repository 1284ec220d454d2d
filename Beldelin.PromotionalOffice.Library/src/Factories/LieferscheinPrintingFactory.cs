/*
 * Builds delivery notes meant only for printing. GetPrintList and
 * CreateVirualDeliveryNoteByOrderIds each run a command through the CSLA data portal and return
 * the command's Result list. CreateTemporaryDeliveryNoteForIndent builds a new delivery note in
 * memory from an indent and an existing note. PrintLieferscheinForPeppermint builds that note and
 * passes it to the report module only when it has positions. The class keeps no state between
 * calls.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Module.Report;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common.Pluginbase;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class LieferscheinPrintingFactory
    {
        public static List<Lieferschein> GetPrintList(IList<long> lieferscheinIds)
        {
            GetCombinedDeliveryNotesForPrintingCommand cmd = new GetCombinedDeliveryNotesForPrintingCommand(lieferscheinIds);
            // Result is read from the object that DataPortal.Execute returns, so assigning it back
            // to cmd is what makes the fetched list visible here.
            cmd = DataPortal.Execute(cmd);

            return cmd.Result;
        }

        public static List<Lieferschein> CreateVirualDeliveryNoteByOrderIds(List<long> orderIds)
        {
            CreateVirualDeliveryNoteByOrderIdsCommand cmd = new CreateVirualDeliveryNoteByOrderIdsCommand(orderIds);
            // As in GetPrintList, the command must be replaced by the instance DataPortal.Execute
            // returns before reading Result.
            cmd = DataPortal.Execute(cmd);

            return cmd.Result;
        }

        public static bool PrintLieferscheinForPeppermint(Indent indent, Lieferschein lieferschein)
        {
            // The return value reports only whether the temporary note got any positions, not
            // whether a report was actually displayed.
            var lieferscheinTemp = CreateTemporaryDeliveryNoteForIndent(indent, lieferschein);

            if (lieferscheinTemp.LieferscheinPositions.Count > 0)
            {
                var reportModule = Beldelin.PromotionalOffice.Common.Pluginbase.POServiceProvider.GetService<IReportModule>();
                // When no IReportModule service is available, nothing is shown, yet the method
                // still returns true.
                if (reportModule != null)                
                    reportModule.ShowReport(ShowReportOption.CreateShowReportParams(lieferscheinTemp), null);
                                
                return true;
            }
            else
            {
                // False means the indent had no position that is both an expense and a special
                // expense, so there was nothing to print.
                return false;
            }
        }

        public static Lieferschein CreateTemporaryDeliveryNoteForIndent(Indent indent, Lieferschein lieferschein)
        {
            // Number prefix, number, suffix, Colli, debtor, agent, language and customer text come
            // from the given note; creator, dispatch, contact, header and footer texts, storage
            // location and addresses come from the indent.
            Lieferschein result = Lieferschein.NewLieferschein();

            result.LieferscheinNumberPrefix = lieferschein.LieferscheinNumberPrefix;
            result.LieferscheinNumber = lieferschein.LieferscheinNumber;
            result.LieferscheinNumberSuffix = lieferschein.LieferscheinNumberSuffix;
            result.CreatorId = indent.CreatorId;
            result.DispatchTargetId = indent.DispatchTargetId;
            result.DispatchPrimaryReferenceType = indent.DispatchPrimaryReferenceType;
            result.DispatchTypeId = indent.DispatchTypeId;
            result.FaxContactDetailId = indent.FaxContactDetailId;
            result.FaxValue = indent.FaxValue;
            result.FooterText = indent.FooterText;
            result.HeaderText = indent.HeaderText;
            result.HomePageContactDetailId = indent.HomePageContactDetailId;
            result.HomePageValue = indent.HomePageValue;
            result.IndentId = indent.IndentId;
            result.PostTargetId = indent.PostTargetId;
            result.Colli = lieferschein.Colli;
            result.DebitorNumber = lieferschein.DebitorNumber;
            result.StorageLocationId = indent.StorageLocationId;
            // SetContent fills the address objects the new note already has, instead of assigning
            // the indent's address objects to it.
            result.Address.DispatchAddress.SetContent(indent.TenderIndentAddress.DispatchAddress);
            result.Address.PostAddress.SetContent(indent.TenderIndentAddress.PostAddress);
            result.AgentLanguageId = lieferschein.AgentLanguageId;
            result.AgentId = lieferschein.AgentId;
            result.CustomerLanguageId = lieferschein.CustomerLanguageId;
            // The note is flagged PrintOnly and is returned without being saved here.
            result.PrintOnly = true;
            result.CustomerText = lieferschein.CustomerText;
            result.DispatchTypeShow = lieferschein.DispatchTypeShow;

            // Only positions that are both expense and special expense become note positions. All
            // other positions are used only as the source of betterment texts further down.
            foreach (IndentPosition ip in indent.IndentPositions)
            {
                if (ip.IsExpense && ip.IsSpecialExpense)
                {
                    var pos = result.LieferscheinPositions.AddNew();
                    pos.ArticleId = ip.ArticleId;
                    pos.ArticleNumber = ip.ArticleNumber;
                    pos.MyArticleNumber = ip.MyArticleNumber;
                    pos.Absolute = ip.Absolute;
                    pos.AgentColorName = ip.AgentColorName;
                    pos.SalePercent = ip.SalePercent;
                    pos.SaleTaxId = ip.SaleTaxId;
                    pos.SaleTaxIsActiv = ip.SaleTaxIsActiv;
                    pos.Quantity = ip.Quantity;
                    pos.BuyingPricePosition = ip.BuyingPricePosition;
                    pos.SellingPricePosition = ip.SellingPricePosition;
                    pos.CustomerTextArticleName = ip.CustomerTextArticleName;
                    pos.CustomerTextArticleDescription = ip.CustomerTextArticleDescription;
                    pos.CustomerTextInternText = ip.CustomerTextInternText;
                    pos.CustomerTextTenderPositionText = ip.CustomerTextTenderPositionText;
                    pos.CustomerTextPackingListInvoiceText = ip.CustomerTextPackingListInvoiceText;
                    pos.CustomerTextIndentConfirmationText = ip.CustomerTextIndentConfirmationText;
                    pos.CustomerTextLanguage = ip.CustomerTextLanguage;
                    pos.SupplierTextArticleName = ip.SupplierTextArticleName;
                    pos.SupplierTextArticleDescription = ip.SupplierTextArticleDescription;
                    pos.SupplierTextInternText = ip.SupplierTextInternText;
                    pos.SupplierTextPurchaseOrderText = ip.SupplierTextPurchaseOrderText;
                    pos.SupplierTextLanguage = ip.SupplierTextLanguage;
                    pos.OwnTextArticleName = ip.OwnTextArticleName;
                    pos.OwnTextArticleDescription = ip.OwnTextArticleDescription;
                    pos.OwnTextPurchaseOrderText = ip.OwnTextPurchaseOrderText;
                    pos.OwnTextInternText = ip.OwnTextInternText;
                    pos.OwnTextTenderPositionText = ip.OwnTextTenderPositionText;
                    pos.OwnTextPackingListInvoiceText = ip.OwnTextPackingListInvoiceText;
                    pos.OwnTextIndentConfirmationText = ip.OwnTextIndentConfirmationText;
                    pos.OwnTextLanguage = ip.OwnTextLanguage;

                    // Only when the indent's delivery position state id equals 8 are betterment
                    // names appended to the packing-list/invoice text of each special expense
                    // position.
                    if (indent.IndentDeliveryPositionStateId == 8)
                    {
                        foreach (IndentPosition positionBetterment in indent.IndentPositions)
                        {
                            if (!positionBetterment.IsExpense || !positionBetterment.IsSpecialExpense)
                            {
                                // Casting to object compares references, not values. A position
                                // counts only if it sorts after the current one and has
                                // betterments. Example: a special expense at SortNumber 3 collects
                                // names from regular positions 4 and 5, but not from position 2.
                                if ((object)positionBetterment != (object)ip && (positionBetterment.SortNumber > ip.SortNumber && positionBetterment.HaveBetterment))
                                {
                                    // A new builder per matching position means each later
                                    // position contributes its own block of names, one per line.
                                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                    foreach (IndentBetterment betterment in positionBetterment.IndentBetterments)
                                        sb.AppendLine(betterment.BettermentDetailName);

                                    // A position can have HaveBetterment set and still have an
                                    // empty IndentBetterments list. In that case the builder stays
                                    // empty and the text is left unchanged.
                                    if (sb.Length > 0)
                                    {
                                        // A line break is inserted only when text already exists,
                                        // so the result never starts with a blank line. For
                                        // example, "Note" plus names A and B gives "Note", "A",
                                        // "B" on separate lines, with a trailing newline.
                                        if (!string.IsNullOrEmpty(pos.CustomerTextPackingListInvoiceText))
                                            pos.CustomerTextPackingListInvoiceText += System.Environment.NewLine;
                                        pos.CustomerTextPackingListInvoiceText += sb.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
