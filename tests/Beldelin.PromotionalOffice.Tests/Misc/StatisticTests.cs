/*
 * Builds business data with helpers from other test classes, or inserts rows by SQL, then checks
 * the statistic lists and items computed from it. xUnit makes a new instance for each test, so the
 * constructor signs in and sets the German culture before every test. Most checks pick out the
 * test's own row by a unique article number, variant or customer. Counts use at-least comparisons
 * where other data in the database can add to them.
 */
using System;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.StartScreen;
using Beldelin.PromotionalOffice.Library.Models.StatisticManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.Statics;
using Beldelin.PromotionalOffice.Tests.Security;
using Beldelin.PromotionalOffice.Tests.Articles;
using Beldelin.PromotionalOffice.Tests.Billing;
using Beldelin.PromotionalOffice.Tests.Start;
using Beldelin.PromotionalOffice.Tests.Stock;
using Beldelin.PromotionalOffice.Tests.TendersIndents;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // The statistics: turnover on articles of tenders, indents, purchase orders and invoices,
    // the indent statistic, the invoice position and betterment statistics and the stock statistics.
    public class StatisticTests
    {
        public StatisticTests()
        {
            ClientStart.SignIn();
            // Sets the culture of the test thread only, for every test in this class.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        private static TurnoverOnArticleGetListCriteria Criteria(string searchString)
        {
            // CreateDefault returns a base criteria type, so the result is cast to set the search
            // string.
            var criteria = (TurnoverOnArticleGetListCriteria)TurnoverOnArticleGetListCriteria.CreateDefault();
            criteria.SearchString = searchString;
            return criteria;
        }

        [Fact]
        public void TurnoverOnArticlesSumsTheArticlesOfTendersIndentsAndOrders()
        {
            var tenderPosition = TenderTests.SavedTender().TenderPositions[0];
            // The saved tender's first position is expected to give one row with quantity 10 and
            // its supplier.
            var tendered = Assert.Single(TurnoverOnArticleTenderList.GetList(Criteria(tenderPosition.ArticleNumber)));
            Assert.Equal(10m, tendered.Quantity.Amount);
            Assert.Equal(tenderPosition.SupplierName, tendered.SupplierName);

            var indentPosition = IndentTests.NewIndentWithPosition().Save().IndentPositions[0];
            // Two selling prices of one piece for the variant do not multiply the sums.
            for (int i = 0; i < 2; i++)
                SecurityData.Execute("INSERT INTO Relay (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay) VALUES (@Lacs, 14, 1, 1, 1, 1)", "Lacs", indentPosition.LinkArticleColorSizeId);
            // With the two relay rows added just above, the variant still gives a single row with
            // quantity 10.
            var indented = Assert.Single(TurnoverOnArticleIndentList.GetList(Criteria(indentPosition.ArticleNumber)));
            Assert.Equal(indentPosition.LinkArticleColorSizeId, indented.LinkArticleColorSizeId);
            Assert.Equal(10m, indented.Quantity.Amount);

            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("ST-"), "Statistic pen");
            // The stock order for 40 pieces gives one purchase order row of 40.
            OrderTests.NewSavedStockOrder(article, 40);
            Assert.Equal(40m, Assert.Single(TurnoverOnArticlePurchaseOrderList.GetList(Criteria(article.ArticleNumber))).Quantity.Amount);
            // The article was never invoiced.
            Assert.Empty(TurnoverOnArticleInvoiceList.GetList(Criteria(article.ArticleNumber)));
        }

        // Indents of one week, read per day, are merged into one item of that week.
        [Fact]
        public void IndentStatisticShowsANewOpenIndentInItsWeek()
        {
            IndentTests.NewIndentWithPosition().Save();
            var statistic = IndentStatisticObject.GetStatistic();
            Assert.True(statistic.OpenIndentsCount >= 1);
            // Picks the week that contains today: WeekDate is on or before today, and today is
            // earlier than WeekDate plus 7 days.
            var thisWeek = Assert.Single(statistic.IndentStatisticList, i => i.WeekDate <= DateTime.Today && DateTime.Today < i.WeekDate.AddDays(7));
            Assert.True(thisWeek.IndentCount >= 1);
        }

        [Fact]
        public void InvoicePositionStatisticListsTheMonthsInvoicesAndNoBetterments()
        {
            var invoice = InvoiceTests.NewSavedInvoice(50m);
            var parameter = InvoicePositionStatisticCollection.InvoicePositionStatisticParameter.Create();
            // The range runs from two months back to tomorrow, so an invoice saved today lies
            // inside it.
            parameter.FromDate = DateTime.Today.AddMonths(-2);
            parameter.TillDate = DateTime.Today.AddDays(1);
            // The position is found by the invoice's customer name. It carries the price of 50 and
            // a quantity of 2.
            var position = Assert.Single(StatisticFactory.GetInvoicePositionStatistic(parameter), p => p.CustomerName == invoice.CustomerName);
            Assert.Equal(50m, position.SellingPricePosition);
            Assert.Equal(2m, position.Quantity.Amount);
            // Running the statistic leaves the parameter's FromDate unchanged.
            Assert.Equal(DateTime.Today.AddMonths(-2), parameter.FromDate);
            // A plain invoice gives no row in the betterment statistic.
            Assert.DoesNotContain(StatisticFactory.GetInvoiceBettermentStatistic(parameter), p => p.CustomerName == invoice.CustomerName);
        }

        [Fact]
        public void StockStatisticsShowAVariantsMovementsOfTheMonthAndItsStock()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("ST-"), "Stock pen");
            long lacs = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            // Reserves a storage area for the new variant at the main storage location. Its id is
            // used to book stock.
            int areaId = StorageLocation.CreateAndReserveAreaForArticle(ArticleToOrderTests.MainStorageLocationId, lacs, 0);
            // Stock taking sets the variant's stock to 12 in the article's purchase order base
            // unit.
            StockOverviewList.ChangeStockAmount(lacs, areaId, ArticleToOrderTests.MainStorageLocationId, article.PurchaseOrderBaseQuantity.CreateNewWithAmount(12), "stock taking");

            // A variant without betterments is expected, and its order number is the article
            // number.
            var item = Assert.Single(StatisticFactory.GetStorageStatistic(StorageStatisticCollection.StorageStatisticParameter.Create()), i => i.LinkArticleSizeId == lacs);
            Assert.False(item.WithBetterments);
            Assert.Equal(article.ArticleNumber, item.OrderNumber);
            // Stock at the start of the year: what is there now less this year's movements.
            Assert.Equal(0m, item.StartQuantity.Amount);
            // StorageStatisticItem has a property for each month, named in the invariant culture's
            // English month names. The current month's name picks the property, which is then read
            // by reflection.
            string month = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(DateTime.Today.Month);
            // The 12 pieces of stock taking count as this month's movement.
            Assert.Equal(12m, ((Quantity)typeof(StorageStatisticItem).GetProperty(month).GetValue(item)).Amount);

            var value = Assert.Single(StatisticFactory.GetStorageValueStatistic(), i => i.ArticleNumber == article.ArticleNumber);
            // The value statistic shows the same 12 pieces as stock without betterment.
            Assert.Equal(12m, value.StorageQuantityWithoutBetterment.Amount);
        }

        // Turnover rows (written by billing; made here by SQL) are listed by customer and by date.
        [Fact]
        public void TurnoverDataIsListedByCustomerAndByDate()
        {
            var customer = InvoiceTests.NewCustomer();
            // Spreads test days by customer id: customer 4321 gives 4321 % 3000 = 1321 days after
            // the fixed base day. Different customers then rarely share a day.
            var day = new DateTime(1990, 1, 1).AddDays(customer.CustomerId % 3000);
            ArticleToOrderTests.Execute("INSERT INTO TurnoverData (DateInsert, TurnoverSourceTypeId, TurnoverSourceId, TurnoverSourceNumber, BuyingPrice, SellingPrice, CustomerId) VALUES (@Day, 11, 7, 'R-7', 60, 100, @CustomerId)",
                "@Day", day, "@CustomerId", customer.CustomerId);

            // GetListByDate is given the by-customer parameter object and is expected to return
            // this customer's single row.
            var turnover = Assert.Single(TurnoverDataList.GetListByDate(new TurnoverDataList.TurnoverDataListGetListByCustomerId { CustomerId = customer.CustomerId }));
            Assert.Equal("R-7", turnover.TurnoverSourceNumber);
            Assert.Equal(100m, turnover.SellingPrice);
            // The one-day window from day to day plus one must contain the inserted row with its
            // buying price of 60.
            var byDate = TurnoverDataList.GetListByDate(new TurnoverDataList.TurnoverDataListGetListByDateParameter { StartDate = day, EndDate = day.AddDays(1) });
            Assert.Equal(60m, Assert.Single(byDate, t => t.CustomerId == customer.CustomerId).BuyingPrice);
        }

        [Fact]
        public void StartScreenListsTheUsersDueCustomerEventAndControlDataAreRead()
        {
            var customer = InvoiceTests.NewCustomer();
            string eventName = ArticleTests.UniqueNumber("Call ");
            // The event was due yesterday, so it is expected among the start screen's tasks, owned
            // by the customer.
            ArticleToOrderTests.Execute("INSERT INTO LinkCustomerCustomerUserEvent (CustomerId, UserId, AgentId, CustomerUserEventNameBackup, SollEndDate) VALUES (@CustomerId, 1, 1, @Name, @Due)",
                "@CustomerId", customer.CustomerId, "@Name", eventName, "@Due", DateTime.Today.AddDays(-1));
            // A tender saved today gives the start screen a tender day entry for today. It also
            // gives at least one tender that is not deleted.
            TenderTests.SavedTender();

            var start = StartScreenStatistikObject.Get();
            var task = Assert.Single(start.TaskList, t => t.TaskName == eventName);
            Assert.Equal(customer.CustomerId, task.TaskOwnerId);
            Assert.Equal(PrimaryReferenceType.CustomerUserEvent, task.TaskOwnerType);
            Assert.Contains(start.TenderDayStatisticList, d => d.Date == DateTime.Today);
            Assert.True(StatisticFactory.GetTurnoverStatisticControlData().TotalNotDeletedTenders >= 1);
        }

        [Fact]
        public void BettermentStatisticTotalsAddTheirOwnSideOfTheSetupCost()
        {
            // Neither total is read from the database; both are computed on a filled-in item.
            var item = new InvoiceBettermentStatisticItem
            {
                SellingPricePosition = 50m, QuantityPriceValue = new Quantity(100m, ""), Quantity = new Quantity(300m, ""),
                DiscountValue = 10m, SetupCostVK = 20m, SetupCostEK = 5m,
                BuyingPricePosition = 30m, BuyingPriceBaseQuantity = new Quantity(100m, "")
            };
            // The expected values fit 50 × 300 / 100 = 150, plus the selling setup cost of 20,
            // less the 10 discount taken as a percentage: 170 × 0.9 = 153. On the buying side, 30
            // × 300 / 100 = 90 plus the buying setup cost of 5 gives 95.
            Assert.Equal(153m, item.SellingPricePositionTotalWithDiscount);
            Assert.Equal(95m, item.BuyingPricePositionTotal);
        }
        [Fact]
        public void StockStatisticGivesAFinishedVariantItsSellingPrice()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("ST-"), "Finished pen");
            long first = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            // Removes the selling price rows of the first variant, so only the new variant has
            // one.
            SecurityData.Execute("DELETE FROM Relay WHERE TargetId = @Lacs AND PrimaryReferenceTypeId = 14", "Lacs", first);
            // A second variant, so that its id differs from the article's.
            long lacs = Convert.ToInt64(SecurityData.Execute("INSERT INTO LinkArticleColorSize (ColorId, SizeId, ArticleId) SELECT ColorId, SizeId, ArticleId FROM LinkArticleColorSize WHERE LinkArticleColorSizeId = @Lacs; SELECT LAST_INSERT_ID()", "Lacs", first));
            // The ids must differ; otherwise a lookup that mixed up article id and variant id
            // would still pass.
            Assert.NotEqual(article.ArticleId, lacs);
            SecurityData.Execute("INSERT INTO Relay (TargetId, PrimaryReferenceTypeId, Price, CurrencyId, Quantity, IsSellingRelay) VALUES (@Lacs, 14, 7.5, 1, 1, 1)", "Lacs", lacs);
            // Books 5 pieces in the article's purchase base unit straight into the stock rotation
            // for the new variant, timed now.
            ArticleToOrderTests.Execute("INSERT INTO StockRotation (StorageLocationId, StorageAreaId, LinkArticleColorSizeId, PrimaryReferenceTypeId, DifferenceAmount, DifferenceUnit, NewQuantityAmount, NewQuantityUnit, UpdateTime, HandleLacs) " +
                "SELECT @Location, 0, @Lacs, 0, 5, PurchaseOrderBaseQuantityUnit, 5, PurchaseOrderBaseQuantityUnit, @Now, @Lacs FROM Article WHERE ArticleId = @ArticleId",
                "@Location", ArticleToOrderTests.MainStorageLocationId, "@Lacs", lacs, "@Now", DateTime.Now, "@ArticleId", article.ArticleId);

            // The variant is expected as a row with betterments, priced at the 7.5 selling price
            // inserted above.
            var item = Assert.Single(StatisticFactory.GetStorageStatistic(StorageStatisticCollection.StorageStatisticParameter.Create()),
                i => i.LinkArticleSizeId == lacs && i.WithBetterments);
            Assert.Equal(7.5m, item.Price);
        }
    }
}
