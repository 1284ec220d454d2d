/*
 * Holds the ids assigned to one parent (customer, contact person or supplier) for a single source
 * type, and keeps them in step with a lookup selection. The source type is stored once, either by
 * Create through Child_Create or by FetchList, and must be set before AddNew or TargetId is used,
 * since both read it. AddId, RemoveId and Contains scan the items by Id, and SyncList builds on
 * RemoveId and AddId so that the list ends up holding exactly the selected ids.
 */
#pragma warning disable 1591

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    using System;
    using System.Collections.Generic;
    using Csla;
    using Interfaces;

    [Serializable]
    public class ShowDescriptionAssignedList : DisposableBusinessListBase<ShowDescriptionAssignedList, ShowDescriptionAssignedItem>, IAssignEditLookUpControlIdList
    {
        /// <summary>
        /// Set only by Child_Create and FetchList. It picks the type passed to new items and the
        /// parent cast in TargetId.
        /// </summary>
        private ShowDescriptionSourceEnum _sourceType;

        /// <summary>
        /// Called by AddNew. It passes the stored source type so that new items match the type of
        /// the items already loaded.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = ShowDescriptionAssignedItem.CreateNewObject(_sourceType);
            Add(item);
            return item;
        }

        /// <summary>
        /// Gibt die TargetID in Abhängigkeit von sourceType zurück
        /// </summary>
        public long TargetId
        {
            // Casts Parent to the type that matches the source type, so a parent of another type
            // throws InvalidCastException. For example, SupplierSign returns the parent Supplier's
            // SupplierId.
            get
            {
                switch (_sourceType)
                {
                    case ShowDescriptionSourceEnum.None:
                        throw new InvalidOperationException("SourceNotSet");
                    case ShowDescriptionSourceEnum.SecondaryCustomerSign:
                    case ShowDescriptionSourceEnum.CustomerSelectableInfo:
                    case ShowDescriptionSourceEnum.PriceGroupSign:
                    case ShowDescriptionSourceEnum.Branch:
                    case ShowDescriptionSourceEnum.CustomerSign:
                        return ((Customer)this.Parent).CustomerId;
                    case ShowDescriptionSourceEnum.SecondaryMailingSign:
                    case ShowDescriptionSourceEnum.AdditionalMailingSign:
                        return ((ContactPerson)this.Parent).ContactPersonId;
                    case ShowDescriptionSourceEnum.SupplierSign:
                        return ((Supplier)this.Parent).SupplierId;
                    // Any value not listed above, RejectionReason among them, ends here.
                    default:
                        throw new NotImplementedException("UnknownSourceType:" + this._sourceType.ToString());
                }
            }
        }

        #region Factory Methods

        /// <summary>
        /// DataPortal.CreateChild in Create calls this method. The type is stored before
        /// base.Child_Create runs.
        /// </summary>
        [RunLocal]
        private void Child_Create(ShowDescriptionSourceEnum itemType)
        {
            this._sourceType = itemType;
            base.Child_Create();
        }

        #endregion Factory Methods

        #region Helpers

        /// <summary>
        /// Does nothing if the id is already present, so calling it twice still leaves one item.
        /// Otherwise AddNew adds an item with the default Id, and the Id is set afterwards.
        /// </summary>
        public void AddId(long id)
        {
            foreach (ShowDescriptionAssignedItem item in this)
            {
                if (item.Id == id)
                {
                    return;
                }
            }
            ShowDescriptionAssignedItem newItem = AddNew();
            newItem.Id = id;
        }

        /// <summary>
        /// Only the first matching item is removed, and an unknown id is ignored. The match is
        /// found first and removed after the loop ends.
        /// </summary>
        public void RemoveId(long id)
        {
            ShowDescriptionAssignedItem itemToDelete = null;
            foreach (ShowDescriptionAssignedItem item in this)
            {
                if (item.Id == id)
                {
                    itemToDelete = item;
                    break;
                }
            }
            if (itemToDelete != null)
            {
                this.Remove(itemToDelete);
            }
        }

        /// <summary>
        /// Linear scan by Id; returns false on an empty list.
        /// </summary>
        public bool Contains(long id)
        {
            foreach (ShowDescriptionAssignedItem item in this)
            {
                if (item.Id == id)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion Helpers

        /// <summary>
        /// Example: items {1,2,3} and lookup {2,4}. Ids 1 and 3 are collected and then removed, and
        /// AddId skips 2 and adds 4, which gives {2,4}. Removal waits until enumeration ends
        /// because removing inside the foreach would change the collection being enumerated. An
        /// empty lookup list clears every item, and duplicate lookup ids are added once.
        /// </summary>
        public void SyncList(List<IAssignEditLookUpControlData> lookUpControlDataList)
        {
            List<long> deleteIds = new List<long>();

            foreach (ShowDescriptionAssignedItem item in this)
            {
                bool found = false;
                foreach (IAssignEditLookUpControlData lookUpItem in lookUpControlDataList)
                {
                    if (lookUpItem.Id == item.Id)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    deleteIds.Add(item.Id);
                }
            }

            foreach (long deleteId in deleteIds)
            {
                this.RemoveId(deleteId);
            }

            foreach (IAssignEditLookUpControlData lookUpItem in lookUpControlDataList)
            {
                this.AddId(lookUpItem.Id);
            }
        }

        /// <summary>
        /// Exposes the items through the IAssignEditLookUpControlId interface.
        /// </summary>
        public IList<IAssignEditLookUpControlId> GetArray()
        {
            return this.ToArray();
        }

        /// <summary>
        /// Returns a new list of the ids in item order, so changing it does not change this list.
        /// </summary>
        public List<long> GetIdList()
        {
            List<long> items = new List<long>();
            foreach (ShowDescriptionAssignedItem item in this)
            {
                items.Add(item.Id);
            }
            return items;
        }

        public static ShowDescriptionAssignedList Create(ShowDescriptionSourceEnum sourceType)
        {
            try
            {
                // The DataPortalException is unwrapped so that callers receive the business
                // exception.
                return DataPortal.CreateChild<ShowDescriptionAssignedList>(sourceType);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        #region Data Access

        /// <summary>
        /// Builds the list directly, without the data portal, from every remaining row of the
        /// reader. The reader stays open, so the caller owns it and must dispose it.
        /// </summary>
        internal static ShowDescriptionAssignedList FetchList(global::Csla.Data.SafeDataReader reader, ShowDescriptionSourceEnum sourceType)
        {
            ShowDescriptionAssignedList list = new ShowDescriptionAssignedList();
            list._sourceType = sourceType;
            while (reader.Read())
            {
                list.Add(ShowDescriptionAssignedItem.FetchItem(reader, sourceType));
            }
            return list;
        }

        #endregion Data Access
    }
}
