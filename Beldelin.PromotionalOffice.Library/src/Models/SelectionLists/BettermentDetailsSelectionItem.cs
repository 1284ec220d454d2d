/*
 * Holds one read-only betterment detail row for selection lists, filled from a reader by column
 * position.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    [Serializable]
    public class BettermentDetailsSelectionItem : ReadOnlyBase<BettermentDetailsSelectionItem>
    {
        public string BettermentTypeName { get; private set; }
        public long? CustomerId { get; private set; }
        public long BettermentDetailsId { get; private set; }
        public string BettermentPosition { get; private set; }
        public string BettermentDetailsNotice { get; private set; }

        public static BettermentDetailsSelectionItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<BettermentDetailsSelectionItem>(reader);
        }

        /// <summary>
        /// Columns 0 to 4 are read by position and must follow the SELECT order in
        /// BettermentDetailsSelectionList. CustomerId may be empty, and rows without a customer are
        /// the ones GetDefaultItem looks for.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            this.BettermentDetailsId = dr.GetInt64(0);
            this.CustomerId = (long?) dr.GetValue(1);
            this.BettermentTypeName = dr.GetString(2);
            this.BettermentPosition = dr.GetString(3);
            this.BettermentDetailsNotice = dr.GetString(4);
        }
    }
}
