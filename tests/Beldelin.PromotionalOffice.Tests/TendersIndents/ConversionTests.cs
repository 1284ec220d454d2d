/*
 * Turns a tender into an indent and an indent into a tender, makes a sample indent from a tender
 * and closes a tender through an indent's save, building the data with the TenderTests and
 * IndentTests helpers. The expired-tender test grants role 1 the conversion action with a direct
 * insert and removes it again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Library.Security.Authorization;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    // An indent saved for a tender closes the tender (CloseTendersCommand through the tenders to
    // change); a sample indent is made from a tender, an indent converted to a tender and a tender to an
    // indent, an expired one only when a role of the user grants that action. Converting an empty
    // selection is refused.
    public class ConversionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test runs signed in and with the
        /// de-DE culture.
        /// </summary>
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
            // The tender is registered on the indent and CloseTenderEventsOnSave is set, so the
            // save closes it; the latest tender revision is read to see the closed flag.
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
            // The sample is expected with indent category 2 and one position of quantity 1.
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
        public void TenderIsConvertedToIndentAndAnExpiredOneOnlyWithTheRight()
        {
            var tender = TenderTests.SavedTender();
            var indent = Indent.ConvertTenderToIndent(new List<long> { tender.TenderId });
            // The converted indent takes over the tender's customer and its one position's article
            // number.
            Assert.Equal(tender.CustomerId, indent.CustomerId);
            Assert.Equal(tender.TenderPositions[0].ArticleNumber, Assert.Single(indent.IndentPositions).ArticleNumber);

            var expired = Tender.GetLatestTender(TenderTests.SavedTender().TenderId);
            // A validity that ended yesterday makes the tender expired, so the first conversion
            // throws InvalidDataException while role 1 lacks the action.
            expired.ValidUpToDateTime = DateTime.Today.AddDays(-1);
            expired = expired.Save();
            var ids = new List<long> { expired.TenderId };
            Assert.Equal("TenderExpiredMessageOnConvert", Assert.Throws<System.IO.InvalidDataException>(() => Indent.ConvertTenderToIndent(ids)).Message);
            // The administrator's role 1 is granted the action for this conversion only.
            SecurityData.Execute("INSERT INTO UserRoles_EndUserActions (RoleId, EndUserActionId) SELECT 1, EndUserActionId FROM EndUserAction WHERE EndUserActionGuid = @Guid", "Guid", EndUserActions.ConvertExpiredTenderActionId);
            // The finally block deletes the same role-action row, so role 1 loses the grant even
            // when the conversion or the assertion fails, and later tests run with the prior
            // rights.
            try
            {
                Assert.Equal(expired.CustomerId, Indent.ConvertTenderToIndent(ids).CustomerId);
            }
            finally
            {
                SecurityData.Execute("DELETE FROM UserRoles_EndUserActions WHERE RoleId = 1 AND EndUserActionId IN (SELECT EndUserActionId FROM EndUserAction WHERE EndUserActionGuid = @Guid)", "Guid", EndUserActions.ConvertExpiredTenderActionId);
            }
        }

        [Fact]
        public void ConvertingNoTendersIsRefused()
        {
            Assert.Equal("NoTendersSelected", Assert.Throws<InvalidOperationException>(() => Indent.ConvertTenderToIndent(new List<long>())).Message);
        }
    }
}
