/*
 * Holds every number range as an editable CSLA root list and loads, saves and compares them.
 * GetList fetches all ranges and counters with one command returning two result sets: the first
 * builds the items, and each row of the second is matched to its range by NumberRangeId and
 * attached through FetchCounter. Saving runs DataPortal_Update in a transaction scope. The two
 * GetFilteredList methods build id-to-name dictionaries of the ranges a tender or an indent may
 * use, testing with UseSameNumbers whether two ranges share a counter.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;

namespace Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement
{
    #region Master List
    
    /// <summary>
    /// NumberRangeList (editable root object).
    /// </summary>
    /// <remarks>
    /// This class is a root collection.
    /// </remarks>
    [Serializable]
    public class NumberRangeList : BusinessBindingListBase<NumberRangeList, NumberRangeItem>
    {
        /// <summary>
        /// NumberRangeItem.IsDefault compares against this value, and the same literal appears in
        /// NumberRangeItem's delete SQL.
        /// </summary>
        public static Guid DefaultNumberRangeId = new Guid("CC8D5DFA-AF3B-43E7-A09C-2B8D73E3F750");
        #region Collection Business Methods

        /// <summary>
        /// Called by data binding when a new row is requested; the item comes from CreateNew, so it
        /// already has an id and its ten counters.
        /// </summary>
        protected override object AddNewCore()
        {
            NumberRangeItem item = NumberRangeItem.CreateNew();
            Add(item);
            return item;
        }

        #endregion
  
        #region Factory Methods
        
        /// <summary>
        /// Factory method.
        /// Loads a <see cref="NumberRangeList"/> collection.
        /// </summary>
        /// <returns>A reference to the fetched <see cref="NumberRangeList"/> collection.</returns>
        public static NumberRangeList GetList()
        {
            return DataPortal.Fetch<NumberRangeList>();
        }
        #endregion
        
        #region DataPortal methods
        #region Fetch
        
        /// <summary>
        /// Loads a <see cref="NumberRangeList"/> collection from the database.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected void DataPortal_Fetch()
        {
		    using (var cm = Database.GetConnectionManager())
		    {
			    using (var cmd = cm.CreateCommand())
			    {
            		cmd.CommandType = System.Data.CommandType.Text;
					// The first result set is sorted by Name and keeps the column order
					// Child_Fetch reads; the counter rows come unsorted and are read only after
					// every range is loaded.
					cmd.CommandText = @"
SELECT 
	[NumberRange].[NumberRangeId] ,
	[NumberRange].[Name] ,
	[NumberRange].[Description] ,
	[NumberRange].[UpdateTime] 
FROM [NumberRange]
ORDER BY [NumberRange].[Name]
        
SELECT 
	[NumberRangeCounter].[NumberRangeCounterId] ,
	[NumberRangeCounter].[NumberRangeId] ,
	[NumberRangeCounter].[CounterType] ,
	[NumberRangeCounter].[LastUsedNumber] ,
	[NumberRangeCounter].[UseOtherRangeId] ,
	[NumberRangeCounter].[UpdateTime] ,
	[NumberRangeCounter].[Used]
FROM [NumberRangeCounter]";


                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            Add(NumberRangeItem.Fetch(dr));
                        }
                        dr.NextResult();
                        while (dr.Read())
                        {
                            var numberRangeCounterItem = NumberRangeCounterItem.Fetch(dr);
                            // Each counter must belong to a range from the first result set,
                            // otherwise GetItemById throws and the whole fetch fails.
                            var parent = GetItemById(numberRangeCounterItem.NumberRangeId);
                            parent.FetchCounter(numberRangeCounterItem);
                        }
                    }
			    }
			}
            
        }

        #endregion
        #region Update

        /// <summary>
        /// Updates in the database all changes made to the <see cref="NumberRangeList"/> collection.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
			using (Database.GetConnectionManager())
			{   
                // Child_Update saves every changed, new or deleted item through its Child_ methods
                // while the connection manager is held.
                Child_Update();
            }
        }
        
        /// <summary>
        /// Linear search; an id not in the list throws IndexOutOfRangeException.
        /// </summary>
        public NumberRangeItem GetItemById(Guid numberRangeId)
        {
             foreach (var item in this)
            {
                if (item.NumberRangeId == numberRangeId)
                    return item;
            }
            throw new IndexOutOfRangeException(string.Format("NumberRangeId '{0}' not found", numberRangeId));
        }


        #endregion
        #endregion

        /// <summary>
        /// Loads a fresh list on each call. A tender with TenderNumber 0 may use any range;
        /// otherwise only its own range or ranges whose Offer counter shares numbers with its range
        /// qualify. The lookup of the tender's range runs only when both earlier tests fail, and
        /// throws if that range is not in the list.
        /// </summary>
        public static Dictionary<Guid, string> GetFilteredList(Tender tender)
        {
            Dictionary<Guid, string> filteredNumberRangeList = new Dictionary<Guid, string>();
            var numberRangeList = GetList();
            foreach (var numberRangeItem in numberRangeList)
            {
                if (tender.TenderNumber == 0 || tender.NumberRangeId == numberRangeItem.NumberRangeId ||
                    UseSameNumbers(numberRangeList.GetItemById(tender.NumberRangeId), numberRangeItem, NumberRangeCounterTypeEnum.Offer))
                {
                    filteredNumberRangeList.Add(numberRangeItem.NumberRangeId, numberRangeItem.Name);
                }
            }

            return filteredNumberRangeList;
        }

        /// <summary>
        /// A range qualifies when IndentNumber is 0 or it is the indent's own range; any other
        /// range must share the SalesOrder counter, also the DeliveryNote counter when any position
        /// has a non-zero DeliveredAmount, and the Invoice counter when
        /// IndentCalculatedPositionStateId is not 12. Example: an indent numbered 7 with one
        /// delivered position and state 12 accepts range B only if B shares SalesOrder and
        /// DeliveryNote; Invoice is not checked.
        /// </summary>
        public static Dictionary<Guid, string> GetFilteredList(Indent indent)
        {
            Dictionary<Guid, string> filteredNumberRangeList = new Dictionary<Guid, string>();
            var numberRangeList = GetList();
            foreach (var numberRangeItem in numberRangeList)
            {
                if (indent.IndentNumber != 0 && indent.NumberRangeId != numberRangeItem.NumberRangeId)
                {
                    var numberRange = numberRangeList.GetItemById(indent.NumberRangeId);
                    if (!UseSameNumbers(numberRange, numberRangeItem, NumberRangeCounterTypeEnum.SalesOrder))
                    {
                        continue;
                    }
                    bool hasDelivery = false;
                    foreach (var indentPosition in indent.IndentPositions)
                    {
                        if (indentPosition.DeliveredAmount.Amount != 0m)
                        {
                            hasDelivery = true;
                        }
                    }
                    if (hasDelivery && !UseSameNumbers(numberRange, numberRangeItem, NumberRangeCounterTypeEnum.DeliveryNote))
                    {
                        continue;
                    }
                    if (indent.IndentCalculatedPositionStateId != 12 && !UseSameNumbers(numberRange, numberRangeItem, NumberRangeCounterTypeEnum.Invoice))
                    {
                        continue;
                    }
                }
                filteredNumberRangeList.Add(numberRangeItem.NumberRangeId, numberRangeItem.Name);
            }
            return filteredNumberRangeList;
        }

        /// <summary>
        /// True when either counter's UseOtherRangeId holds the other's NumberRangeCounterId,
        /// checked in both directions. Example: if range A's Offer counter points at B's Offer
        /// counter Y, A and B share numbers; two counters that are both null, or both point at a
        /// third counter, do not.
        /// </summary>
        private static bool UseSameNumbers(NumberRangeItem firstNumberRange, NumberRangeItem secondNumberRange, NumberRangeCounterTypeEnum numberRangeCounterType)
        {
            var firstNumberRangeCounter = firstNumberRange.GetCounter(numberRangeCounterType);
            var secondNumberRangeCounter = secondNumberRange.GetCounter(numberRangeCounterType);

            if (firstNumberRangeCounter.UseOtherRangeId != null && firstNumberRangeCounter.UseOtherRangeId.Value == secondNumberRangeCounter.NumberRangeCounterId)
            {
                return true;
            }
            if (secondNumberRangeCounter.UseOtherRangeId != null)
            {
                if (secondNumberRangeCounter.UseOtherRangeId.Value == firstNumberRangeCounter.NumberRangeCounterId)
                {
                    return true;
                }
            }
            return false;
        }
    }

    #endregion
}
