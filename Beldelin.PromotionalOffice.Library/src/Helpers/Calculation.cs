using System;



namespace Beldelin.PromotionalOffice.Library.Helpers
{
    /// <summary>
    /// Collection of static Functions for calulation
    /// </summary>
    public static class Calculation
    {

        #region "Marge Calculation"

        /// <summary>
        /// Gets the margin.
        /// </summary>
        /// <param name="sellingPrice">The selling price.</param>
        /// <param name="buyingPrice">The buying price.</param>
        /// <returns></returns>
        public static decimal GetMarginWith2Decimals(decimal sellingPrice, decimal buyingPrice)
        {
            // A zero buying price returns 0 rather than dividing by zero. Despite the name, the
            // ratio is rounded to 4 decimals, so 10/3 gives 3.3333.
            if (buyingPrice == 0)
            {
                return 0;
            }
            
                 var margin=sellingPrice/buyingPrice;
                 return  Math.Round(margin, 4, MidpointRounding.AwayFromZero);
       
        }

                /// <summary>
        /// Gets the margin.
        /// </summary>
        /// <param name="sellingPrice">The selling price.</param>
        /// <param name="buyingPrice">The buying price.</param>
        /// <returns></returns>
        public static decimal GetMargin(decimal sellingPrice, decimal buyingPrice)
        {
            // Returns selling over buying as a factor, not a percent; 150/100 gives 1.50. A zero
            // buying price gives 0.
            if (buyingPrice == 0)
            {
                return 0;
            }
            
                 var margin=sellingPrice/buyingPrice;
                 return  Math.Round(margin, 2, MidpointRounding.AwayFromZero);
       
        }


        /// <summary>
        /// Gets the margin.
        /// </summary>
        /// <param name="sellingPrice">The selling price.</param>
        /// <param name="buyingPrice">The buying price.</param>
        /// <returns></returns>
        public static decimal? GetMargin(decimal sellingPrice, decimal? buyingPrice)
        {
            // A null or zero buying price gives null instead of 0, so callers can tell "no margin"
            // apart.
            if (buyingPrice == 0 || buyingPrice == null)
            {
                return null;
            }


            var margin = sellingPrice / buyingPrice.Value;
            return Math.Round(margin, 2, MidpointRounding.AwayFromZero);

        }

        /// <summary>
        /// Gets the margin percent.
        /// </summary>
        /// <param name="sellingPrice">The selling price.</param>
        /// <param name="buyingPrice">The buying price.</param>
        /// <returns></returns>
        public static decimal GetMarginPercent(decimal sellingPrice, decimal buyingPrice)
        {
            // [(XA-XO)/XA * 100] == margin based upon sales revenue in %
            if (sellingPrice == 0 || buyingPrice == 0)
            {
                // Either price zero gives 0. Selling 200 and buying 150 gives (50/200)*100 = 25. A
                // buying price above the selling price gives a negative result.
                return 0;
            }
            var margin = (sellingPrice - buyingPrice)/sellingPrice*100;
            // Rounds to a whole percent, with .5 going away from zero; 12.5 gives 13.
            return Math.Round(margin,  MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Gets the margin percent.
        /// </summary>
        /// <param name="sellingPrice">The selling price.</param>
        /// <param name="buyingPrice">The buying price.</param>
        /// <returns></returns>
        public static decimal? GetMarginPercent(decimal sellingPrice, decimal? buyingPrice)
        {
            // [(XA-XO)/XA * 100] == margin based upon sales revenue in %
            if (sellingPrice == 0 || buyingPrice == null || buyingPrice.Value==0)
            {
                // Same rule as above, but a missing or zero price gives null.
                return null;
            }
            var margin = (sellingPrice - buyingPrice.Value) / sellingPrice * 100;
            return Math.Round(margin, MidpointRounding.AwayFromZero);
        }

        #endregion




        /// <summary>
        /// Gets Workdays between the given Dates
        /// </summary>
        /// <param name="targetDate">The target date.</param>
        /// <param name="sourceDate">The source date.</param>
        /// <returns></returns>
        public static int GetWorkdays(DateTime targetDate, DateTime sourceDate)
        {
            // Counts weekdays stepping from the day after sourceDate up to and including
            // targetDate, by date only. Holidays are not skipped. Monday to the next Monday gives
            // 5; equal dates give 0. When targetDate is earlier, the count is positive too, never
            // negative.
            int workdays = 0;
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;

            int i = (targetDate > sourceDate) ? 1 : -1; // inc or dec

            DateTime currentDate = sourceDate.Date;
            while (currentDate.Date != targetDate.Date)
            {
                currentDate = currentDate.AddDays(i); // Add Day

                var dayOfWeek = currentCulture.Calendar.GetDayOfWeek(currentDate);
                if (dayOfWeek != DayOfWeek.Saturday && dayOfWeek != DayOfWeek.Sunday)
                {
                    // only Workdays
                    workdays++;
                }
            }
            return workdays;
        }


        /// <summary>
        /// Adds the workdays.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="workdays">Anzahl der zu addierenden Arbeitstage. Ist die Zahl grösser als Null werden Arbeitstage addiert, ist sie kleiner als null werden arbeitstage subtrahiert.</param>
        /// <returns></returns>
       public static DateTime AddWorkdays(DateTime startDate, int workdays)
        {
           // Steps one day at a time and counts only Monday to Friday, so adding 1 workday to a
           // Friday gives Monday. The time of day is dropped unless workdays is 0, which returns
           // startDate unchanged.
           if (workdays == 0) return startDate;
            var i = (workdays > 0) ? 1 : -1;
            var rday = startDate.Date;
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            var added = 0;
            // The cast to long keeps Math.Abs from overflowing on int.MinValue.
            while (added < Math.Abs((long)workdays))
            {
                rday=rday.AddDays(i);
                var dayOfWeek = currentCulture.Calendar.GetDayOfWeek(rday);
                if (dayOfWeek != DayOfWeek.Saturday && dayOfWeek != DayOfWeek.Sunday)
                {
                    // only Workdays
                    added++;
                }
            }
            return rday;
        }

    }
}
