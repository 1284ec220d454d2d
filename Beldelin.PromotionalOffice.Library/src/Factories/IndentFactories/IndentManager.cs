/*
 * Keeps one manager item per non-expense indent position, pairing the position with its manager
 * data and the betterment data under it. CreateNew builds the items from the indent's own
 * positions, while Fetch reads them from a data reader with two result sets, unless the indent has
 * a successor. Both then call RebindToIndent, which subscribes to the position list's ListChanged
 * event so that later adds and deletes in that list keep the manager items in step.
 * SaveManagerData passes each item its matching position to persist. Lookups by position id scan
 * the items in order and throw DataNotFoundException when none matches.
 */
namespace Beldelin.PromotionalOffice.Library.Factories.IndentFactories
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Csla.Data;

    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

    [Serializable]
    public class IndentManager
    {
        /// <summary>
        /// The indent whose positions are tracked; its position list is also the source of the
        /// ListChanged subscription made in RebindToIndent.
        /// </summary>
        private readonly Indent _indent;

        /// <summary>
        /// Lookups return the first item whose position id matches, so each position id is expected
        /// to have at most one item here.
        /// </summary>
        private readonly List<IndentPositionManagerItem> _indentPositionManagers = new List<IndentPositionManagerItem>();
        
        /// <summary>
        /// Private, so instances come only from CreateNew or Fetch.
        /// </summary>
        private IndentManager(Indent indent)
        {
            _indent = indent;
        }

        /// <summary>
        /// Returns the first match. Expense positions never get an item, so asking for one of them
        /// throws, as does asking for any id after Fetch on an indent with a successor.
        /// </summary>
        public IndentManagerPositionDataItem GetPostionData(long indentPositionId)
        {
            foreach (var item in _indentPositionManagers)
            {
                if (item.IndentManagerPositionData.IndentPositionId == indentPositionId)
                {
                    return item.IndentManagerPositionData;
                }
            }

            throw new DataNotFoundException(string.Format("FactoryHasNoPositionWithId: {0}", indentPositionId));
        }

        /// <summary>
        /// Builds fresh manager data for every non-expense position and a betterment data item for
        /// each of its betterments.
        /// </summary>
        public static IndentManager CreateNew(Indent indent)
        {
            var indentManager = new IndentManager(indent);
            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                if (!indentPosition.IsExpense)
                {
                    var indentPositionManagerItem = IndentPositionManagerItem.CreateNew(indentPosition);
                    indentManager._indentPositionManagers.Add(indentPositionManagerItem);
                    foreach (var indentBetterment in indentPosition.IndentBetterments)
                    {
                        var indentManagerBettermentDataItem = IndentManagerBettermentDataItem.CreateNew(indentBetterment);
                        indentPositionManagerItem.IndentManagerPositionData.ManagerBetterments.Add(indentManagerBettermentDataItem);
                        // Every betterment after the first is linked to the one whose sort number
                        // is one lower, so sort numbers 1, 2, 3 give the pairs (1,2) and (2,3).
                        // The earlier betterment's data item must already be in
                        // ManagerBetterments, which holds when betterments are enumerated in
                        // ascending sort order.
                        if (indentBetterment.SortNumber > 1)
                        {
                            var indentBettermentBefore = indentPosition.IndentBetterments.GetItemBySortNumber(indentBetterment.SortNumber - 1);
                            var indentManagerBettermentDataItemBefore =
                                indentPositionManagerItem.IndentManagerPositionData.ManagerBetterments.GetByIndentBettermentId(
                                    indentBettermentBefore.IndentBettermentId);
                            IndentPositionManagerItem.SetDirectDispatchValues(
                                indentManagerBettermentDataItemBefore,
                                indentBettermentBefore,
                                indentBetterment);
                        }
                    }
                }
            }

            // Runs only after all items exist, because rebinding looks up a manager for every
            // non-expense position and GetManager throws when one is missing.
            indentManager.RebindToIndent();

            return indentManager;
        }

        internal void SaveManagerData()
        {
            foreach (var indentPositionManagerItem in _indentPositionManagers)
            {
                // The position is looked up with TryGetIndentPosition, and whatever it returns is
                // passed on to the item unchanged.
                var position = _indent.IndentPositions.TryGetIndentPosition(indentPositionManagerItem.IndentManagerPositionData.IndentManagerPositionDataId);
                indentPositionManagerItem.SaveManagerData(position);
            }
        }

        public static IndentManager Fetch(Indent indent, SafeDataReader dr)
        {
            var indentManager = new IndentManager(indent);
            // With a successor, nothing is read from the reader and nothing is bound, so the
            // manager stays empty.
            if (!indent.HasSuccessor)
            {
                indentManager.CreatePositionManager(dr);
                indentManager.RebindToIndent();
            }

            return indentManager;
        }

        /// <summary>
        /// The reader must hold two result sets: position data rows first, then betterment data
        /// rows.
        /// </summary>
        private void CreatePositionManager(SafeDataReader dr)
        {
            var positionsData = new List<IndentManagerPositionDataItem>();
            while (dr.Read())
            {
                positionsData.Add(IndentManagerPositionDataItem.Fetch(dr));
            }

            dr.NextResult();
            var bettermentsData = new List<IndentManagerBettermentDataItem>();
            while (dr.Read())
            {
                bettermentsData.Add(IndentManagerBettermentDataItem.GetObject(dr));
            }

            // Attaches each betterment row to the position data with the same
            // IndentManagerPositionDataId; a betterment with no such position data throws
            // DataNotFoundException.
            foreach (var indentBetterment in bettermentsData)
            {
                bool wasFound = false;
                foreach (var indentPosition in positionsData)
                {
                    if (indentPosition.IndentManagerPositionDataId == indentBetterment.IndentManagerPositionDataId)
                    {
                        indentPosition.ManagerBetterments.Add(indentBetterment);
                        wasFound = true;
                        break;
                    }
                }

                if(wasFound == false)
                {
                    throw new DataNotFoundException(string.Format("IndentManagerPositionDataId:{0}", indentBetterment.IndentManagerPositionDataId));
                }
            }

            // Every position data row must name a position in the indent, and each of that
            // position's betterments must have a data item. Their data ids are copied back onto
            // the indent betterments, and the minimum quantity is set before the item is created.
            foreach (var indentManagerPositionData in positionsData)
            {
                var indentPosition = _indent.IndentPositions.GetIndentPosition(indentManagerPositionData.IndentPositionId);
                foreach (var indentBetterment in indentPosition.IndentBetterments)
                {
                    var indentManagerBettermentDataItem = indentManagerPositionData.ManagerBetterments.GetByIndentBettermentId(indentBetterment.IndentBettermentId);
                    indentBetterment.IndentManagerBettermentDataId = indentManagerBettermentDataItem.IndentManagerBettermentDataId;
                }

                indentPosition.SetIndentMinimumQuantity(indentManagerPositionData.IndentMinimumQuantity);

                _indentPositionManagers.Add(IndentPositionManagerItem.Create(indentPosition, indentManagerPositionData));
            }
        }

        /// <summary>
        /// Removing the handler before adding it means that repeated calls (from CreateNew, from
        /// Fetch, or public callers) leave only one subscription. Then each non-expense position is
        /// rebound to its manager item.
        /// </summary>
        public void RebindToIndent()
        {
            if (_indent.HasSuccessor)
            {
                return;
            }

            _indent.IndentPositions.ListChanged -= IndentPositionsOnListChanged;
            _indent.IndentPositions.ListChanged += IndentPositionsOnListChanged;

            foreach (IndentPosition position in _indent.IndentPositions)
            {
                if (!position.IsExpense)
                {
                    var manager = this.GetManager(position.IndentPositionId);
                    manager.RebindToPosition(position);
                }
            }
        }

        /// <summary>
        /// A new non-expense position, found at NewIndex, gets a fresh item. The ItemDeleted event
        /// does not carry the removed position, so every item is checked against the remaining list
        /// by its IndentManagerPositionDataId. Items that are no longer found have their data
        /// marked deleted but stay in the list.
        /// </summary>
        private void IndentPositionsOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            if (listChangedEventArgs.ListChangedType == ListChangedType.ItemAdded)
            {
                var positionList = sender as IndentPositionList;
                var position = positionList[listChangedEventArgs.NewIndex];
                if (position.IsExpense)
                {
                    return;
                }

                this._indentPositionManagers.Add(IndentPositionManagerItem.CreateNew(position));
            }

            if (listChangedEventArgs.ListChangedType == ListChangedType.ItemDeleted)
            {
                var positionList = sender as IndentPositionList;
                foreach (var indentPositionManager in this._indentPositionManagers)
                {
                    var indentPositionToCheck = positionList.TryGetIndentPosition(
                        indentPositionManager.IndentManagerPositionData.IndentManagerPositionDataId);
                    if (indentPositionToCheck == null)
                    {
                        indentPositionManager.IndentManagerPositionData.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Same search as GetPostionData, but returns the item itself, for rebinding.
        /// </summary>
        private IndentPositionManagerItem GetManager(long indentPositionId)
        {
            foreach (var item in _indentPositionManagers)
            {
                if (item.IndentManagerPositionData.IndentPositionId == indentPositionId)
                {
                    return item;
                }
            }

            throw new DataNotFoundException(string.Format("FactoryHasNoManagerForId: {0}", indentPositionId));
        }

        /// <summary>
        /// Non-throwing check that callers can use before calling GetPostionData.
        /// </summary>
        public bool ContainsManagerForPosition(long indentPositionId)
        {
            foreach (var item in _indentPositionManagers)
            {
                if (item.IndentManagerPositionData.IndentPositionId == indentPositionId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
