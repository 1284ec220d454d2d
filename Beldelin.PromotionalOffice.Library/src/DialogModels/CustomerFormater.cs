/*
 * Provides a lazily loaded, process-wide cache of customer name, name affix and debitor number,
 * looked up by customer id and the requested field. CustomerFormaterList fills its static cache
 * from CustomerFormaterGetListCommand on first use. Each cached CustomerFormaterItem then returns
 * one of its fields through GetValue.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.DialogModels.Commands;
using Beldelin.PromotionalOffice.Library.Models;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class CustomerFormaterItem
    {
        protected string CustomerDebitorNumber { get; set; }

        protected string CustomerNameAffex { get; set; }

        protected string CustomerName { get; set; }

        public Int64 CustomerId { get; set; }

        /// <summary>
        /// Maps the requested enum member to its stored field; any other value throws
        /// InvalidOperationException.
        /// </summary>
        public string GetValue(CustomerFormaterDataEnum dataToShow)
        {
            switch (dataToShow)
            {
                case CustomerFormaterDataEnum.CustomerName:
                    return CustomerName;
                case CustomerFormaterDataEnum.CustomerNameAffex:
                    return CustomerNameAffex;
                case CustomerFormaterDataEnum.CustomerDebitorNumber:
                    return CustomerDebitorNumber;
                default:
                    throw new InvalidOperationException(string.Format("Undefinded Enummember: {0}", dataToShow));
            }
        }

        /// <summary>
        /// Expects the column order id, name, name affix, debitor number from the command's query.
        /// The debitor number is read as Int64 and stored as its text, so 10042 becomes "10042".
        /// </summary>
        internal static CustomerFormaterItem CreateItem(SafeDataReader reader)
        {
            return new CustomerFormaterItem
                   {
                       CustomerId = reader.GetInt64(0),
                       CustomerName = reader.GetString(1),
                       CustomerNameAffex = reader.GetString(2),
                       CustomerDebitorNumber = reader.GetInt64(3).ToString()
                   };
        }
    }

    [Serializable]
    public class CustomerFormaterList : Dictionary<Int64, CustomerFormaterItem>
    {
        /// <summary>
        /// Shared by all callers and null until MyCachedList is first read.
        /// </summary>
        private static Dictionary<Int64, CustomerFormaterItem> myCachedList;

        protected static Dictionary<Int64, CustomerFormaterItem> MyCachedList
        {
            get
            {
                if (myCachedList == null)
                {
                    myCachedList = CustomerFormaterGetListCommand.GetList();
                }
                return myCachedList;
            }
        }

        public static string GetValueByCustomerId(Int64 customerId, CustomerFormaterDataEnum dataToShow)
        {
            if (MyCachedList.ContainsKey(customerId))
            {
                return MyCachedList[customerId].GetValue(dataToShow);
            }
            // An id missing from the cache returns this fixed text instead of throwing.
            return "CustomerNotfount";
        }

        public static void ClearCache()
        {
            // Reloads at once instead of resetting to null, so the database is queried here and
            // later lookups see the new data.
            myCachedList = CustomerFormaterGetListCommand.GetList();
        }
    }
}
