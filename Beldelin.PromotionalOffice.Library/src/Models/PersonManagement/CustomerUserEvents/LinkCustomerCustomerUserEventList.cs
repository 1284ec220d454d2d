/*
 * Keeps the task links of one customer, or of all customers, as an ordered list in which each item
 * carries a sort number counted from 1. The two fetches fill the list from the link table joined
 * with the customer name. The custom enumerator walks items by sort number, while MoveUp, MoveDown
 * and RemoveItem keep the numbers adjacent by swapping or shifting them. Saving first pushes items
 * flagged MoveToHistory toward the end of the order and then lets the children save themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;
using System.ComponentModel;
using Csla.Core;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents
{
    [Serializable]
    public class LinkCustomerCustomerUserEventList :
        DisposableBusinessListBase<LinkCustomerCustomerUserEventList, LinkCustomerCustomerUserEvent>
    {

        /// <summary>
        /// Set only by the criteria fetch. It stays 0 for the list of all customers, which makes
        /// AddNewCore refuse new items, and it is copied to each item added.
        /// </summary>
        private Int64 _customerId;

        #region Populate

        /// <summary>
        /// CSLA routes GetListByCustomerId here because its criteria is a GetByIdCriteria. The id
        /// is stored before querying so that later adds use the same customer.
        /// </summary>
        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            _customerId = criteria.PrimaryId;

            using (var conMan = Database.GetConnectionManager())
            {
                using (var cm = conMan.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = @"
SELECT 
    [LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventId],
    [LinkCustomerCustomerUserEvent].[CustomerId],
    [LinkCustomerCustomerUserEvent].[UserId],
    [LinkCustomerCustomerUserEvent].[AgentId],
    [LinkCustomerCustomerUserEvent].[Notiz],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventNameBackup],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventDescriptionBackup],
    [LinkCustomerCustomerUserEvent].[InsertDate],
    [LinkCustomerCustomerUserEvent].[SollEndDate],
    [LinkCustomerCustomerUserEvent].[EndDate],
    [LinkCustomerCustomerUserEvent].[Sortnumber],
    [Customer].[Name] AS CustomerName
FROM 
    [LinkCustomerCustomerUserEvent]
	LEFT OUTER JOIN [Customer]
		ON
			[Customer].[CustomerId] = [LinkCustomerCustomerUserEvent].[CustomerId]
WHERE
    [LinkCustomerCustomerUserEvent].[CustomerId] = @CustomerId";

                    // The id is bound as a BigInt parameter rather than written into the SQL text.
                    cm.Parameters.Add("CustomerId", SqlType.BigInt).Value = _customerId;

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Reached through GetList with no criteria. It runs the same query without the WHERE
        /// clause and leaves _customerId at 0.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var conMan = Database.GetConnectionManager())
            {
                using (var cm = conMan.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = @"
SELECT 
    [LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventId],
    [LinkCustomerCustomerUserEvent].[CustomerId],
    [LinkCustomerCustomerUserEvent].[UserId],
    [LinkCustomerCustomerUserEvent].[AgentId],
    [LinkCustomerCustomerUserEvent].[Notiz],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventNameBackup],
    [LinkCustomerCustomerUserEvent].[CustomerUserEventDescriptionBackup],
    [LinkCustomerCustomerUserEvent].[InsertDate],
    [LinkCustomerCustomerUserEvent].[SollEndDate],
    [LinkCustomerCustomerUserEvent].[EndDate],
    [LinkCustomerCustomerUserEvent].[Sortnumber],
    [Customer].[Name] AS CustomerName
FROM 
    [LinkCustomerCustomerUserEvent]
	LEFT OUTER JOIN [Customer]
		ON
			[Customer].[CustomerId] = [LinkCustomerCustomerUserEvent].[CustomerId]";


                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        private void Fetch(SafeDataReader dr)
        {
            // Change events are switched off while rows are added so that bound views do not react
            // to each loaded item. They are switched back on after the last row.
            RaiseListChangedEvents = false;

            while (dr.Read())
            {
                // Each row becomes a child item through FetchItem, in the order the reader returns
                // rows, which need not be sort order.
                Add(LinkCustomerCustomerUserEvent.FetchItem(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        #region Save overrides

        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            // Walks from the end so each flagged item is visited once by index; only sort numbers
            // change here, not list positions. Example: with three items and one flagged at number
            // 1, it moves to 2 and then to 3, and the loop ends because 3 is not below Count.
            for (int i = Count - 1; i >= 0; --i)
            {
                var ev = this[i];
                if (ev.MoveToHistory)
                {
                    // Each MoveDown raises the number by one; if MoveDown cannot move (number 0 or
                    // already the highest), the loop stops where the task is.
                    while (ev.SortNumber < Count)
                    {
                        // heading st the end of the list
                        int before = ev.SortNumber;
                        MoveDown(ev);
                        if (ev.SortNumber == before)
                        {
                            break;
                        }
                    }
                }
            }

            using (var conMan = Database.GetConnectionManager())
            {
                // Child_Update saves the items while the connection manager from the using block
                // is still held open.
                Child_Update();
            }
            RaiseListChangedEvents = true;
        }

        public static LinkCustomerCustomerUserEventList GetList()
        {
            return DataPortal.Fetch<LinkCustomerCustomerUserEventList>();
        }

        public static LinkCustomerCustomerUserEventList GetListByCustomerId(Int64 customerId)
        {
            return DataPortal.Fetch<LinkCustomerCustomerUserEventList>(new GetByIdCriteria(customerId));
        }

        #endregion

        /// <summary>
        /// Adding is only allowed on a list fetched for one customer. The new item is put into the
        /// list first and then given that customer id and the next sort number.
        /// </summary>
        protected override object AddNewCore()
        {
            if (_customerId == 0)
            {
                throw new NotSupportedException("NotAllowedInTodoList");
            }
            var item = LinkCustomerCustomerUserEvent.CreateNewObject();
            Add(item);

            item.CustomerId = _customerId;
            item.SortNumber = GetNextSortNumber();

            return item;
        }

        #region enumerator

        /// <summary>
        /// Class for enumeration over the sorted list
        /// </summary>
        private class POSortetEnumerator : IEnumerator
        {
            #region instancevariables

            private readonly LinkCustomerCustomerUserEventList _list; // referenz auf List 
            private int _currentSortNumber; //Zähler 
            /// <summary>
            /// Starts at -1 so Current fails before the first MoveNext. _currentSortNumber starts
            /// at 0, meaning no number has been visited yet.
            /// </summary>
            private int _currentIndex = -1; // position of the current item in the list
            #endregion

            /// <summary>
            /// CTOR
            /// </summary>
            /// <param name="list"></param>
            public POSortetEnumerator(LinkCustomerCustomerUserEventList list)
            {
                _list = list;
            }

            /// <summary>
            /// Implements 
            /// </summary>
            /// <returns></returns>
            public bool MoveNext()
            {
                // Yields items grouped by ascending sort number, and by index within one number.
                // Example: sort numbers 2, 1, 2 at indexes 0, 1, 2 yield index 1, then 0, then 2;
                // the next call finds no further 2 and no 3, and ends. The walk stops at the first
                // number with no item, so items after a gap or numbered 0 are not reached.
                if (_list.Count == 0)
                {
                    return false;
                }
                // Further items sharing the current number come first.
                if (_currentSortNumber > 0 && FindIndex(_currentSortNumber, _currentIndex + 1))
                {
                    return true;
                }
                _currentSortNumber++;

                return FindIndex(_currentSortNumber, 0);
            }

            /// <summary>
            /// Searches from start onward for the first item with the given number and records its
            /// index. On failure, _currentIndex keeps its previous value.
            /// </summary>
            private bool FindIndex(int sortNumber, int start)
            {
                for (int i = start; i < _list.Count; i++)
                {
                    if (_list[i].SortNumber == sortNumber)
                    {
                        _currentIndex = i;
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Implements 
            /// </summary>
            public void Reset()
            {
                // Returns to the state of a new enumerator, so the next MoveNext starts again at
                // sort number 1.
                _currentSortNumber = 0;
                _currentIndex = -1;
            }

            /// <summary>
            /// Implements 
            /// </summary>
            /// <returns></returns>
            public object Current
            {
                get
                {
                    try
                    {
                        // Any failure of the indexer, such as index -1 before the first MoveNext,
                        // is reported as InvalidOperationException with the cause kept as the
                        // inner exception.
                        return _list[_currentIndex];
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidOperationException("Dows not exist", ex);
                    }
                }

            }
        }

        /// <summary>
        /// Implements IEnumerable
        /// </summary>
        /// <returns>Sortet enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // This public method hides the base enumerator for foreach on this class, including
            // the loop in GetHighestSortNumber, so such loops see items in sort order.
            return new POSortetEnumerator(this);
        } 
        #endregion

        protected override void RemoveItem(int index)
        {
            // The number is read before removal because the item is gone afterwards.
            int removeSort = this[index].SortNumber;
            base.RemoveItem(index);

            //
            // consolidate the sort numbers to avoid "holes"
            //
            for (int j = 0; j < Count; j++)
            {
                var itemJ = this[j];
                // Every item above the removed number moves down one, so removing 2 from 1, 2, 3,
                // 4 leaves 1, 2, 3.
                if (itemJ.SortNumber > removeSort)
                {
                    itemJ.SortNumber = itemJ.SortNumber - 1;
                }
            }
        }

        private int GetNextSortNumber()
        {
            // One past the highest number, so an empty list gives 1 and a list numbered 1 to 3
            // gives 4.
            int high = GetHighestSortNumber();
            high++;
            return high;
        }

        private int GetHighestSortNumber()
        {
            int high = 0;
            // This foreach uses the sort-order enumerator, so it only sees the unbroken run of
            // numbers from 1. It returns the last number of that run, or 0 when no item is
            // numbered 1.
            foreach (LinkCustomerCustomerUserEvent item in this)
            {
                if (item.SortNumber > high)
                {
                    high = item.SortNumber;
                }
            }
            return high;
        }
        /// <summary>
        /// access an item by its sort number
        /// </summary>
        private LinkCustomerCustomerUserEvent GetItemBySortNumber(int sortNumber)
        {
            // Returns the first item in index order that has that number, or null when none has
            // it.
            for (int i = 0; i < Count; i++)
            {
                var item = this[i];
                if (item.SortNumber == sortNumber) return item;
            }
            return null;
        }
        #region Move Up/Down

        // Hoch- und Runterschieben 
        public void MoveUp(LinkCustomerCustomerUserEvent item)
        {
            // Items that are not in this list are rejected, with the parameter name as the
            // message.
            if (!Contains(item))
            {
                throw new ArgumentOutOfRangeException("item");
            }

            int sort = item.SortNumber;
            // prüfen, ob wir überhaupt nach oben schieben können
            if (sort > 1 && sort <= GetHighestSortNumber())
            {
                // Only items numbered from 2 up to the highest can move up. The item at sort-1
                // gets sort and this item gets sort-1, which swaps the two numbers.
                var up = GetItemBySortNumber(sort - 1);

                up.SortNumber = up.SortNumber + 1;
                item.SortNumber = item.SortNumber - 1;
                // The event carries the item's new sort number, not its index in the list.
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, item.SortNumber));
            }
        }

        public void MoveDown(LinkCustomerCustomerUserEvent item)
        {
            if (!Contains(item))
            {
                throw new ArgumentOutOfRangeException("item");
            }

            int sort = item.SortNumber;
            // prüfen, ob wir überhaupt nach unten schieben können

            if (sort > 0 && sort < GetHighestSortNumber())
            {
                // Only items numbered from 1 to one below the highest can move down. This swaps
                // numbers with the item at sort+1, so 2 and 3 become 3 and 2.
                var next = GetItemBySortNumber(sort + 1);

                next.SortNumber = next.SortNumber - 1;
                item.SortNumber = item.SortNumber + 1;
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, item.SortNumber));
            }
        } 
        #endregion
    }
}
