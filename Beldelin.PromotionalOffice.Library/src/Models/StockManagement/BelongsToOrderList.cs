using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Beldelin.PromotionalOffice.Library.Helpers;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// BelongsToOrder
    /// </summary>
    [Serializable]
    public class BelongsToOrder : DisposableBusinessBase<BelongsToOrder>
    {
        /// <summary>
        /// (OrderId)
        /// </summary>
        private static readonly PropertyInfo<Int64> OrderIdProperty = RegisterProperty<Int64>(p => p.OrderId);

        /// <summary>
        /// The order identifier
        /// </summary>
        public Int64 OrderId
        {
            get { return GetProperty(OrderIdProperty); }
            set { SetProperty(OrderIdProperty, value); }
        }

        /// <summary>
        /// (OrderNumber)
        /// </summary>
        private static readonly PropertyInfo<string> OrderNumberProperty = RegisterProperty<string>(p => p.OrderNumber);

        /// <summary>
        /// The order number
        /// </summary>
        public string OrderNumber
        {
            get { return GetProperty(OrderNumberProperty); }
            set { SetProperty(OrderNumberProperty, value); }
        }

        /// <summary>
        /// Creates the new.
        /// </summary>
        /// <param name="arrayId"> </param>
        /// <param name="arrayNumber"></param>
        /// <returns></returns>
        public static BelongsToOrder GetFromArrayList(ArrayList arrayId, ArrayList arrayNumber)
        {
            // Only the first element of each part is used; further elements are ignored.
            var lawf = new BelongsToOrder
            {
                OrderId = Convert.ToInt64(arrayId[0]),
                OrderNumber = Convert.ToString(arrayNumber[0]),
            };
            // Marked old so that the item counts as existing and not as new on save.
            lawf.MarkOld();
            return lawf;
        }
    }

    /// <summary>
    /// Holds a list of BelongsToOrder
    /// </summary>
    [Serializable]
    public class BelongsToOrderList : DisposableBusinessListBase<BelongsToOrderList, BelongsToOrder>
    {

        #region Business Methods

        /// <summary>
        /// Builds the list from two "[;]"-delimited strings that must hold the same number of
        /// entries in the same order; a null or empty id string gives an empty list.
        /// </summary>
        public static BelongsToOrderList CreateNew(string ids, string orderNumbers)
        {
            var result = new BelongsToOrderList();
            if (string.IsNullOrEmpty(ids))
                return result;

            var idArray = StringHelper.GetArray(ids, 1);
            var numberArray = StringHelper.GetArray(orderNumbers, 1);

            for (int i = 0; i < idArray.Count; i++)
            {
                var idA = idArray[i] as ArrayList;
                // If orderNumbers has fewer entries than ids, indexing here throws.
                var numberA = numberArray[i] as ArrayList;

                result.Add(BelongsToOrder.GetFromArrayList(idA, numberA));
            }

            return result;
        }

        /// <summary>
        /// Gets the names of the collected order.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var result = new StringBuilder();
            foreach (var lawf in this)
            {
                // Each item is written as its order number and followed by ", ".
                result.AppendFormat("{0}, ", lawf.OrderNumber);
            }
            if (result.Length > 0)
            {
                // Removes the trailing ", " left after the last item.
                result.Remove(result.Length - 2, 2);
            }
            return result.ToString();
        }

        /// <summary>
        /// Determines whether the specified order is in the current list.
        /// </summary>
        /// <param name="orderNumber">The order.</param>
        /// <returns></returns>
        public bool Contains(string orderNumber)
        {
            foreach (BelongsToOrder lawf in this)
            {
                // Compares order numbers with ordinal, case-sensitive string equality.
                if (lawf.OrderNumber == orderNumber)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a "[;]" delimited list of Order Ids
        /// </summary>
        internal string GetIdString()
        {
            var result = new StringBuilder();
            foreach (BelongsToOrder ord in this)
            {
                // Puts the separator only between entries: ids 5 and 7 give "5[;]7".
                if (result.ToString() != "")
                    result.Append("[;]");
                result.AppendFormat("{0}", ord.OrderId);
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns a "[;]" delimited list of Order Numbers
        /// </summary>
        internal string GetNumbersString()
        {
            var result = new StringBuilder();
            foreach (BelongsToOrder ord in this)
            {
                // Same delimiter rule as GetIdString, so both strings line up entry by entry for
                // CreateNew.
                if (result.ToString() != "")
                    result.Append("[;]");
                result.AppendFormat("{0}", ord.OrderNumber);
            }
            return result.ToString();
        }

        #endregion
    }
}
