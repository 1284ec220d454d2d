using System;
using System.Threading;

namespace Beldelin.PromotionalOffice.Library.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Gets the week of year.
        /// </summary>
        /// <param name="myDateTime">My date time.</param>
        /// <returns></returns>
        public static int GetWeekOfYear(this DateTime myDateTime)
        {
            // ISO-style rule (week with the first four days, starting on Monday), but the calendar
            // is the thread's culture, and the year is not adjusted here: 2021-01-01 gives week 53
            // (GetWeekString pairs it with year 2020).
            return Thread.CurrentThread.CurrentCulture.Calendar.GetWeekOfYear(myDateTime, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
        /// <summary>
        /// Gets the week of year.
        /// </summary>
        /// <param name="myDateTime">My date time.</param>
        /// <returns></returns>
        public static int GetWeekOfYear(this DateTime? myDateTime)
        {
            // Null gives 0, a value that never occurs as a real week.
            if (!myDateTime.HasValue)
            {
                return 0;
            }
            return GetWeekOfYear(myDateTime.Value);
        }
        /// <summary>
        /// Gets the year.
        /// </summary>
        /// <param name="myDateTime">My date time.</param>
        /// <returns></returns>
        public static int GetYear(this DateTime myDateTime)
        {
            return myDateTime.Year;
        }
        /// <summary>
        /// Gets the year.
        /// </summary>
        /// <param name="myDateTime">My date time.</param>
        /// <returns></returns>
        public static int GetYear(this DateTime? myDateTime)
        {
            if (!myDateTime.HasValue)
            {
                return 0;
            }
            return GetYear(myDateTime.Value);
        }
        /// <summary>
        /// Gets the week string.
        /// </summary>
        /// <param name="myDateTime">My date time.</param>
        /// <returns></returns>
        public static string GetWeekString(this DateTime myDateTime)
        {
            // Year padded to four digits and week to two, so 2024-03-05 gives "2024-10" and the
            // strings sort in date order within a year.
            int week = GetWeekOfYear(myDateTime);
            int year = GetYear(myDateTime);
            if (week == 1 && myDateTime.Month == 12)
            {
                year++;
            }
            else if (week >= 52 && myDateTime.Month == 1)
            {
                year--;
            }
            return string.Format("{0,4:0000}-{1,2:00}", year, week);
        }
        /// <summary>
        /// Gets the week string.
        /// </summary>
        /// <param name="myDateTime">My date time.</param>
        /// <returns></returns>
        public static string GetWeekString(this DateTime? myDateTime)
        {
            // Null gives an empty string here, whereas the numeric helpers give 0.
            if (!myDateTime.HasValue)
            {
                return string.Empty;
            }
            return GetWeekString(myDateTime.Value);
        }
    }
}
