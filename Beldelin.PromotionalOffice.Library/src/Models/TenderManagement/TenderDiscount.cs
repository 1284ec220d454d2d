/*
 * Represents one discount rule attached to a tender. It holds quantity and value ranges, an amount
 * and a type flag. The object is loaded from a row or created from a Discount through the CSLA
 * child data portal. TenderDiscountId and TenderId map onto the base PrimaryId and OwnerId.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [Serializable]
    public class TenderDiscount : DiscountBase<TenderDiscount>
    {
        #region Business Methods

        public long TenderDiscountId { get { return PrimaryId; } }

        public long TenderId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }

        #endregion

        #region Factory Methods

        internal static TenderDiscount GetTenderDiscount(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TenderDiscount>(dr);
        }

        public static TenderDiscount GetTenderDiscount(Discount item)
        {
            // The CSLA child create path receives the source Discount, which becomes this tender
            // discount.
            return DataPortal.CreateChild<TenderDiscount>(item);
        }

        private TenderDiscount()
        {
            /* require use of factory methods */
        }
        #endregion

        #region Data Access

        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Property checks are bypassed, so loading fires no rules.
                PrimaryId = dr.GetInt64("TenderDiscountId");
                OwnerId = dr.GetInt64("TenderId");
                ArticleGroupId = dr.GetInt64("ArticleGroupId");
                DiscountId = dr.GetInt64("DiscountId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                // The quantity columns OrderQuantityMin and OrderQuantityMax fill the
                // OrderAmountOfUnits properties.
                OrderAmountOfUnitsMin = dr.GetInt64("OrderQuantityMin");
                OrderAmountOfUnitsMax = dr.GetInt64("OrderQuantityMax");
                // The order value limits are read as 32-bit integers, while the quantity limits
                // are read as 64-bit.
                OrderValueMin = dr.GetInt32("OrderValueMin");
                OrderValueMax = dr.GetInt32("OrderValueMax");
                // Value is read as a single byte and DiscountType as a boolean.
                Value = dr.GetByte("Value");
                DiscountType = dr.GetBoolean("DiscountType");
            }
        }
        #endregion
    }
}
