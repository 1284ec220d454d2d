/*
 * Holds the discounts of a tender as a CSLA child list. It is filled from a data reader or built
 * from a discount list, keeping only the discounts that are valid on a given insert date.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [System.Serializable]
    public class TenderDiscountList : DisposableBusinessListBase<TenderDiscountList, TenderDiscount>
    {
        #region Factory Methods

        internal static TenderDiscountList NewTenderDiscountList()
        {
            return new TenderDiscountList();
        }

        internal static TenderDiscountList GetTenderDiscountList(SafeDataReader dr)
        {
            return new TenderDiscountList(dr);
        }


        private TenderDiscountList()
        {
            /* Require use of factory methods */
            MarkAsChild();
        }

        private TenderDiscountList(SafeDataReader dr)
        {
            // Marked as a child so that saving goes through the parent object.
            MarkAsChild();
            Fetch(dr);
        }
        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(TenderDiscount.GetTenderDiscount(dr));
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// The list is built through the private constructor, so it is marked as a child. A
        /// discount with no ValidFrom or no ValidTill has no limit on that side.
        /// </summary>
        public static TenderDiscountList GetTenderDiscountList(DiscountList list, DateTime dateInsert)
        {
            var discountList = new TenderDiscountList();
            foreach (var discount in list)
            {
                if (discount.ValidFrom != null)
                {
                    // The start is compared as a full date and time. For example, a discount valid
                    // from noon on day D is skipped for an insert at 10:00 on day D.
                    if (dateInsert < discount.ValidFrom.Value)
                    {
                        // Noch nicht gültig
                        continue;
                    }
                }
                if (discount.ValidTill != null)
                {
                    // The end is compared by date only. For example, ValidTill at midnight on day
                    // D still includes an insert at 18:00 on day D, because both dates are D.
                    if (dateInsert.Date > discount.ValidTill.Value.Date)
                    {
                        // schon nicht mehr gültig
                        continue;
                    }
                }
                discountList.Add(TenderDiscount.GetTenderDiscount(discount));
            }
            return discountList;
        } 
        #endregion
    }
}
