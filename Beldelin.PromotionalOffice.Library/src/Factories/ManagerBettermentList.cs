/*
 * Holds the manager betterment data items and offers lookups over them. Items are loaded from a
 * SafeDataReader through GetList and Child_Fetch. Each lookup scans the list in order and returns
 * the first match, and all of them but ContainsSortNumber throw DataNotFoundException when nothing
 * matches; ContainsSortNumber returns false instead. GetNextItemWithValueBySortNumber builds on
 * GetBySortNumber to skip entries that have no quantity to order.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    [Serializable]
    public class ManagerBettermentList : BusinessBindingListBase<ManagerBettermentList, IndentManagerBettermentDataItem>
    {
        /// <summary>
        /// Prevent direct creation
        /// </summary>
        private ManagerBettermentList()
        {
        }

        public static ManagerBettermentList CreateNew()
        {
            return DataPortal.CreateChild<ManagerBettermentList>();

        }
        internal static ManagerBettermentList GetList(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<ManagerBettermentList>(dr);
        }

        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // List-change events are switched off while the rows are added and switched back on
            // after the last row.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                // Adds one item per reader row until Read returns false.
                Add(IndentManagerBettermentDataItem.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        public IndentManagerBettermentDataItem GetByIndentBettermentId(long indentBettermentId)
        {
            foreach (IndentManagerBettermentDataItem dataItem in this)
            {
                if (dataItem.IndentBettermentId == indentBettermentId)
                {
                    return dataItem;
                }
            }
            throw new Beldelin.PromotionalOffice.DataLayer.DataNotFoundException(string.Format("IndentBettermentId not found: {0}", indentBettermentId));
        }

        public IndentManagerBettermentDataItem GetByDataId(Guid indentManagerBettermentDataId)
        {
            foreach (IndentManagerBettermentDataItem dataItem in this)
            {
                if (dataItem.IndentManagerBettermentDataId == indentManagerBettermentDataId)
                {
                    return dataItem;
                }
            }
            throw new Beldelin.PromotionalOffice.DataLayer.DataNotFoundException(string.Format("IndentManagerBettermentDataItemId not found: {0}", indentManagerBettermentDataId));
        }

        public IndentManagerBettermentDataItem GetBySortNumber(int sortNumber)
        {
            foreach (IndentManagerBettermentDataItem dataItem in this)
            {
                if (dataItem.IndentBettermentSortNumber == sortNumber)
                {
                    return dataItem;
                }
            }
            throw new Beldelin.PromotionalOffice.DataLayer.DataNotFoundException(string.Format("IndentBettermentSortNumber not found: {0}", sortNumber));
        }

        /// <summary>
        /// Starts at sortNumber and moves up by one until an item has a non-null
        /// BettermentQuantityToOrder. Example: with sort numbers 1, 2 and 3 holding quantities
        /// null, null and 5, a start of 1 returns item 3. If a number in the run is absent, or no
        /// later item has a quantity, GetBySortNumber throws DataNotFoundException.
        /// </summary>
        public IndentManagerBettermentDataItem GetNextItemWithValueBySortNumber(int sortNumber)
        {
            IndentManagerBettermentDataItem indentManagerBettermentDataItem;
            do
            {
                indentManagerBettermentDataItem = GetBySortNumber(sortNumber);

                if (indentManagerBettermentDataItem.BettermentQuantityToOrder == null)
                {
                    sortNumber++;
                }
            }
            while (indentManagerBettermentDataItem.BettermentQuantityToOrder == null);
            return indentManagerBettermentDataItem;
        }

        public bool ContainsSortNumber(int sortNumber)
        {
            foreach (IndentManagerBettermentDataItem dataItem in this)
            {
                if (dataItem.IndentBettermentSortNumber == sortNumber)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
