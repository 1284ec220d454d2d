/*
 * Holds one discount applied to an indent, mapping the base class's PrimaryId to IndentDiscountId
 * and OwnerId to IndentId. An instance is either fetched from a reader row through Child_Fetch or
 * created from a Discount through the data portal's child create.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;


namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentDiscount : DiscountBase<IndentDiscount>
    {
        /// <summary>
        /// Gets the Id
        /// </summary>
        public long IndentDiscountId
        {
            get { return PrimaryId; }
        }
        /// <summary>
        /// Gets the IndentId
        /// </summary>
        public long IndentId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }


        #region Factories
        internal static IndentDiscount GetIndentDiscount(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IndentDiscount>(dr);
        }

        public static IndentDiscount GetIndentDiscount(Discount item)
        {
            return DataPortal.CreateChild<IndentDiscount>(item);
        }


        private IndentDiscount()
        { }

        #endregion

        #region DataAccess

        /// <summary>
        /// Load data
        /// </summary>
        /// <param name="dr"></param>
        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        /// <summary>
        /// Column names do not all match the properties: OrderQuantityMin and OrderQuantityMax fill
        /// OrderAmountOfUnitsMin and OrderAmountOfUnitsMax. Order values are read as 32-bit
        /// integers, Value as a single byte and DiscountType as a boolean, so the row's column
        /// types have to match these reads.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64("IndentDiscountId");
                OwnerId = dr.GetInt64("IndentId");
                ArticleGroupId = dr.GetInt64("ArticleGroupId");
                DiscountId = dr.GetInt64("DiscountId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                OrderAmountOfUnitsMin = dr.GetInt64("OrderQuantityMin");
                OrderAmountOfUnitsMax = dr.GetInt64("OrderQuantityMax");
                OrderValueMin = dr.GetInt32("OrderValueMin");
                OrderValueMax = dr.GetInt32("OrderValueMax");
                Value = dr.GetByte("Value");
                DiscountType = dr.GetBoolean("DiscountType");
            }
        }

        #endregion

    }
}
