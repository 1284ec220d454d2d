using System.Globalization;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    // F1: packing lists from indents.
    public class PackingListTests
    {
        // A saved indent with one position of a new article and a new customer.
        internal static Indent NewSavedIndent()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            return IndentTests.NewIndentWithPosition().Save();
        }

        // The packing list proposed for an indent takes the indent and its position.
        [Fact]
        public void PackingListFromIndentTakesIndentPosition()
        {
            var indent = NewSavedIndent();
            var packingList = PackingListFactory.CreateFromIndent(indent.IndentId);
            Assert.Equal(indent.IndentId, packingList.IndentId);
            var position = Assert.Single(packingList.PackingListPositions);
            Assert.Equal(((IndentPosition)indent.IndentPositions[0]).ArticleNumber, position.ArticleNumber);
        }
    }
}
