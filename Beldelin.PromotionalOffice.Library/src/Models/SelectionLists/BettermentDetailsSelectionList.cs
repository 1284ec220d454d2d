/*
 * Loads the base betterment details that apply to one customer into a read-only list. These are
 * the customer's own rows plus the rows that have no customer. GetDefaultItem then picks the first
 * row without a customer.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    [Serializable]
    public class BettermentDetailsSelectionList : ReadOnlyListBase<BettermentDetailsSelectionList, BettermentDetailsSelectionItem>
    {
        /// <summary>
        /// Unwraps a DataPortalException and rethrows the business exception inside it, so callers
        /// see the error thrown on the data side rather than the portal wrapper.
        /// </summary>
        public static BettermentDetailsSelectionList GetList(long customerId)
        {
            try
            {
                return DataPortal.Fetch<BettermentDetailsSelectionList>(customerId);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        protected void DataPortal_Fetch(long customerId)
        {
            // The list is writable, and its change events are off, only while rows are added. Both
            // are switched back at the end.
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // A row qualifies when IsBase is 1 and CustomerId is either the given id or
                    // NULL. For customer 7, this returns the rows for customer 7 and the rows
                    // without a customer, but not rows for other customers.
                    cmd.CommandText = @"
SELECT 
	[BettermentDetails].[BettermentDetailsId],
	[BettermentDetails].[CustomerId],
	[BettermentDetails].[BettermentTypeName],
	[BettermentDetails].[BettermentPosition],
	[BettermentDetails].[BettermentDetailsNotice]
FROM
	[BettermentDetails]
WHERE
	(
			[BettermentDetails].[CustomerId] = @CustomerId
		OR
			[BettermentDetails].[CustomerId] IS NULL
	)
	AND
		[IsBase] = 1";
                    cmd.Parameters.Add("CustomerId", SqlType.BigInt).Value = customerId;
                    using (var sdr = cmd.ExecuteSafeReader())
                    {
                        while (sdr.Read())
                        {
                            this.Add(BettermentDetailsSelectionItem.FetchItem(sdr));
                        }
                    }

                }
            }

            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }

        /// <summary>
        /// Returns the first item with no CustomerId, in list order. It returns null when every
        /// item has a customer or the list is empty.
        /// </summary>
        public BettermentDetailsSelectionItem GetDefaultItem()
        {
            foreach (var item in this)
            {
                if (!item.CustomerId.HasValue) return item;
            }
            return null;
        }
    }
}
