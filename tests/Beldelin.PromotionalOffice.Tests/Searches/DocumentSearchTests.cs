/*
 * Exercises each document search against rows written straight into the database with SQL, or made
 * through saved articles and stock orders, so each test controls the exact columns the search
 * reads. Random numbers in names and document numbers keep each search to the rows of its own
 * test, which lets Assert.Single show that a filter or search string matched. Most tests build an
 * argument from a factory, set a search string, a filter or an advanced option, and compare the
 * result list's ids and computed fields with what was written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Library.SearchModels.Order;
using Beldelin.PromotionalOffice.Library.SearchModels.PackingList;
using Beldelin.PromotionalOffice.Library.SearchModels.StockReceipt;
using Beldelin.PromotionalOffice.Library.SearchModels.Tender;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Billing;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.Stock;
using Xunit;
using Beldelin.PromotionalOffice.Tests.Security;

namespace Beldelin.PromotionalOffice.Tests.Searches
{
    // The document searches over the documents' list views (and the product and purchase
    // order searchers, which end in the article and order searches).
    public class DocumentSearchTests
    {
        /// <summary>
        /// One generator shared by the whole class; its values only need to be unlikely to repeat
        /// between runs against the same database.
        /// </summary>
        private static readonly Random Numbers = new Random();

        /// <summary>
        /// Returns a number from 100000000 up to int.MaxValue - 1, for example 123456789, so every
        /// value has nine or ten digits and the texts built from it are long enough to be unlikely
        /// to appear in other rows.
        /// </summary>
        private static long UniqueNumber()
        {
            return Numbers.Next(100000000, int.MaxValue);
        }

        // A tender and its earlier version (replaced by it: TenderSuccessor set): the search finds
        // the current one by its full number, customer, debitor number and the article number of a
        // finishing (reached through its position), the history search both.
        [Fact]
        public void TenderIsFoundByNumberAndCustomerAndItsHistoryKeepsTheReplacedVersion()
        {
            ClientStart.SignIn();
            var customer = InvoiceTests.NewCustomer();
            long number = UniqueNumber();
            // The random number is also used as the customer's debitor number, so the advanced
            // search by debitor number can find this customer's tender.
            ArticleToOrderTests.Execute("UPDATE Customer SET DebitorNumber = @Number WHERE CustomerId = @CustomerId", "@Number", number, "@CustomerId", customer.CustomerId);
            // Both versions share prefix, number, suffix and customer; they differ only in
            // TenderSuccessor.
            const string insert = "INSERT INTO Tender (TenderNumberPrefix, TenderNumber, TenderNumberSuffix, TenderSuccessor, CustomerId, DateInsert) VALUES ('T', @Number, '-S', @Successor, @CustomerId, NOW())";
            // The row with TenderSuccessor 1 must be left out of the normal search, which is why
            // the number search below expects a single hit.
            ArticleToOrderTests.Execute(insert, "@Number", number, "@Successor", 1L, "@CustomerId", customer.CustomerId);
            ArticleToOrderTests.Execute(insert, "@Number", number, "@Successor", 0L, "@CustomerId", customer.CustomerId);

            var byNumber = TenderSearchArgument.CreateNonRestrictedDefaultAll();
            // Only part of the full number is given, for example T123456789- out of T123456789-S,
            // so the search has to match within the full number rather than equal it.
            byNumber.SearchString = "T" + number + "-";
            var found = Assert.Single(TenderSearchResultList.Search(byNumber));
            Assert.Equal("T" + number + "-S", found.TenderNumberFull);
            Assert.Equal(customer.Name, found.CustomerName);
            var byCustomer = TenderSearchArgument.CreateNonRestrictedDefaultAll();
            byCustomer.SearchString = customer.Name;
            Assert.Equal(found.TenderId, Assert.Single(TenderSearchResultList.Search(byCustomer)).TenderId);
            var byDebitorNumber = TenderSearchArgument.CreateNonRestrictedDefaultAll();
            // The advanced option takes the debitor number as text.
            byDebitorNumber.AdvancedSearchOption.DebitorNumber = number.ToString();
            Assert.Equal(found.TenderId, Assert.Single(TenderSearchResultList.Search(byDebitorNumber)).TenderId);
            string finishingNumber = "F" + UniqueNumber();
            // A position with a placeholder article number, then a betterment carrying the unique
            // finishing number; LAST_INSERT_ID() ties the betterment to the position inserted just
            // before it in the same batch.
            ArticleToOrderTests.Execute("INSERT INTO TenderPosition (TenderId, ArticleNumber) VALUES (@TenderId, 'P'); INSERT INTO TenderBetterment (TenderPositionId, ArticleNumber) VALUES (LAST_INSERT_ID(), @Number)",
                "@TenderId", found.TenderId, "@Number", finishingNumber);
            var byFinishingNumber = TenderSearchArgument.CreateNonRestrictedDefaultAll();
            byFinishingNumber.AdvancedSearchOption.ArticleNumbers = finishingNumber;
            // Finding the tender by this number shows that the search reaches betterments through
            // the tender's positions.
            Assert.Equal(found.TenderId, Assert.Single(TenderSearchResultList.Search(byFinishingNumber)).TenderId);

            // The history search by full number returns both versions, including the replaced one.
            Assert.Equal(2, TenderSearchResultList.Search(TenderSearchArgument.HistoryRestricted(found.TenderNumberFull)).Count);
            // GetByTenderId loads a single item by id, checked here through the customer id it
            // carries.
            Assert.Equal(customer.CustomerId, TenderSearchResultItem.GetByTenderId(found.TenderId).CustomerId);
        }

        // A delivery note is found by its customer, not among the cancelled ones, and marking it as
        // exported gives it its export date.
        [Fact]
        public void DeliveryNoteIsFoundAndMarkedAsExported()
        {
            ClientStart.SignIn();
            string customerName = "Delivery customer " + UniqueNumber();
            // Only prefix, number, customer name and insert date are set, so the note has no
            // export date and the filters below treat it as not cancelled.
            ArticleToOrderTests.Execute("INSERT INTO Lieferschein (LieferscheinNumberPrefix, LieferscheinNumber, CustomerName, DateInsert) VALUES ('LS', @Number, @CustomerName, NOW())",
                "@Number", UniqueNumber(), "@CustomerName", customerName);

            var search = DeliveryNoteSearchArgument.CreateNonRestrictedDefaultAll();
            search.SearchString = customerName;
            var found = Assert.Single(DeliveryNoteSearchResultList.Search(search));
            // Newly inserted, the note has no export date yet.
            Assert.Null(found.ExportDate);
            // Reusing the same argument with the only-cancelled filter must drop the note.
            search.SelectedFilter = search.FilterList.Single(f => f.FilterName == "DeliveryNoteFilterOption_OnlyCanceled");
            Assert.Empty(DeliveryNoteSearchResultList.Search(search));

            // The marker names the note by its reference type and id; MarkAsExported gives it the
            // export date that the later search returns.
            DeliveryNoteSearchResultList.MarkAsExported(new List<ExportedMarkerItem> { new ExportedMarkerItem { PrimaryReferenceTypeId = PrimaryReferenceType.Lieferschein, PrimaryId = found.PrimaryId } });
            // With the only-not-cancelled filter the note is still found, now carrying its export
            // date.
            search.SelectedFilter = search.FilterList.Single(f => f.FilterName == "DeliveryNoteFilterOption_OnlyNotCanceled");
            Assert.NotNull(Assert.Single(DeliveryNoteSearchResultList.Search(search)).ExportDate);
        }

        // A customer's invoice, advance invoice and credit note (on the invoice) are found
        // together; the invoice shows the amount credited on it, and the credit-note-only search
        // keeps just the credit note.
        [Fact]
        public void InvoiceAdvanceInvoiceAndCreditNoteOfACustomerAreFound()
        {
            ClientStart.SignIn();
            var customer = InvoiceTests.NewCustomer();
            long invoiceNumber = UniqueNumber();
            // An invoice with selling price 100, stored with the customer's id and name so that
            // the customer-restricted search finds it.
            ArticleToOrderTests.Execute("INSERT INTO Invoice (InvoiceNumber, CustomerId, CustomerName, SellingPrice) VALUES (@Number, @CustomerId, @CustomerName, 100)",
                "@Number", invoiceNumber, "@CustomerId", customer.CustomerId, "@CustomerName", customer.Name);
            // The invoice is searched first to get its id, which the credit note needs as its
            // TargetId.
            var invoice = Assert.Single(InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(customer.CustomerId, customer.Name)));
            ArticleToOrderTests.Execute("INSERT INTO AdvancedInvoice (InvoiceNumber, CustomerId, SellingPrice) VALUES (@Number, @CustomerId, 30)", "@Number", UniqueNumber(), "@CustomerId", customer.CustomerId);
            // The credit note points at the invoice id through TargetId, with 10 net and 11.9
            // gross.
            ArticleToOrderTests.Execute("INSERT INTO Gutschrift (GutschriftNumber, CustomerId, PrimaryReferenceTypeId, TargetId, BetragNetto, BetragBrutto) VALUES (@Number, @CustomerId, 11, @InvoiceId, 10, 11.9)",
                "@Number", UniqueNumber(), "@CustomerId", customer.CustomerId, "@InvoiceId", invoice.PrimaryId);

            var found = InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(customer.CustomerId, customer.Name));
            // The results must come in this order (invoice, advance invoice, credit note), and the
            // indexed checks below depend on it.
            Assert.Equal(new[] { PrimaryReferenceType.Invoice, PrimaryReferenceType.AdvancedInvoice, PrimaryReferenceType.Gutschrift }, found.Select(i => i.PrimaryReferenceType).ToArray());
            Assert.Equal(invoiceNumber, found[0].InvoiceBaseNumber);
            // The credited amount shown on the invoice is the credit note's net 10, not its gross
            // 11.9.
            Assert.Equal(10m, found[0].CreditNoteAmount);
            // The advance invoice row was written without a customer name, yet its result carries
            // the customer's name.
            Assert.Equal(customer.Name, found[1].CustomerName);
            // The credit note's selling price is the negative of its net amount: 10 becomes -10.
            Assert.Equal(-10m, found[2].SellingPrice);

            // The credit-note-only argument is searched by the customer's name instead of by id.
            var creditNotes = InvoiceSearchArgument.CreateOnlyCreditNote();
            creditNotes.SearchString = customer.Name;
            Assert.Equal(PrimaryReferenceType.Gutschrift, Assert.Single(InvoiceSearchResultList.Search(creditNotes)).PrimaryReferenceType);
        }

        // A stock order is found by its supplier's name and by the article on its position (also by
        // its number in the advanced search, which looks at the order's betterments too).
        [Fact]
        public void PurchaseOrderIsFoundBySupplierAndArticle()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("DS-"), "Order search pen");
            // A saved stock order for 10 of the article; the checks below expect it to be placed
            // with the article's main supplier.
            var order = OrderTests.NewSavedStockOrder(article, 10);

            var bySupplier = OrderSearchArgument.CreateNonRestrictedDefaultAll();
            bySupplier.SearchString = article.MainSupplier.SupplierName;
            // A single hit needs that no other order matches this supplier name.
            var found = Assert.Single(OrderSearchResultList.Search(bySupplier));
            Assert.Equal(order.PrimaryId, found.OrderId);
            Assert.Equal(article.MainSupplier.SupplierName, found.SupplierName);
            Assert.True(found.IsStockOrder);
            // The article-restricted argument gets the article's id and number and must find the
            // order through its position.
            Assert.Equal(order.PrimaryId, Assert.Single(OrderSearchResultList.Search(OrderSearchArgument.CreateArticleRestricted(article.ArticleId, article.ArticleNumber))).OrderId);
            var byArticleNumber = OrderSearchArgument.CreateNonRestrictedDefaultAll();
            // ArticleOrderNumber is given the article's own number here.
            byArticleNumber.AdvancedSearchOption.ArticleOrderNumber = article.ArticleNumber;
            Assert.Equal(order.PrimaryId, Assert.Single(OrderSearchResultList.Search(byArticleNumber)).OrderId);
        }

        // Searchers: an article by its own number; a purchase order by its supplier's name
        // while open, not among the closed ones, and none for another supplier name.
        [Fact]
        public void ProductAndPurchaseOrderSearchersFindByTheirParameters()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("SR-"), "Searcher pen");
            // OwnProductNumber is given MyArticleNumber, not ArticleNumber.
            var byNumber = new ProductSearcherParameterList { new ProductSearcherParameterItem(ProductSearcherKeyEnum.OwnProductNumber, article.MyArticleNumber) };
            Assert.Equal(article.ArticleId, Assert.Single(ProductSearcher.DoSearch(byNumber)).ArticleId);

            var order = OrderTests.NewSavedStockOrder(article, 5);
            // Supplier name together with IsClosed false must give exactly the new order.
            var open = new PurchaseOrderSearcherParameterList { new PurchaseOrderSearcherParameterItem(PurchaseOrderSearcherKeyEnum.SupplierName, article.MainSupplier.SupplierName), new PurchaseOrderSearcherParameterItem(PurchaseOrderSearcherKeyEnum.IsClosed, false) };
            Assert.Equal(order.PrimaryId, Assert.Single(PurchaseOrderSearcher.DoSearch(open)).OrderId);
            var closed = new PurchaseOrderSearcherParameterList { new PurchaseOrderSearcherParameterItem(PurchaseOrderSearcherKeyEnum.SupplierName, article.MainSupplier.SupplierName), new PurchaseOrderSearcherParameterItem(PurchaseOrderSearcherKeyEnum.IsClosed, true) };
            // The same supplier with IsClosed true finds nothing, because the order is still open.
            Assert.Empty(PurchaseOrderSearcher.DoSearch(closed));
            // Prefixing "no " gives a name different from the supplier's, and with no IsClosed
            // item the result must still be empty.
            var otherSupplier = new PurchaseOrderSearcherParameterList { new PurchaseOrderSearcherParameterItem(PurchaseOrderSearcherKeyEnum.SupplierName, "no " + article.MainSupplier.SupplierName) };
            Assert.Empty(PurchaseOrderSearcher.DoSearch(otherSupplier));
        }

        // The goods received on a stock order are found as the order's stock receipt, with the
        // received amount; no receipt of it is cancelled.
        [Fact]
        public void StockReceiptOfAnOrderIsFound()
        {
            ArticleToOrderTests.SignIn();
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("DS-"), "Received search pen");
            var order = OrderTests.NewSavedStockOrder(article, 20);
            // A receipt of 20 for the article at storage location 1, then a StockReceiptToOffset
            // row linked by LAST_INSERT_ID() to that receipt and to the order's first position,
            // which is how the receipt is tied to the order.
            ArticleToOrderTests.Execute("INSERT INTO StockReceipt (QuantityAmount, QuantityUnit, ArticleId, StorageLocationId, `Date`) VALUES (20, '', @ArticleId, 1, NOW()); " +
                "INSERT INTO StockReceiptToOffset (StockReceiptId, StorageLocationId, StorageAreaId, OrderPositionId) VALUES (LAST_INSERT_ID(), 1, 0, @PositionId)",
                "@ArticleId", article.ArticleId, "@PositionId", order.OrderPositions[0].OrderPositionId);

            var receipt = Assert.Single(StockReceiptSearchResultList.Search(StockReceiptSearchArgument.CreateOrderRestricted(order.PrimaryId, order.OrderNumber)));
            // The quantity comes back with the amount 20 written as QuantityAmount.
            Assert.Equal(20m, receipt.Quantity.Amount);
            var cancelled = StockReceiptSearchArgument.CreateOrderRestricted(order.PrimaryId, order.OrderNumber);
            // The same order restriction with the only-cancelled filter; the receipt is not
            // cancelled, so the list is empty.
            cancelled.SelectedFilter = cancelled.FilterList.Single(f => f.FilterName == "StockReceiptFilterOption_OnlyCanceled");
            Assert.Empty(StockReceiptSearchResultList.Search(cancelled));
        }

        // A packing list is found by its packer and as the packing list of its indent.
        [Fact]
        public void PackingListIsFoundByPackerAndIndent()
        {
            ClientStart.SignIn();
            string packer = "Packer " + UniqueNumber();
            // The indent id is a random number with no indent row behind it; the packing list only
            // stores it.
            long indentId = UniqueNumber();
            ArticleToOrderTests.Execute("INSERT INTO PackingList (PackingListNumber, PackerName, IndentId, DateInsert) VALUES (@Number, @Packer, @IndentId, NOW())",
                "@Number", UniqueNumber(), "@Packer", packer, "@IndentId", indentId);

            var byPacker = PackingListSearchArgument.CreateNonRestrictedDefaultAll();
            byPacker.SearchString = packer;
            var found = Assert.Single(PackingListSearchResultList.Search(byPacker));
            Assert.Equal(indentId, found.IndentId);
            // The indent-restricted search gets the random indent id and the label "A1", and must
            // return the same packing list.
            Assert.Equal(found.PackingListId, Assert.Single(PackingListSearchResultList.Search(PackingListSearchArgument.CreateIndentRestricted(indentId, "A1"))).PackingListId);
        }

        // An indent and its replaced version: the search finds the current one by its full number,
        // customer and the supplier of a finishing (reached through its position), the history search both.
        [Fact]
        public void IndentIsFoundByNumberAndCustomerAndItsHistoryKeepsTheReplacedVersion()
        {
            ClientStart.SignIn();
            var customer = InvoiceTests.NewCustomer();
            long number = UniqueNumber();
            // Same two-version setup as for tenders; both rows get the same customer and an
            // IndentGeneralStatusId of 1, and differ only in IndentSuccessor.
            const string insert = "INSERT INTO Indent (IndentNumberPrefix, IndentNumber, IndentNumberSuffix, IndentSuccessor, CustomerId, CustomerName, IndentGeneralStatusId, DateInsert) VALUES ('I', @Number, '-S', @Successor, @CustomerId, @CustomerName, 1, NOW())";
            ArticleToOrderTests.Execute(insert, "@Number", number, "@Successor", 1L, "@CustomerId", customer.CustomerId, "@CustomerName", customer.Name);
            ArticleToOrderTests.Execute(insert, "@Number", number, "@Successor", 0L, "@CustomerId", customer.CustomerId, "@CustomerName", customer.Name);

            // Here the search string goes straight into the factory; a partial number such as
            // I123456789- must give only the current version, I123456789-S.
            var found = Assert.Single(IndentSearchResultList.Search(IndentSearchArgument.CreateNonRestrictedDefaultAll("I" + number + "-")));
            Assert.Equal("I" + number + "-S", found.IndentNumberFull);
            Assert.Equal(found.PrimaryId, Assert.Single(IndentSearchResultList.Search(IndentSearchArgument.CreateNonRestrictedDefaultAll(customer.Name))).PrimaryId);
            string finishingSupplier = "Finisher " + UniqueNumber();
            // As for tenders, LAST_INSERT_ID() links the betterment to the new position, this time
            // carrying the finishing supplier's name.
            ArticleToOrderTests.Execute("INSERT INTO IndentPosition (IndentId) VALUES (@IndentId); INSERT INTO IndentBetterment (IndentPositionId, SupplierName) VALUES (LAST_INSERT_ID(), @SupplierName)",
                "@IndentId", found.PrimaryId, "@SupplierName", finishingSupplier);
            // With null as the search string, only the advanced supplier option narrows the
            // search.
            var byFinishingSupplier = IndentSearchArgument.CreateNonRestrictedDefaultAll(null);
            byFinishingSupplier.AdvancedSearchOption.SupplierName = finishingSupplier;
            Assert.Equal(found.PrimaryId, Assert.Single(IndentSearchResultList.Search(byFinishingSupplier)).PrimaryId);
            // The history search by full number returns both rows.
            Assert.Equal(2, IndentSearchResultList.Search(IndentSearchArgument.HistoryRestricted(found.IndentNumberFull)).Count);
            Assert.Equal(customer.CustomerId, IndentSearchResultItem.GetByIndentId(found.PrimaryId).CustomerId);
        }

        // The agent filter reaches an advance invoice through the indent it belongs to.
        [Fact]
        public void AdvanceInvoiceIsFoundByTheAgentOfItsIndent()
        {
            ClientStart.SignIn();
            var customer = InvoiceTests.NewCustomer();
            long agentId = UniqueNumber();
            // The indent carries a random agent id; its own id is read from the value the batch's
            // final SELECT returns.
            long indentId = Convert.ToInt64(SecurityData.Execute(
                "INSERT INTO Indent (IndentNumber, IndentSuccessor, CustomerId, CustomerName, AgentId, IndentGeneralStatusId, DateInsert) VALUES (@Number, 0, @CustomerId, @CustomerName, @AgentId, 1, NOW()); SELECT SCOPE_IDENTITY()",
                "Number", UniqueNumber(), "CustomerId", customer.CustomerId, "CustomerName", customer.Name, "AgentId", agentId));
            // The advance invoice id is one above the larger of the highest existing advance
            // invoice id and the indent id: a highest id of 40 and an indent id of 57 give 58. The
            // second statement reads that id back by the indent id.
            long advanceId = Convert.ToInt64(SecurityData.Execute(
                // An id above the indent's, so that the old id comparison cannot match by chance.
                "INSERT INTO AdvancedInvoice (AdvancedInvoiceId, InvoiceNumber, IndentId, CustomerId, SellingPrice) SELECT GREATEST(IFNULL(MAX(AdvancedInvoiceId), 0), @IndentId) + 1, @Number, @IndentId, @CustomerId, 30 FROM AdvancedInvoice; " +
                "SELECT AdvancedInvoiceId FROM AdvancedInvoice WHERE IndentId = @IndentId",
                "Number", UniqueNumber(), "IndentId", indentId, "CustomerId", customer.CustomerId));
            Assert.NotEqual(indentId, advanceId);

            var byAgent = InvoiceSearchArgument.CreateCustomerRestricted(customer.CustomerId, customer.Name);
            // IndentAgentId gets the random agent id, which is stored only on the indent that the
            // advance invoice belongs to.
            byAgent.AdvancedSearchOption.IndentAgentId = agentId;
            var found = Assert.Single(InvoiceSearchResultList.Search(byAgent));
            Assert.Equal(PrimaryReferenceType.AdvancedInvoice, found.PrimaryReferenceType);
            // The found id must be the advance invoice's own id, not the indent's.
            Assert.Equal(advanceId, found.PrimaryId);
        }

        // The invoice's price including used advance invoices keeps its cents.
        [Fact]
        public void InvoicePriceWithAdvanceInvoicesKeepsItsCents()
        {
            ClientStart.SignIn();
            var customer = InvoiceTests.NewCustomer();
            // Selling price 70.25 plus the used advance total 30.15 makes 100.40; both carry
            // cents, so the exact check below fails if the sum is rounded to whole units.
            ArticleToOrderTests.Execute("INSERT INTO Invoice (InvoiceNumber, CustomerId, CustomerName, SellingPrice, AdvanceInvoiceUsedSellingPriceTotal, BuyingPrice) VALUES (@Number, @CustomerId, @CustomerName, 70.25, 30.15, 60)",
                "@Number", UniqueNumber(), "@CustomerId", customer.CustomerId, "@CustomerName", customer.Name);
            var invoice = Assert.Single(InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(customer.CustomerId, customer.Name)));
            Assert.Equal(100.40m, invoice.SellingPriceWithAdvancedInvoiceSellingPrice);
        }
    }
}
