/*
 * Holds one row of a daily statistic, a date and a counter, loaded from the current row of a data
 * reader that the owning collection has already advanced with Read.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class DayStatisticItem : ReadOnlyBase<DayStatisticItem>
    {
        internal static readonly PropertyInfo<SmartDate> DateProperty = RegisterProperty<SmartDate>(p => p.Date);
        public SmartDate Date
        {
            get { return GetProperty(DateProperty); }
        }

        internal static readonly PropertyInfo<int> CounterProperty = RegisterProperty<int>(p => p.Counter);
        public int Counter
        {
            get { return GetProperty(CounterProperty); }
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            // Columns are read by position, using the CSLA_DayStatistik values cast to int, so
            // that enum's order must match the column order of the query feeding the reader.
            LoadProperty(DateProperty, dr.GetSmartDate((int)CSLA_DayStatistik.Date));
            LoadProperty(CounterProperty, dr.GetInt32((int)CSLA_DayStatistik.Counter));
        }

        /// <summary>
        /// Called once per row by DayStatisticCollection; it never calls Read itself.
        /// </summary>
        public static DayStatisticItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<DayStatisticItem>(dr);
        }
    }
}
