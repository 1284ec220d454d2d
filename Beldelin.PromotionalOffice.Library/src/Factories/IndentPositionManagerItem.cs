/*
 * Keeps an IndentManagerPositionDataItem in step with one IndentPosition and that position's
 * betterment list. CreateNew builds fresh data from a position. Create instead adopts stored data
 * and copies its id, minimum quantity and quantity correction onto the position. After
 * RebindToPosition subscribes the handlers, they mirror added or deleted betterments, quantity
 * changes and direct-dispatch or supplier changes into the data. SaveManagerData copies ids and
 * sort numbers back before saving. SetDirectDispatchValues decides whether a betterment's order
 * quantities are tracked, by checking whether it ships directly to the same supplier as the next
 * betterment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Csla.Core;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;


namespace Beldelin.PromotionalOffice.Library.Factories
{
    [Serializable]
    public class IndentPositionManagerItem
    {
        private IndentPositionManagerItem(IndentPosition indentPosition)
        {
            // Builds new data from the position; Create later replaces it with the data item it is
            // given.
            this.IndentManagerPositionData = IndentManagerPositionDataItem.CreateNew(indentPosition);
        }

        public IndentManagerPositionDataItem IndentManagerPositionData
        {
            get; private set;
        }

        #region setting up objects and bindings

        public static IndentPositionManagerItem CreateNew(IndentPosition indentPosition)
        {
            return new IndentPositionManagerItem(indentPosition);
        }

        /// <summary>
        /// A null position skips the copying, so only the current data is saved.
        /// </summary>
        public void SaveManagerData(IndentPosition indentPosition)
        {
            if (indentPosition != null)
            {
                this.IndentManagerPositionData.IndentPositionId = indentPosition.IndentPositionId;
                // A HandleLacs of 0 is stored as null rather than as 0.
                this.IndentManagerPositionData.HandleLacs = indentPosition.HandleLacs == 0 ? null : (long?)indentPosition.HandleLacs;
                this.IndentManagerPositionData.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;

                // Each betterment finds its data item through IndentManagerBettermentDataId. The
                // item then takes the betterment's current id and sort number, so later lookups by
                // betterment id and sort order match the list.
                foreach (var indentBetterment in indentPosition.IndentBetterments)
                {
                    var dataItem = this.IndentManagerPositionData.ManagerBetterments.GetByDataId(indentBetterment.IndentManagerBettermentDataId);
                    dataItem.IndentBettermentId = indentBetterment.IndentBettermentId;
                    dataItem.IndentBettermentSortNumber = indentBetterment.SortNumber;
                }
            }
            this.IndentManagerPositionData.Save();
        }

        /// <summary>
        /// The data item passed in replaces the one made by the constructor, and its values flow
        /// back onto the position, so the position reflects the stored manager data.
        /// </summary>
        public static IndentPositionManagerItem Create(IndentPosition indentPosition, IndentManagerPositionDataItem dataItem)
        {
            var result = new IndentPositionManagerItem(indentPosition);
            result.IndentManagerPositionData = dataItem;
            indentPosition.IndentManagerPositionDataId = dataItem.IndentManagerPositionDataId;
            indentPosition.SetIndentMinimumQuantity(dataItem.IndentMinimumQuantity);
            indentPosition.QuantityCorrection = dataItem.IndentQuantityCorrection;
            return result;
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this again for the same position
        /// leaves a single subscription and no handler fires twice.
        /// </summary>
        public void RebindToPosition(IndentPosition indentPosition)
        {
            indentPosition.IndentBetterments.ChildChanged -= this.IndentBettermentsOnChildChanged;
            indentPosition.IndentBetterments.ChildChanged += this.IndentBettermentsOnChildChanged;
            indentPosition.IndentBetterments.ListChanged -= this.IndentBettermentsOnListChanged;
            indentPosition.IndentBetterments.ListChanged += this.IndentBettermentsOnListChanged;
            indentPosition.PropertyChanged -= IndentPositionOnPropertyChanged;
            indentPosition.PropertyChanged += IndentPositionOnPropertyChanged;
        }

        #endregion
        

        #region eventhandler from position

        private void IndentBettermentsOnListChanged(object sender, ListChangedEventArgs listChangedEventArgs)
        {
            // For an added betterment, a matching data item is created. If the betterment is not
            // first, its predecessor is re-checked with the new betterment as its next step. For
            // example, with sort number 3 added, betterment 2 loses its tracked quantities if it
            // ships directly to the same supplier as 3.
            if (listChangedEventArgs.ListChangedType == ListChangedType.ItemAdded)
            {
                var indentBettermentList = sender as IndentBettermentList;
                var addedIndentBetterment = indentBettermentList[listChangedEventArgs.NewIndex];
                var newIndentBettermentManagerData = IndentManagerBettermentDataItem.CreateNew(addedIndentBetterment);
                this.IndentManagerPositionData.ManagerBetterments.Add(newIndentBettermentManagerData);

                if (addedIndentBetterment.SortNumber > 1)
                {
                    var indentBetterment = indentBettermentList.GetItemBySortNumber(addedIndentBetterment.SortNumber - 1);
                    IndentManagerBettermentDataItem bettermentDataOfCurrentBetterment = this.IndentManagerPositionData.ManagerBetterments.GetByIndentBettermentId(indentBetterment.IndentBettermentId);
                    SetDirectDispatchValues(bettermentDataOfCurrentBetterment, indentBetterment, addedIndentBetterment);
                }
            }

            // A deletion gives only an index, so any data item whose betterment id is no longer in
            // the list counts as removed.
            if (listChangedEventArgs.ListChangedType == ListChangedType.ItemDeleted)
            {
                var indentBettermentList = sender as IndentBettermentList;
                var notExistingItems = new List<IndentManagerBettermentDataItem>();
                IndentBetterment ib;

                foreach (var indentManagerBettermentDataItem in this.IndentManagerPositionData.ManagerBetterments)
                {
                    ib = indentBettermentList.GetItem(indentManagerBettermentDataItem.IndentBettermentId);
                    if (ib == null)
                    {
                        notExistingItems.Add(indentManagerBettermentDataItem);
                    }
                }

                // Removal happens in a second loop so the collection is not changed while it is
                // being enumerated.
                foreach (var indentManagerBettermentDataItem in notExistingItems)
                {
                    this.IndentManagerPositionData.ManagerBetterments.Remove(indentManagerBettermentDataItem);
                }

                // Removing a betterment changes which betterment follows which, so every
                // betterment is re-checked.
                this.SetDirectDispatchValuesForAllPositions(indentBettermentList);
            }
        }

        private void IndentBettermentsOnChildChanged(object sender, ChildChangedEventArgs childChangedEventArgs)
        {
            if (childChangedEventArgs.PropertyChangedArgs == null)
            {
                return;
            }
            // Only DirectDispatch and SupplierId feed the dispatch decision, so other property
            // changes are ignored.
            if (childChangedEventArgs.PropertyChangedArgs.PropertyName != "DirectDispatch" && childChangedEventArgs.PropertyChangedArgs.PropertyName != "SupplierId")
            {
                return;
            }

            var indentBettermentList = sender as IndentBettermentList;
            var indentBetterment = childChangedEventArgs.ChildObject as IndentBetterment;
            IndentManagerBettermentDataItem bettermentData = this.IndentManagerPositionData.ManagerBetterments.GetByIndentBettermentId(indentBetterment.IndentBettermentId);
            bettermentData.IndentBettermentSortNumber = indentBetterment.SortNumber;

            // The check runs against the next betterment unless this one has the highest sort
            // number. The predecessor is then re-checked against this one, because the
            // predecessor's comparison uses this betterment's supplier. For example, a change on 2
            // of 3 re-checks 2 against 3 and 1 against 2.
            if (indentBettermentList.Count > indentBetterment.SortNumber)
            {
                var indentBettermentNext = indentBettermentList.GetItemBySortNumber(indentBetterment.SortNumber + 1);
                SetDirectDispatchValues(bettermentData, indentBetterment, indentBettermentNext);
            }

            if (indentBetterment.SortNumber > 1)
            {
                var indentBettermentBefore = indentBettermentList.GetItemBySortNumber(indentBetterment.SortNumber - 1);
                IndentManagerBettermentDataItem bettermentDataBefore = this.IndentManagerPositionData.ManagerBetterments.GetByIndentBettermentId(indentBettermentBefore.IndentBettermentId);
                SetDirectDispatchValues(bettermentDataBefore, indentBettermentBefore, indentBetterment);
            }
        }

        private void IndentPositionOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Quantity")
            {
                var indentPosition = sender as IndentPosition;

                // an tatsächliche Topmenge anpassen
                var diffQuantity = this.IndentManagerPositionData.IndentQuantity - indentPosition.Quantity;
                this.IndentManagerPositionData.IndentQuantity -= diffQuantity;
                this.IndentManagerPositionData.ArticleQuantityMissing -= diffQuantity;

                // an Mengen in Betterments anpassen
                foreach (IndentManagerBettermentDataItem bettermentData in this.IndentManagerPositionData.ManagerBetterments)
                {
                    // Betterments with a null to-order quantity are untracked, so they are
                    // skipped. Tracked ones drop by the diff scaled by their ratio, so 20 with
                    // ratio 2 removes 40.
                    if (bettermentData.BettermentQuantityToOrder != null)
                    {
                        bettermentData.BettermentQuantityToOrder -= (diffQuantity * bettermentData.RatioToPosition);
                    }
                }
            }
        }

        #endregion
        
        #region Tools

        private void SetDirectDispatchValuesForAllPositions(IndentBettermentList indentBetterments)
        {
            // Each betterment is compared with the one at its sort number plus one. A null next
            // betterment counts as the end of the chain.
            foreach (var indentBetterment in indentBetterments)
            {
                IndentManagerBettermentDataItem bettermentDataOfCurrentBetterment = this.IndentManagerPositionData.ManagerBetterments.GetByIndentBettermentId(indentBetterment.IndentBettermentId);

                var nextBetterment = indentBetterments.GetItemBySortNumber(indentBetterment.SortNumber + 1);
                SetDirectDispatchValues(bettermentDataOfCurrentBetterment, indentBetterment, nextBetterment);
            }
        }

        /// <summary>
        /// A null BettermentQuantityToOrder marks a betterment as not ordered on its own. If it is
        /// tracked, ships directly, and the next betterment has the same supplier, all four
        /// quantities are cleared. If it is untracked and that condition fails, tracking starts:
        /// to-order takes the betterment's quantity, and the other three take a zero of the same
        /// kind from CreateZero. In every other case nothing changes.
        /// </summary>
        internal static void SetDirectDispatchValues(IndentManagerBettermentDataItem bettermentDataOfCurrentBetterment, IndentBetterment currentBetterment, IndentBetterment nextBetterment)
        {
            if (bettermentDataOfCurrentBetterment.BettermentQuantityToOrder != null)
            {
                if (nextBetterment != null && currentBetterment.DirectDispatch && nextBetterment.SupplierId == currentBetterment.SupplierId)
                {
                    bettermentDataOfCurrentBetterment.BettermentQuantityToOrder = null;
                    bettermentDataOfCurrentBetterment.BettermentQuantityNotDelivered = null;
                    bettermentDataOfCurrentBetterment.BettermentQuantityOrderable = null;
                    bettermentDataOfCurrentBetterment.BettermentQuantityOrdered = null;
                }
            }
            else if (bettermentDataOfCurrentBetterment.BettermentQuantityToOrder == null)
            {
                if (nextBetterment == null || !(currentBetterment.DirectDispatch && currentBetterment.SupplierId == nextBetterment.SupplierId))
                {
                    bettermentDataOfCurrentBetterment.BettermentQuantityToOrder = currentBetterment.Quantity;
                    bettermentDataOfCurrentBetterment.BettermentQuantityNotDelivered = currentBetterment.Quantity.CreateZero();
                    bettermentDataOfCurrentBetterment.BettermentQuantityOrderable = currentBetterment.Quantity.CreateZero();
                    bettermentDataOfCurrentBetterment.BettermentQuantityOrdered = currentBetterment.Quantity.CreateZero();
                }
            }
        }

        #endregion
    }
}
