/*
 * Collects the discounts of an indent as a child list. It is filled either from reader rows or
 * from a discount list filtered by validity at a given insert time.
 */
using System;
using System.Data.SqlTypes;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;




namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentDiscountList : DisposableBusinessListBase<IndentDiscountList, IndentDiscount>
    {
        #region Factories

        internal static IndentDiscountList NewIndentDiscountList()
        {
            return new IndentDiscountList();
        }

        internal static IndentDiscountList GetIndentDiscountList(SafeDataReader dr)
        {
            return new IndentDiscountList(dr);
        }

        private IndentDiscountList()
        {
            MarkAsChild();
        }

        private IndentDiscountList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region DataAccess

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(IndentDiscount.GetIndentDiscount(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// A missing ValidFrom or ValidTill leaves that side open. ValidFrom is compared with the
        /// full time but ValidTill by date only. So a discount ending on some day still applies to
        /// an insert at any hour of that day, while one starting at 08:00 is skipped for an insert
        /// at 07:00 on the same day.
        /// </summary>
        public static IndentDiscountList GetIndentDiscountList(DiscountList list, DateTime dateInsert)
        {
            var indentDiscountList = new IndentDiscountList();
            foreach (var discount in list)
            {
                if (discount.ValidFrom.HasValue && dateInsert < discount.ValidFrom)
                    continue;
                if (discount.ValidTill.HasValue && dateInsert.Date > discount.ValidTill.Value.Date)
                    continue;
                indentDiscountList.Add(IndentDiscount.GetIndentDiscount(discount));
            }
            return indentDiscountList;
        }
    }
}
