/*
 * Keeps a date-sorted series of quantities per article and reads it as a step function, where each
 * entry's value holds from its date until the next key. Readers look up the value in effect on a
 * date, the minimum over a date range, or a text list of the changes after today.
 * AddQuantityOnDate and MoveIndentQuantityToNow subtract a quantity from a range of dates and then
 * recompute MinimumQuantiy from all values. GetSimpleList builds a reduced copy in which each date
 * carries the smallest quantity reached from that date onward.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    using Common;
    using DataLayer;
    using Devart.Data.SqlServer;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// The base SortedDictionary keeps keys in ascending date order, which the reverse walk and
    /// every "latest key on or before" lookup below rely on. MinimumQuantiy is refreshed only by
    /// the methods here that change values, not by a direct Add.
    /// </summary>
    [Serializable]
    public class FutureStockRotationInfoCollection : SortedDictionary<DateTime, Quantity>
    {
        /// <summary>
        /// Gets or sets the minimum quantity.
        /// </summary>
        /// <value>The minimum quantity.</value>
        public Quantity MinimumQuantiy { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is simple list.
        /// </summary>
        /// <value><c>true</c> if this instance is simple list; otherwise, <c>false</c>.</value>
        public bool IsSimpleList { get; private set; }

        /// <summary>
        /// Gets or sets the article identifier.
        /// </summary>
        public Int64 ArticleId { get; set; }

        /// <summary>
        /// Gets the simple list.
        /// </summary>
        /// <returns></returns>
        public FutureStockRotationInfoCollection GetSimpleList()
        {
            // The copy is built from the latest date backwards, so each kept value is the minimum
            // of all values from its date onward. Example: {d1:5, d2:3, d3:7} yields {d1:3, d3:7}.
            // d3 keeps 7, and d2's lower 3 is carried back to d1 because 5 is not below it, so d2
            // disappears.
            FutureStockRotationInfoCollection result = new FutureStockRotationInfoCollection();

            result.IsSimpleList = true;
            result.ArticleId = ArticleId;

            KeyValuePair<DateTime, Quantity>? last = null;

            foreach (KeyValuePair<DateTime, Quantity> item in this.Reverse())
            {
                if (!last.HasValue)
                {
                    last = item;
                    continue;
                }

                // A strictly lower earlier value closes the current run, so the run's entry is
                // stored. An equal or higher earlier value is absorbed into the run by moving its
                // date back while keeping the lower quantity.
                if (item.Value < last.Value.Value)
                {
                    result.Add(last.Value.Key, last.Value.Value);
                    last = item;
                }
                else
                {
                    last = new KeyValuePair<DateTime, Quantity>(item.Key, last.Value.Value);
                }
            }

            // The run still open when the walk ends begins at the earliest date and has not been
            // stored yet; on an empty collection nothing is added.
            if (last.HasValue)
            {
                result.Add(last.Value.Key, last.Value.Value);
            }

            if (MinimumQuantiy != null)
            {
                result.MinimumQuantiy = MinimumQuantiy.CreateZero();
            }

            // Kept values rise with the date, so this scan settles on the first entry's value (3
            // in the example above) and overrides the CreateZero fallback set just before.
            if (result.Count != 0)
            {
                Quantity minimium = null;
                foreach (KeyValuePair<DateTime, Quantity> item in result)
                {
                    if (minimium == null)
                    {
                        minimium = item.Value;
                    }

                    if (item.Value < minimium)
                    {
                        minimium = item.Value;
                    }
                }

                if (minimium != null)
                {
                    result.MinimumQuantiy = minimium;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the value by date.
        /// </summary>
        /// <returns></returns>
        public Quantity GetValueByDate()
        {
            return GetValueByDate(DateTime.Today);
        }

        /// <summary>
        /// Gets the value by date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        private Quantity GetValueByDate(DateTime date)
        {
            // Returns the value of the latest key on or before date, since that entry is still in
            // effect. The result is null when the collection is empty or every key lies after
            // date. Example: {d1:5, d3:7} gives 5 for any date from d1 up to before d3.
            if (Count == 0)
            {
                return null;
            }

            IOrderedEnumerable<KeyValuePair<DateTime, Quantity>> query = from item in this.Where(item => item.Key <= date)
                                                                         orderby item.Key descending
                                                                         select item;

            if (!query.Any())
            {
                return null;
            }

            KeyValuePair<DateTime, Quantity> first = query.First();

            return first.Value;
        }

        /// <summary>
        /// Gets the future stock receiving.
        /// </summary>
        /// <returns></returns>
        public string GetFutureStockReceiving()
        {
            // Builds "amount/date" parts for each entry after today, where amount is
            // Quantity.SaveSub of that entry and the value before it. The first comparison is
            // against the value in effect today, which is null when no key is on or before today.
            // The leading ", " is cut off at the end.
            StringBuilder sb = new StringBuilder();

            Quantity last = GetValueByDate();

            foreach (KeyValuePair<DateTime, Quantity> item in this)
            {
                if (item.Key > DateTime.Today)
                {
                    sb.Append(", " + Quantity.SaveSub(item.Value, last).Amount.ToString("#,##0") + "/" + item.Key.ToShortDateString());
                    last = item.Value;
                }
            }

            if (sb.Length > 0)
            {
                return sb.ToString().Substring(2);
            }

            return "";
        }

        /// <summary>
        /// Moves the indent quantity to now.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="quantity">The quantity.</param>
        public void MoveIndentQuantityToNow(DateTime date, Quantity quantity)
        {
            if (Count == 0)
            {
                return;
            }

            // Only entries strictly before date are reduced. They are collected first because
            // assigning through the indexer while enumerating Keys would invalidate the
            // enumeration.
            List<DateTime> keys = new List<DateTime>();

            foreach (var key in Keys)
            {
                if (key < date)
                {
                    keys.Add(key);
                }
            }

            foreach (DateTime key in keys)
            {
                this[key] -= quantity;
            }

            this.MinimumQuantiy = this.Min(x => x.Value);
        }

        /// <summary>
        /// Gets the quantity available today for position with date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns></returns>
        public Quantity GetQuantityAvailableTodayForPositionWithDate(DateTime date)
        {
            // The smallest value before date is what stays available at every step up to that
            // date. A negative minimum is reported as zero in the same unit, and null means no key
            // lies before date. Example: {d1:8, d2:-3, d4:6} with date d3 gives 0.
            IEnumerable<Quantity> query = this.Where(item => item.Key < date).Select(item => item.Value);

            if (!query.Any())
            {
                return null;
            }

            Quantity quantity = query.Min();

            if (quantity.Amount < 0)
            {
                quantity = new Quantity(0L, quantity.Unit);
            }

            return quantity;
        }

        /// <summary>
        /// Determines whether [is quantity available] [the specified quantity].
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        /// <param name="earlyDeliveryDate">The early delivery date.</param>
        /// <returns>
        ///   <c>true</c> if [is quantity available] [the specified quantity]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsQuantityAvailable(Quantity quantity, DateTime earlyDeliveryDate)
        {
            // The quantity must not exceed any value from earlyDeliveryDate onward. When no key is
            // that late, only the value in effect on that date is checked, and an empty collection
            // gives false. Example: {d1:10, d2:4} asking 5 from d1 fails because d2 drops to 4.
            IEnumerable<Quantity> query = this.Where(item => item.Key >= earlyDeliveryDate).Select(item => item.Value);

            if (!query.Any())
            {
                IOrderedEnumerable<KeyValuePair<DateTime, Quantity>> previous = from item in this.Where(item => item.Key <= earlyDeliveryDate)
                                                                                orderby item.Key descending
                                                                                select item;

                if (!previous.Any())
                {
                    return false;
                }

                KeyValuePair<DateTime, Quantity> first = previous.First();

                if (first.Value < quantity)
                {
                    return false;
                }

                return true;
            }

            Quantity min = query.Min();

            if (min < quantity)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the quantity on date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="quantity">The quantity.</param>
        public void AddQuantityOnDate(DateTime date, Quantity quantity)
        {
            // A new date first copies the value in effect just before it, or null when no earlier
            // key exists, so the series is unchanged until the subtraction below.
            if (!this.ContainsKey(date))
            {
                IOrderedEnumerable<KeyValuePair<DateTime, Quantity>> query = from item in this.Where(item => item.Key <= date)
                                                                             orderby item.Key descending
                                                                             select item;

                if (!query.Any())
                {
                    Add(date, null);
                }
                else
                {
                    KeyValuePair<DateTime, Quantity> first = query.First();
                    Add(date, first.Value);
                }
            }

            // The subtraction covers date and every later key, including an entry just inserted.
            // Example: {d1:10, d3:6} adding 4 on d2 inserts d2:10 and ends as {d1:10, d2:6, d3:2},
            // with MinimumQuantiy 2.
            List<DateTime> keysToChange = new List<DateTime>();

            foreach (var key in Keys)
            {
                if (key >= date)
                {
                    keysToChange.Add(key);
                }
            }

            foreach (DateTime key in keysToChange)
            {
                this[key] -= quantity;
            }

            this.MinimumQuantiy = this.Min(x => x.Value);
        }
    }
}
