/*
 * Holds a read-only list of order search rows and builds it in two ways. CreateFromSearch runs a
 * prepared SqlCommand and turns each row into an OrderSearchResultItem, while the three
 * CreateFiltered methods copy chosen items from an existing list into a new one. Each builder
 * opens the list for writing and mutes change events while adding, then restores both, so bound
 * views see one finished list. Filtered lists hold the same item objects as their source, not
 * copies.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
	/// <summary>
	/// OrderSearchResultList (read only list object).<br/>
	/// </summary>
	/// <remarks>
	/// This class contains the result of searching the <see cref="OrderOverview" /> list object.
	/// </remarks>
	[Serializable()]
	public class OrderSearchResultList : DisposableReadOnlyListBase<OrderSearchResultList, OrderSearchResultItem>
	{
		#region Factory Methods

		private OrderSearchResultList() {}

        /// <summary>
        /// Creates the search result from search.
        /// </summary>
        /// <param name="cm">The cm.</param>
        internal static OrderSearchResultList CreateFromSearch(SqlCommand cm)
        {
            var returnObject = new OrderSearchResultList();
            // IsReadOnly must be false before Add works, and events are muted so binding does not
            // react to every row; both are set back once loading ends.
            returnObject.IsReadOnly = false; // load the object; make it write temporarily
            returnObject.RaiseListChangedEvents = false;
            using (var dr = new SafeDataReader(cm.ExecuteReader()))
            {
                // Adds one item per row, in the order the command returns them; a query with no
                // rows gives an empty list.
                while (dr.Read())
                {
                    returnObject.Add(OrderSearchResultItem.GetObject(dr));
                }
            }
            returnObject.RaiseListChangedEvents = true;
            returnObject.IsReadOnly = true;
            return returnObject;
        }
        /// <summary>
        /// Selects the search.
        /// </summary>
        /// <param name="myArgument">My argument.</param>
        /// <returns>OrderSearchResultList</returns>
        public static OrderSearchResultList Search(OrderSearchArgument myArgument)
        {
            // Search hands the argument to OrderSearchCommand and returns its list unchanged.
            return OrderSearchCommand.Execute(myArgument);
        }


        internal static OrderSearchResultList CreateFilteredListWithOnlySupplier(OrderSearchResultList searchResult, List<long> supplierIds)
        {
            var returnObject = new OrderSearchResultList();
            returnObject.IsReadOnly = false; // load the object; make it write temporarily
            returnObject.RaiseListChangedEvents = false;
            
            // Source order is kept, and an item passes only if it points at a listed supplier.
            // With supplierIds {5}, a Supplier item with TargetId 5 is kept, but a Customer item
            // with TargetId 5 is not.
            foreach (var oldItem in searchResult)
            {
                if (oldItem.PrimaryReferenceType == PrimaryReferenceType.Supplier &&
                    supplierIds.Contains(oldItem.TargetId))
                {
                    returnObject.Add(oldItem);
                }
            }
            returnObject.RaiseListChangedEvents = true;
            returnObject.IsReadOnly = true;
            return returnObject;
        }

        internal static OrderSearchResultList CreateFilteredListWithoutSupplier(OrderSearchResultList searchResult, List<long> supplierIds)
        {
            var returnObject = new OrderSearchResultList();
            returnObject.IsReadOnly = false; // load the object; make it write temporarily
            returnObject.RaiseListChangedEvents = false;

            foreach (var oldItem in searchResult)
            {
                // This is the exact complement of CreateFilteredListWithOnlySupplier for the same
                // ids, so every source item lands in exactly one of the two lists.
                if (oldItem.PrimaryReferenceType != PrimaryReferenceType.Supplier ||
                    !supplierIds.Contains(oldItem.TargetId))
                {
                    returnObject.Add(oldItem);
                }
            }
            returnObject.RaiseListChangedEvents = true;
            returnObject.IsReadOnly = true;
            return returnObject;
        }

	    internal static OrderSearchResultList CreateFilteredList(OrderSearchResultList searchResult, List<long> orderIds)
	    {
            var returnObject = new OrderSearchResultList();
            returnObject.IsReadOnly = false; // load the object; make it write temporarily
            returnObject.RaiseListChangedEvents = false;

            foreach (var oldItem in searchResult)
            {
                // List.Contains scans the ids for each item, so cost grows with items times ids.
                // Repeated ids still add an item only once, because the loop runs over items.
                if (orderIds.Contains(oldItem.OrderId))
                {
                    returnObject.Add(oldItem);
                }
            }
            returnObject.RaiseListChangedEvents = true;
            returnObject.IsReadOnly = true;
            return returnObject;
        }

        
		/// <summary>
		/// Factory method. Returns a read only empty collection.
		/// </summary>
		public static OrderSearchResultList CreateNew()
		{
			// No rows are read, and the read-only and event flags are left as the constructor sets
			// them.
			return new OrderSearchResultList();
		}
		#endregion

		
	}
}
