using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.TendersIndents
{
    public class ScratchTenderPosition
    {
        [Fact]
        public void Scratch()
        {
            ClientStart.SignIn();
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            var dispatchType = DispatchTypeEdit.CreateNew();
            dispatchType.Show = "Post";
            dispatchType.Description = "Parcel post";
            dispatchType = dispatchType.Save();
            var customer = Customer.NewCustomer();
            customer.Name = "Tender customer " + Guid.NewGuid().ToString("N").Substring(0, 10);
            customer.ContactPersons[0].LastName = "Miller";
            customer = customer.Save();
            var article = Articles.ArticleTests.NewSavedArticle("A" + Guid.NewGuid().ToString("N").Substring(0, 8), "Pen");

            var tender = Tender.NewTender();
            tender.SetCustomer(customer.CustomerId);
            tender.TenderCategoriesId = 1;
            tender.DispatchTypeId = dispatchType.DispatchTypeId;
            tender.NumberRangeId = Guid.NewGuid();
            var position = tender.AddNewTenderPosition(article.ArticleColorSizes[0].LinkArticleColorSizeId, new Quantity(100m, ""));
            Assert.True(tender.IsValid, string.Join("; ", tender.BrokenRulesCollection.Select(r => r.Description)) + "|" + string.Join("; ", position.BrokenRulesCollection.Select(r => r.Property + ":" + r.Description)));
            tender = tender.Save();
            var loaded = Tender.GetLatestTender(tender.TenderId);
            Assert.Single(loaded.TenderPositions);
        }
    }
}
