/*
 * Holds one row of a top-customer statistic: customer id, selling price and customer name. The
 * values are loaded from the current row of a data reader through CSLA's child data portal and are
 * read-only afterwards.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [Serializable]
    public class TopCustomerItem : ReadOnlyBase<TopCustomerItem>
    {
        internal static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
        }

        internal static readonly PropertyInfo<decimal> SellingPriceProperty = RegisterProperty<decimal>(p => p.SellingPrice);
        public decimal SellingPrice
        {
            get { return GetProperty(SellingPriceProperty); }
        }

        internal static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty<string>(p => p.CustomerName);
        public string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); }
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            // Columns are read by the ordinals of CSLA_StatisticTopTenCustomer; SafeDataReader
            // turns DBNull into 0 or an empty string rather than throwing.
            LoadProperty(CustomerIdProperty, dr.GetInt64((int)CSLA_StatisticTopTenCustomer.CustomerId));
            LoadProperty(SellingPriceProperty, dr.GetDecimal((int)CSLA_StatisticTopTenCustomer.SellingPrice));
            LoadProperty(CustomerNameProperty, dr.GetString((int)CSLA_StatisticTopTenCustomer.CustomerName));
        }

        /// <summary>
        /// Called by TopCustomerCollection once for each row after it calls Read; this method
        /// leaves the reader's position alone.
        /// </summary>
        public static TopCustomerItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TopCustomerItem>(dr);
        }
    }
}
