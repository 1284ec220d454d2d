/*
 * Tests article prices: buying and selling tiers, stock price history, future price changes,
 * turnover rows, special prices per price group and wanted margins. Most tests build an article
 * with buying tiers, save it and read tiers through Prices, which orders them by unit count so
 * that arrays compare in a fixed order. The calculations are chained, so each expected array
 * follows from the one before it. Some checks read the database directly: turnover rows are
 * inserted with SQL, and a child tier list is built from a stored procedure through a non-public
 * factory method reached by reflection. Rows in shared tables, such as wanted margins, are removed
 * again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Articles
{
    // A variant's buying tiers and minimum stock amounts are saved, selling tiers calculated from them, prices changed and
    // buying tiers calculated back; stock prices keep their history; special prices of a price group
    // and the wanted margin of a buying total are found; a special price tier's dates are checked together;
    // future price changes apply from their date;
    // turnover is listed by date and customer.
    public class PriceTests
    {
        /// <summary>
        /// Runs before every test; the de-DE culture keeps culture-dependent formatting the same
        /// everywhere.
        /// </summary>
        public PriceTests()
        {
            ClientStart.SignIn();
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        }

        /// <summary>
        /// Adds one tier through IBindingList.AddNew with the given unit count and price; here it
        /// is only used for buying tiers.
        /// </summary>
        private static void AddTier(RelayList relays, long amountOfUnits, decimal price)
        {
            var relay = (Relay)((System.ComponentModel.IBindingList)relays).AddNew();
            relay.AmountOfUnits = amountOfUnits;
            relay.Price = price;
        }

        /// <summary>
        /// Reads a variant's tiers, keeps the buying or the selling ones and orders them by unit
        /// count, so the result is {price at 1, price at 100} for the tiers below.
        /// </summary>
        private static decimal[] Prices(long lacsId, bool selling)
        {
            return RelayList.GetList(lacsId).Where(r => r.IsSellingRelay == selling).OrderBy(r => r.AmountOfUnits).Select(r => r.Price).ToArray();
        }

        [Fact]
        public void TiersAreSavedCalculatedAndChanged()
        {
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("P-");
            // Buying tiers of 1 unit at 2.00 and 100 units at 1.50; every later price is traced
            // from these.
            AddTier(article.ArticleColorSizes[0].BuyingRelays, 1, 2.00m);
            AddTier(article.ArticleColorSizes[0].BuyingRelays, 100, 1.50m);
            article.ArticleColorSizes[0].CurrentStockPrice = 1.20m;
            // A minimum stock of 25 in the article's base unit at storage location 7.
            var minimum = article.ArticleColorSizes[0].ArticleMinimumAmounts.AddNew();
            minimum.StorageLocationId = 7;
            minimum.MinimumStockQuantity = new Quantity(25, article.ArticleBaseUnit);
            article = article.Save();
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            Assert.Equal(new[] { 2.00m, 1.50m }, Prices(lacsId, false));
            Assert.Equal(1.20m, article.ArticleColorSizes[0].CurrentStockPrice);

            // Selling tiers derived with 50: 2.00 × 1.5 = 3.00 and 1.50 × 1.5 = 2.25.
            RelayList.CalculateSellingRelays(article.ArticleId, 50);
            Assert.Equal(new[] { 3.00m, 2.25m }, Prices(lacsId, true));
            // A change of 10 percent: 3.00 × 1.1 = 3.30 and 2.25 × 1.1 = 2.475, with the third
            // decimal kept.
            RelayList.ChangePrices(article.ArticleId, 10, true, true);
            Assert.Equal(new[] { 3.30m, 2.475m }, Prices(lacsId, true));
            // With the flag false, −0.5 is taken as an amount: 3.30 − 0.5 = 2.80 and 2.475 − 0.5 =
            // 1.975.
            RelayList.ChangePrices(article.ArticleId, -0.5m, false, true);
            Assert.Equal(new[] { 2.80m, 1.975m }, Prices(lacsId, true));
            // Buying tiers back from selling with 40: 2.80 × 0.6 = 1.68 and 1.975 × 0.6 = 1.185,
            // so 40 percent is taken off the selling price rather than the 50 markup being undone.
            RelayList.CalculateBuyingRelays(article.ArticleId, 40);
            Assert.Equal(new[] { 1.68m, 1.185m }, Prices(lacsId, false));

            // GetPrice uses the tier of the highest threshold reached: 150 reaches the 100 tier at
            // 1.975, while 99 reaches only the 1 tier at 2.80.
            var withFuture = RelayList.GetListWithFuture(lacsId, DateTime.Today);
            Assert.Equal(1.975m, withFuture.GetPrice(150m, true));
            Assert.Equal(2.80m, withFuture.GetPrice(99m, true));

            article = Article.GetArticle(article.ArticleId);
            Assert.Equal(25m, Assert.Single(article.ArticleColorSizes[0].ArticleMinimumAmounts).MinimumStockQuantity.Amount);
            // A minimum of 0 removes the row on save, as the empty list afterwards shows.
            article.ArticleColorSizes[0].ArticleMinimumAmounts[0].MinimumStockQuantity = new Quantity(0, article.ArticleBaseUnit);
            article.ArticleColorSizes[0].CurrentStockPrice = 1.30m;
            article = article.Save();
            Assert.Equal(1.30m, article.ArticleColorSizes[0].CurrentStockPrice);
            Assert.Empty(article.ArticleColorSizes[0].ArticleMinimumAmounts);
            // The history keeps the first price 1.20 next to the new 1.30; sorting makes the check
            // independent of read order.
            Assert.Equal(new[] { 1.20m, 1.30m }, StockPriceList.GetList(lacsId).Select(p => p.StockPrice).OrderBy(p => p).ToArray());
        }

        // Changes planned in the future-price dialog (a new price, a removed tier, a new tier) apply
        // from their date on.
        [Fact]
        public void FuturePriceChangesApplyFromTheirDate()
        {
            var article = Article.NewArticle();
            article.SetNewMainSupplier(ArticleTests.NewSupplierId());
            article.ArticleNumber = ArticleTests.UniqueNumber("F-");
            AddTier(article.ArticleColorSizes[0].BuyingRelays, 1, 2.00m);
            AddTier(article.ArticleColorSizes[0].BuyingRelays, 100, 1.50m);
            article = article.Save();
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            DateTime changeDate = DateTime.Today.AddDays(10);

            // The dialog is opened for the variant, and each buying row is found by its current
            // unit count.
            var dialog = FutureRelayDialogFactory.CreateByLacsId(lacsId);
            var first = dialog.BuyingRelays.Single(r => r.CurrentAmount == 1);
            first.ChangeDate = changeDate;
            first.FuturePrice = 1.80m;
            var second = dialog.BuyingRelays.Single(r => r.CurrentAmount == 100);
            second.ChangeDate = changeDate;
            // The 100 tier is marked for removal from the change date, and a 500 tier at 1.00 is
            // added from the same date.
            second.ToDelete = true;
            var added = dialog.BuyingRelays.AddNew();
            added.FutureAmount = 500;
            added.FuturePrice = 1.00m;
            added.ChangeDate = changeDate;
            dialog = dialog.Save();
            Assert.Equal(1.80m, dialog.BuyingRelays.Single(r => r.CurrentAmount == 1).FuturePrice);

            // Today the old tiers still apply, so 150 units cost 1.50.
            Assert.Equal(1.50m, RelayList.GetListWithFuture(lacsId, DateTime.Today).GetPrice(150m, false));
            // From the change date the tiers are 1 and 500: 150 falls back to the 1 tier at its
            // new 1.80, and 600 reaches 1.00.
            var future = RelayList.GetListWithFuture(lacsId, changeDate);
            Assert.Equal(new[] { 1L, 500L }, future.Select(r => r.AmountOfUnits).OrderBy(a => a).ToArray());
            Assert.Equal(1.80m, future.GetPrice(150m, false));
            Assert.Equal(1.00m, future.GetPrice(600m, false));

            // A list read as a child from the tiers' rows (as the article of the day reads it) applies them too.
            RelayList child;
            // The child list is built the way a parent's reader would build it: the stored
            // procedure's rows go to the non-public static GetRelayList through reflection.
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.Connection.CreateCommand())
            {
                cmd.CommandText = "_Relay_GetByOwner";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@OwnerId", lacsId);
                cmd.Parameters.AddWithValue("@PrimaryReferenceTypeId", 14);
                using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                {
                    child = (RelayList)typeof(RelayList).GetMethod("GetRelayList", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { dr });
                }
            }
            // The overload that takes a date gives the same 1.80 for 150 units on the change date
            // as the future-aware list does.
            Assert.Equal(1.80m, child.GetPrice(150L, false, changeDate));
        }

        // Turnover rows (as invoices write them) are listed by date range, the end date excluded,
        // and by customer.
        [Fact]
        public void TurnoverIsListedByDateRangeAndCustomer()
        {
            // A random id between 1,000,000 and int.MaxValue keeps these rows apart from other
            // customers' turnover.
            long customerId = new Random().Next(1000000, int.MaxValue);
            // Three rows on 1, 15 and 31 January 1990 with buying 10 and selling 15; the day also
            // serves as source id, so the rows can be told apart.
            foreach (int day in new[] { 1, 15, 31 })
            {
                using (var cm = Database.GetConnectionManager())
                using (var cmd = cm.Connection.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO TurnoverData (DateInsert, TurnoverSourceTypeId, TurnoverSourceId, TurnoverSourceNumber, BuyingPrice, SellingPrice, CustomerId) VALUES (@DateInsert, 11, @Day, 'R', 10, 15, @CustomerId)";
                    cmd.Parameters.AddWithValue("@DateInsert", new DateTime(1990, 1, day));
                    cmd.Parameters.AddWithValue("@Day", day);
                    cmd.Parameters.AddWithValue("@CustomerId", customerId);
                    cmd.ExecuteNonQuery();
                }
            }

            // The range from 1 to 31 January leaves out the end day, so this customer's rows from
            // days 1 and 15 are returned.
            var byDate = TurnoverDataList.GetListByDate(new TurnoverDataList.TurnoverDataListGetListByDateParameter
                { StartDate = (PODate)new DateTime(1990, 1, 1), EndDate = (PODate)new DateTime(1990, 1, 31) });
            Assert.Equal(new[] { 1L, 15L }, byDate.Where(t => t.CustomerId == customerId).Select(t => t.TurnoverSourceId).ToArray());
            // By customer, all three rows are returned, and the third has a margin of 15 − 10 = 5.
            var byCustomer = TurnoverDataList.GetListByDate(new TurnoverDataList.TurnoverDataListGetListByCustomerId { CustomerId = customerId });
            Assert.Equal(3, byCustomer.Count);
            Assert.Equal(5m, byCustomer[2].MarginEuro);
        }

        [Fact]
        public void PriceGroupSpecialPricesApplyWhenTheCustomerHasNone()
        {
            var article = ArticleTests.NewSavedArticle(ArticleTests.UniqueNumber("Q-"), "Shirt");
            long lacsId = article.ArticleColorSizes[0].LinkArticleColorSizeId;
            long priceGroupSignId = new Random().Next(1000000, int.MaxValue);
            var prices = SpecialPriceList.CreateNew();
            // Two tiers: 1 unit at 5.00 per piece, and 100 units at a complete price of 300.00,
            // which is spread over the quantity asked for, so 150 pieces give 300 / 150 = 2.00.
            foreach (var tier in new[] { Tuple.Create(1L, 5.00m, false), Tuple.Create(100L, 300.00m, true) })
            {
                var item = (SpecialPriceItem)((System.ComponentModel.IBindingList)prices).AddNew();
                item.LacsId = lacsId;
                item.PriceGroupSignId = priceGroupSignId;
                item.Quantity = tier.Item1;
                item.Price = tier.Item2;
                item.IsCompletePrice = tier.Item3;
                item.ValidFrom = new PODate(DateTime.Today.AddDays(-1));
                item.ValidTill = new PODate(DateTime.Today.AddDays(30));
            }
            prices.Save();

            // With this group both tiers come back; with an empty group list none do.
            var forCalculation = SpecialPriceList.GetForCalculation(lacsId, 0, new List<long> { priceGroupSignId });
            Assert.Equal(2, forCalculation.Count);
            // 50 pieces reach only the 1-unit tier, at 5.00.
            Assert.Equal(5.00m, forCalculation.GetPrice(50, DateTime.Today));
            Assert.Equal(2.00m, forCalculation.GetPrice(150, DateTime.Today));
            // Sixty days on lies past ValidTill, so no tier applies and the price is 0.
            Assert.Equal(0m, forCalculation.GetPrice(50, DateTime.Today.AddDays(60)));
            Assert.Empty(SpecialPriceList.GetForCalculation(lacsId, 0, new List<long>()));

            // A second group priced from 50 pieces on only gives no price below 50.
            long otherGroupId = priceGroupSignId + 1;
            var other = SpecialPriceList.CreateNew();
            var from50 = (SpecialPriceItem)((System.ComponentModel.IBindingList)other).AddNew();
            from50.LacsId = lacsId;
            from50.PriceGroupSignId = otherGroupId;
            from50.Quantity = 50;
            from50.Price = 4.00m;
            from50.ValidFrom = new PODate(DateTime.Today.AddDays(-1));
            from50.ValidTill = new PODate(DateTime.Today.AddDays(30));
            other.Save();
            // With both groups, 10 pieces reach only the first group's 1-unit tier, so 5.00 is
            // returned.
            Assert.Equal(5.00m, SpecialPriceList.GetForCalculation(lacsId, 0, new List<long> { priceGroupSignId, otherGroupId }).GetPrice(10, DateTime.Today));
        }

        // A tier whose start date lies after its end date is invalid until the end date is moved later.
        [Fact]
        public void MovingTheEndDateLaterClearsTheStartDateError()
        {
            var item = ArticleAssignedSpecialPriceDialogPriceItem.CreateNew();
            item.Quantity = 10;
            item.ValidTill = DateTime.Today;
            item.ValidFrom = DateTime.Today.AddDays(5);
            Assert.False(item.IsValid);
            // Only ValidTill changes, yet IsValid turns true, so the start-date rule is checked
            // again when the end date moves.
            item.ValidTill = DateTime.Today.AddDays(10);
            Assert.True(item.IsValid);
        }

        [Fact]
        public void WantedMarginIsTheOneOfTheHighestThresholdReached()
        {
            var margins = MarginCalculationList.GetList();
            var item = (MarginCalculationItem)((System.ComponentModel.IBindingList)margins).AddNew();
            // A threshold of 900,000,000 lets 900,000,001 reach it, and the finally removes the
            // row from the shared table even if an assertion fails.
            item.PositionTotalBuyingPrice = 900000000m;
            item.WantedMargin = 12.5m;
            margins = margins.Save();
            try
            {
                Assert.Equal(12.5m, MarginCalculationList.GetMarginForPositionBuyingPrice(900000001m));
                // 899,999,999 stays below the new threshold, so it must not get 12.5.
                Assert.NotEqual(12.5m, MarginCalculationList.GetMarginForPositionBuyingPrice(899999999m));
            }
            finally
            {
                margins.Remove(margins.Single(m => m.PositionTotalBuyingPrice == 900000000m));
                margins.Save();
            }
        }
    }
}
