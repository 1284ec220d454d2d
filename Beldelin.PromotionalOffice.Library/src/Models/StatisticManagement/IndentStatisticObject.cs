/*
 * Carries indent statistics to the views. IndentStatisticItem is one weekly bucket.
 * IndentStatisticObject holds the open-indent totals, the weekly list and the turnover sums that
 * GetIndentStatisticCommand fills.
 */
using System;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    /// <summary>
    /// Weekly totals; WeekDate turns the week and year into that week's Monday, and WeekDateString
    /// gives a "week / year" label.
    /// </summary>
    [Serializable]
    public class IndentStatisticItem
    {
        public decimal IndentSellingPrice { get; set; }
        public int IndentCount { get; set; }

        public int IndentWeekNumber { get; set; }
        internal int IndentWeekYear { get; set; }        

        public DateTime WeekDate
        {
            get
            {
                return GetMonday(this.IndentWeekNumber, this.IndentWeekYear);
            }
        }

        public string WeekDateString
        {
            get
            {
                return String.Format("{0} / {1}", IndentWeekNumber, IndentWeekYear);
            }
        }

        /// <summary>
        /// Steps back from 4 January to the Monday of its week, which starts week 1, then adds
        /// whole weeks. A Sunday moves back six days, and any other day moves by 1 minus its
        /// DayOfWeek value. If 4 January is a Thursday (4) the shift is -3, so week 1 starts on 1
        /// January and week 3 on 15 January.
        /// </summary>
        public static DateTime GetMonday(int week, int year)
        {
            DateTime day = new DateTime(year, 1, 4);  // the 4th ist always in the first week
            day = day.AddDays(day.DayOfWeek == DayOfWeek.Sunday ? -6 : 1 - (int)day.DayOfWeek);
            week--;
            return day.AddDays(week * 7);
        }

        /// <summary>
        /// Reads the columns in the order week number, week year, selling price, count, so the week
        /// number must already be in the data.
        /// </summary>
        public static IndentStatisticItem CreateItem(Csla.Data.SafeDataReader reader)
        {
            return new IndentStatisticItem()
            {
                IndentWeekNumber = reader.GetInt32(0),
                IndentWeekYear = reader.GetInt32(1),
                IndentSellingPrice = reader.GetDecimal(2),
                IndentCount = reader.GetInt32(3)
            };
        }
    }

    [Serializable]
    public class IndentStatisticObject
    {
        /// <summary>
        /// The list is created here and its setter is private, so IndentStatisticList is never null
        /// and only its contents change.
        /// </summary>
        public IndentStatisticObject()
        {
            this.IndentStatisticList = new BindingList<IndentStatisticItem>();
        }

        public int OpenIndentsCount { get; set; }
        public decimal OpenIndentsSellingPrice { get; set; }

        public BindingList<IndentStatisticItem> IndentStatisticList { get; private set; }

        public decimal SellingPriceWeekLastYear { get; set; }
        public decimal SellingPriceWeekThisYear { get; set; }
        public decimal SellingPriceYearLastYear { get; set; }
        public decimal SellingPriceYearThisYear { get; set; }

        /// <summary>
        /// Computed on each read from the year-to-date selling and buying sums through
        /// Calculation.GetMarginWith2Decimals.
        /// </summary>
        public decimal MargeYearLastYear
        {
            get { return Beldelin.PromotionalOffice.Library.Helpers.Calculation.GetMarginWith2Decimals(this.SellingPriceYearLastYear, this.BuyingPriceYearLastYear); }
        }
        public decimal MargeYearThisYear
        {
            get { return Beldelin.PromotionalOffice.Library.Helpers.Calculation.GetMarginWith2Decimals(this.SellingPriceYearThisYear, this.BuyingPriceYearThisYear); }
        }
        public decimal BuyingPriceYearThisYear { get; set; }
        public decimal BuyingPriceYearLastYear { get; set; }

        /// <summary>
        /// Public entry point to the internal command class.
        /// </summary>
        public static IndentStatisticObject GetStatistic()
        {
            return GetIndentStatisticCommand.GetStatistic();
        }
    }
}
