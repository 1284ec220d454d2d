/*
 * Builds a read-only list of day statistic items from an open data reader through CSLA's child
 * data portal, one item per row; Create returns an empty list without reading.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class DayStatisticCollection : ReadOnlyListBase<DayStatisticCollection, DayStatisticItem>
    {
        private void Child_Fetch(SafeDataReader dr)
        {
            // ReadOnlyListBase rejects Add while IsReadOnly is true, so the flag is lifted while
            // loading and set back after the last row.
            IsReadOnly = false;
            while (dr.Read())
            {
                Add(DayStatisticItem.Fetch(dr));
            }
            IsReadOnly = true;
        }

        public static DayStatisticCollection GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<DayStatisticCollection>(dr);
        }

        public static DayStatisticCollection Create()
        {
            return DataPortal.CreateChild<DayStatisticCollection>();
        }
    }
}
