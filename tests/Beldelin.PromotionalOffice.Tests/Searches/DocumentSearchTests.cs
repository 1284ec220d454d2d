using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Library.SearchModels.Tender;
using Beldelin.PromotionalOffice.Tests.Billing;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.Stock;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Searches
{
    // G3: the document searches over the documents' list views.
    public class DocumentSearchTests
    {
        private static readonly Random Numbers = new Random();

        private static long UniqueNumber()
        {
            return Numbers.Next(100000000, int.MaxValue);
        }

        // A tender and its earlier version (replaced by it: TenderSuccessor set): the search finds
        // the current one by its full number and customer, the history search both.
        [Fact]
        public void TenderIsFoundByNumberAndCustomerAndItsHistoryKeepsTheReplacedVersion()
        {
            ClientStart.SignIn();
            var customer = InvoiceTests.NewCustomer();
            long number = UniqueNumber();
            const string insert = "INSERT INTO Tender (TenderNumberPrefix, TenderNumber, TenderNumberSuffix, TenderSuccessor, CustomerId, DateInsert) VALUES ('T', @Number, '-S', @Successor, @CustomerId, NOW())";
            ArticleToOrderTests.Execute(insert, "@Number", number, "@Successor", 1L, "@CustomerId", customer.CustomerId);
            ArticleToOrderTests.Execute(insert, "@Number", number, "@Successor", 0L, "@CustomerId", customer.CustomerId);

            var byNumber = TenderSearchArgument.CreateNonRestrictedDefaultAll();
            byNumber.SearchString = "T" + number + "-";
            var found = Assert.Single(TenderSearchResultList.Search(byNumber));
            Assert.Equal("T" + number + "-S", found.TenderNumberFull);
            Assert.Equal(customer.Name, found.CustomerName);
            var byCustomer = TenderSearchArgument.CreateNonRestrictedDefaultAll();
            byCustomer.SearchString = customer.Name;
            Assert.Equal(found.TenderId, Assert.Single(TenderSearchResultList.Search(byCustomer)).TenderId);

            Assert.Equal(2, TenderSearchResultList.Search(TenderSearchArgument.HistoryRestricted(found.TenderNumberFull)).Count);
            Assert.Equal(customer.CustomerId, TenderSearchResultItem.GetByTenderId(found.TenderId).CustomerId);
        }

        // A delivery note is found by its customer, not among the cancelled ones, and marking it as
        // exported gives it its export date.
        [Fact]
        public void DeliveryNoteIsFoundAndMarkedAsExported()
        {
            ClientStart.SignIn();
            string customerName = "Delivery customer " + UniqueNumber();
            ArticleToOrderTests.Execute("INSERT INTO Lieferschein (LieferscheinNumberPrefix, LieferscheinNumber, CustomerName, DateInsert) VALUES ('LS', @Number, @CustomerName, NOW())",
                "@Number", UniqueNumber(), "@CustomerName", customerName);

            var search = DeliveryNoteSearchArgument.CreateNonRestrictedDefaultAll();
            search.SearchString = customerName;
            var found = Assert.Single(DeliveryNoteSearchResultList.Search(search));
            Assert.Null(found.ExportDate);
            search.SelectedFilter = search.FilterList.Single(f => f.FilterName == "DeliveryNoteFilterOption_OnlyCanceled");
            Assert.Empty(DeliveryNoteSearchResultList.Search(search));

            DeliveryNoteSearchResultList.MarkAsExported(new List<ExportedMarkerItem> { new ExportedMarkerItem { PrimaryReferenceTypeId = PrimaryReferenceType.Lieferschein, PrimaryId = found.PrimaryId } });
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
            ArticleToOrderTests.Execute("INSERT INTO Invoice (InvoiceNumber, CustomerId, CustomerName, SellingPrice) VALUES (@Number, @CustomerId, @CustomerName, 100)",
                "@Number", invoiceNumber, "@CustomerId", customer.CustomerId, "@CustomerName", customer.Name);
            var invoice = Assert.Single(InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(customer.CustomerId, customer.Name)));
            ArticleToOrderTests.Execute("INSERT INTO AdvancedInvoice (InvoiceNumber, CustomerId, SellingPrice) VALUES (@Number, @CustomerId, 30)", "@Number", UniqueNumber(), "@CustomerId", customer.CustomerId);
            ArticleToOrderTests.Execute("INSERT INTO Gutschrift (GutschriftNumber, CustomerId, PrimaryReferenceTypeId, TargetId, BetragNetto, BetragBrutto) VALUES (@Number, @CustomerId, 11, @InvoiceId, 10, 11.9)",
                "@Number", UniqueNumber(), "@CustomerId", customer.CustomerId, "@InvoiceId", invoice.PrimaryId);

            var found = InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateCustomerRestricted(customer.CustomerId, customer.Name));
            Assert.Equal(new[] { PrimaryReferenceType.Invoice, PrimaryReferenceType.AdvancedInvoice, PrimaryReferenceType.Gutschrift }, found.Select(i => i.PrimaryReferenceType));
            Assert.Equal(invoiceNumber, found[0].InvoiceBaseNumber);
            Assert.Equal(10m, found[0].CreditNoteAmount);
            Assert.Equal(customer.Name, found[1].CustomerName);
            Assert.Equal(-10m, found[2].SellingPrice);

            var creditNotes = InvoiceSearchArgument.CreateOnlyCreditNote();
            creditNotes.SearchString = customer.Name;
            Assert.Equal(PrimaryReferenceType.Gutschrift, Assert.Single(InvoiceSearchResultList.Search(creditNotes)).PrimaryReferenceType);
        }
    }
}
