/*
 * Holds one row of an order state statistic: a delivered-position state id, a calculated-position
 * state id and a count. The values are read from the current row of a data reader through CSLA's
 * child data portal, and afterwards they can only be read.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class OrderStateItem : ReadOnlyBase<OrderStateItem>
    {
        internal static readonly PropertyInfo<int> IndentDeliveredPositionStateIdProperty = RegisterProperty<int>(p => p.IndentDeliveredPositionStateId);
        public int IndentDeliveredPositionStateId
        {
            get { return GetProperty(IndentDeliveredPositionStateIdProperty); }
        }

        internal static readonly PropertyInfo<int> IndentCalculatedPositionStateIdProperty = RegisterProperty<int>(p => p.IndentCalculatedPositionStateId);
        public int IndentCalculatedPositionStateId
        {
            get { return GetProperty(IndentCalculatedPositionStateIdProperty); }
        }

        internal static readonly PropertyInfo<int> CountProperty = RegisterProperty<int>(p => p.Count);
        public int Count
        {
            get { return GetProperty(CountProperty); }
        }

        /// <summary>
        /// Runs through the data portal from Fetch and reads the row the caller already positioned
        /// with Read; it never advances the reader itself.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            // Column positions come from the CSLA_StatisticSPOrderState values cast to int;
            // SafeDataReader returns 0 for a DBNull integer column instead of throwing.
            LoadProperty(IndentDeliveredPositionStateIdProperty, dr.GetInt32((int)CSLA_StatisticSPOrderState.IndentDeliveredPositionStateId));
            LoadProperty(IndentCalculatedPositionStateIdProperty, dr.GetInt32((int)CSLA_StatisticSPOrderState.IndentCalculatedPositionStateId));
            LoadProperty(CountProperty, dr.GetInt32((int)CSLA_StatisticSPOrderState.Count));
        }

        public static OrderStateItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<OrderStateItem>(dr);
        }
    }
}
