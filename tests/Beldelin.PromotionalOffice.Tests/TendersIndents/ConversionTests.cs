using System;
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // D2: an indent saved for a tender closes the tender (CloseTendersCommand through the tenders to
    // change); a sample indent is made from a tender, an indent converted to a tender. Converting an
    // empty selection is refused.
    public class ConversionTests
    {
        public ConversionTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        [Fact]
        public void IndentSavedForTenderClosesTender()
        {
            var tender = TenderTests.SavedTender();
            var indent = IndentTests.NewIndentWithPosition();
            indent.AddTenderToChangeEventsId(tender.TenderId);
            indent.CloseTenderEventsOnSave = true;
            indent.Save();
            Assert.True(Tender.GetLatestTender(tender.TenderId).IsClosed);
        }

        [Fact]
        public void SampleIndentIsCreatedFromTender()
        {
            var tender = TenderTests.SavedTender();
            var sample = Indent.CreateSampleFromTender(tender.TenderId);
            Assert.Equal(2, sample.IndentCategoriesId);
            Assert.Equal(1m, Assert.Single(sample.IndentPositions).Quantity.Amount);
        }

        [Fact]
        public void IndentIsConvertedToTender()
        {
            var indent = IndentTests.NewIndentWithPosition().Save();
            var tender = Tender.ConvertIndentToTender(indent.IndentId);
            tender.TenderCategoriesId = 1;
            tender = tender.Save();
            var loaded = Tender.GetLatestTender(tender.TenderId);
            Assert.Equal(indent.CustomerId, loaded.CustomerId);
            Assert.Equal(indent.IndentPositions[0].ArticleNumber, Assert.Single(loaded.TenderPositions).ArticleNumber);
        }

        [Fact]
        public void ConvertingNoTendersIsRefused()
        {
            Assert.Equal("NoTendersSelected", Assert.Throws<InvalidOperationException>(() => Indent.ConvertTenderToIndent(new List<long>())).Message);
        }
    }
}
