/*
 * Computes indent and turnover figures on the data portal side and returns them as one
 * IndentStatisticObject. DataPortal_Execute first reads the open-indent totals, then loads dated
 * indent rows and merges them into one entry per calendar week. Finally it loads turnover rows
 * from the start of last year and sums year-to-date and current-week selling and buying prices,
 * for this year and for the matching span of last year. GetStatistic runs the command through
 * DataPortal.Execute and hands back its Result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Devart.Data.SqlServer;

using Csla;
using Csla.Data;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    internal class GetIndentStatisticCommand : Beldelin.PromotionalOffice.Library.Models.Base.POCommandBase<GetIndentStatisticCommand>
    {
        /// <summary>
        /// Private, so instances are made only by GetStatistic inside this class and by the data
        /// portal.
        /// </summary>
        private GetIndentStatisticCommand():base()
        {
            
        }

        /// <summary>
        /// DataPortal_Execute fills this, and GetStatistic reads it back from the command instance
        /// that the data portal returns.
        /// </summary>
        protected IndentStatisticObject Result { get; set; }

        protected override void DataPortal_Execute()
        {
            // A fresh result on each execution, so all sums below start at zero.
            this.Result = new IndentStatisticObject();

            using (var ctx = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT [IndentCount], [IndentSellingPrice] FROM [IndentStatisticView]";
                    var reader = cmd.ExecuteSafeReader();
                    // If the view returns several rows the last one wins; with no rows both
                    // open-indent values stay zero.
                    while (reader.Read())
                    {
                        Result.OpenIndentsCount = reader.GetInt32(0);
                        Result.OpenIndentsSellingPrice = reader.GetDecimal(1);
                    }
                }
            }

            #region Indent Statistik Jahresübersicht

            // Raw rows are buffered and the connection is closed before they are grouped into
            // weeks.
            List<IndentStatisticListHelper> statisticRows = new List<IndentStatisticListHelper>();
            using (var ctx = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT [DateInsert], [WeekYear], [IndentSellingPrice], [IndentCount] FROM [IndentStatisticListView]";
                    using (var reader = cmd.ExecuteSafeReader())
                    {
                        while (reader.Read())
                        {
                            IndentStatisticListHelper item = IndentStatisticListHelper.CreateItem(reader);
                            statisticRows.Add(item);
                        }
                    }
                }
            }

            // The current culture supplies the calendar used both for grouping rows into weeks and
            // for finding the current week below.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CreateIndentStatisticList(statisticRows, culture);
            #endregion

            #region Umsatzentwicklung
            // Today's week number under the culture's own week rule and first day of week.
            int actualNumberOfWeek = culture.Calendar.GetWeekOfYear(DateTime.Today, culture.DateTimeFormat.CalendarWeekRule, culture.DateTimeFormat.FirstDayOfWeek);

            // The same week number is mapped to its Monday in this year and in last year, so the
            // two week sums cover matching calendar weeks; for week 10, both spans run from Monday
            // to Sunday of week 10 in their own year.
            DateTime thisMonday = IndentStatisticItem.GetMonday(actualNumberOfWeek, DateTime.Today.Year);
            DateTime thisSunday = thisMonday + TimeSpan.FromDays(6);
            DateTime lastMonday = IndentStatisticItem.GetMonday(actualNumberOfWeek, DateTime.Today.Year - 1);
            DateTime lastSunday = lastMonday + TimeSpan.FromDays(6);

            // Turnover is loaded from 1 January of last year up to the day after this Sunday,
            // which covers both years' year-to-date sums and both week sums.
            DateTime startOfYear = new DateTime(DateTime.Today.Year - 1, 1, 1);
            DateTime endOfWeek = thisSunday.AddDays(1);

            TurnoverDataList.TurnoverDataListGetListByDateParameter parameter = new TurnoverDataList.TurnoverDataListGetListByDateParameter();
            parameter.StartDate = (PODate)startOfYear;
            parameter.EndDate = (PODate)endOfWeek;

            TurnoverDataList turnoverDataDataList = TurnoverDataList.GetListByDate(parameter);

            // Cut-off for last year's year-to-date: one year back from today plus one day. With
            // the strict less-than below, last year's rows count up to and including the same day
            // as today; for a run on the 10th of a month, rows through the 10th of that month a
            // year earlier are counted.
            DateTime startOfLastYear = DateTime.Today.AddYears(-1).AddDays(1);

            foreach (TurnoverDataItem turnoverDataItem in turnoverDataDataList)
            {
                // Rows from any year other than the current one fall into the else branch and are
                // summed as last year.
                if (turnoverDataItem.DateInsert.Year == DateTime.Today.Year)
                {
                    // The year-to-date sum skips rows dated after today, while the week sum below
                    // has no such limit and covers the whole Monday-to-Sunday range.
                    if(turnoverDataItem.DateInsert.Date <= DateTime.Today.Date)
                    {
                        this.Result.SellingPriceYearThisYear += turnoverDataItem.SellingPrice;
                        this.Result.BuyingPriceYearThisYear += turnoverDataItem.BuyingPrice;
                    }

                    if (turnoverDataItem.DateInsert.Date >= thisMonday.Date)
                        if (turnoverDataItem.DateInsert.Date <= thisSunday.Date)
                            this.Result.SellingPriceWeekThisYear += turnoverDataItem.SellingPrice;
                }
                else
                {
                    if (turnoverDataItem.DateInsert.Date < startOfLastYear.Date)
                    {
                        this.Result.SellingPriceYearLastYear += turnoverDataItem.SellingPrice;
                        this.Result.BuyingPriceYearLastYear += turnoverDataItem.BuyingPrice;
                    }

                    if (turnoverDataItem.DateInsert.Date >= lastMonday.Date)
                        if (turnoverDataItem.DateInsert.Date <= lastSunday.Date)
                            this.Result.SellingPriceWeekLastYear += turnoverDataItem.SellingPrice;
                }
            }
            #endregion
        }

        /// <summary>
        /// Linear search by week number and week year; a null return tells the caller to create the
        /// entry.
        /// </summary>
        private static IndentStatisticItem GetIndentStatisticItemFromList(IEnumerable<IndentStatisticItem> indentStatisticList, int weekOfYear, int year)
        {
            foreach (IndentStatisticItem item in indentStatisticList)
            {
                if(item.IndentWeekNumber == weekOfYear && item.IndentWeekYear == year)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The week number comes from the row's date under first-four-day weeks starting Monday,
        /// while the year comes from the row's WeekYear column. Rows that land in the same week and
        /// year add their counts and selling prices to one entry. Entries keep the order in which
        /// their first row appeared.
        /// </summary>
        private void CreateIndentStatisticList(IEnumerable<IndentStatisticListHelper> statisticRows, CultureInfo cultureInfo)
        {
            foreach (IndentStatisticListHelper item in statisticRows)
            {
                int weekOfYear = cultureInfo.Calendar.GetWeekOfYear(item.IndentDate, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

                IndentStatisticItem indentStatisticItem = GetIndentStatisticItemFromList(this.Result.IndentStatisticList, weekOfYear, item.IndentWeekYear);
                if (indentStatisticItem == null)
                {
                    indentStatisticItem = new IndentStatisticItem();
                    indentStatisticItem.IndentWeekNumber = weekOfYear;
                    indentStatisticItem.IndentWeekYear = item.IndentWeekYear;

                    this.Result.IndentStatisticList.Add(indentStatisticItem);
                }

                indentStatisticItem.IndentCount += item.IndentCount;
                indentStatisticItem.IndentSellingPrice += item.IndentSellingPrice;
            }
        }

        /// <summary>
        /// DataPortal.Execute runs DataPortal_Execute and returns the executed command, and its
        /// Result is passed on.
        /// </summary>
        public static IndentStatisticObject GetStatistic()
        {
            try
            {
                GetIndentStatisticCommand command = DataPortal.Execute<GetIndentStatisticCommand>(new GetIndentStatisticCommand());
                return command.Result;
            }
            catch (DataPortalException ex)
            {
                // Callers receive the business exception carried inside the DataPortalException,
                // not the wrapper.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// One row of IndentStatisticListView before grouping into weeks.
        /// </summary>
        internal class IndentStatisticListHelper
        {
            internal int IndentCount { get; set; }
            internal decimal IndentSellingPrice { get; set; }
            internal int IndentWeekYear { get; set; }
            internal DateTime IndentDate { get; set; }

            /// <summary>
            /// Column indexes follow the SELECT in DataPortal_Execute: date, week year, selling
            /// price, then count.
            /// </summary>
            public static IndentStatisticListHelper CreateItem(SafeDataReader reader)
            {
                return new IndentStatisticListHelper()
                {
                    IndentDate = reader.GetDateTime(0),
                    IndentWeekYear = reader.GetInt32(1),
                    IndentSellingPrice = reader.GetDecimal(2),
                    IndentCount = reader.GetInt32(3)
                };
            }
        }

    }
}
