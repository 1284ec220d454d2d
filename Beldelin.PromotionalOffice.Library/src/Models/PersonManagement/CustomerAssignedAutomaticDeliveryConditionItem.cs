/*
 * Keeps the automatic delivery conditions assigned to a customer as a CSLA child list whose items
 * each store one condition id, exposed to lookup controls as a Guid key. FetchList fills the list
 * from a reader, one item per row. AddKey, RemoveKey and SyncList edit the list so it mirrors a
 * control's selection without adding an existing key twice. The items' insert and delete methods
 * take a connection and the owning Customer. Insert writes a
 * LinkCustomerAutomaticDeliveryCondition row only when the condition exists in
 * AutomaticDeliveryCondition, and delete removes rows matching both customer and condition.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class CustomerAssignedAutomaticDeliveryConditionList : DisposableBusinessListBase<CustomerAssignedAutomaticDeliveryConditionList, CustomerAssignedAutomaticDeliveryConditionItem>, Interfaces.IAssignEditGuidLookUpControlKeyList
    {
        private CustomerAssignedAutomaticDeliveryConditionList() { }

        /// <summary>
        /// Called by the list's AddNew. It creates the item through the data portal and adds it, so
        /// AddKey gets back an item that is already in the list.
        /// </summary>
        protected override object AddNewCore()
        {
            CustomerAssignedAutomaticDeliveryConditionItem item = CustomerAssignedAutomaticDeliveryConditionItem.CreateNewObject();
            Add(item);
            return item;
        }

        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
        }

        [RunLocal]
        protected void Child_Fetch(SafeDataReader dr)
        {
            // Turning notifications off avoids one ListChanged event per loaded row. They are
            // turned back on after the loop.
            RaiseListChangedEvents = false;

            // Each Read moves to the next row and FetchItem copies it into a new item, so an empty
            // reader gives an empty list.
            while (dr.Read())
                Add(CustomerAssignedAutomaticDeliveryConditionItem.FetchItem(dr));

            RaiseListChangedEvents = true;
        }

        public static CustomerAssignedAutomaticDeliveryConditionList CreateNew()
        {
            try
            {
                return DataPortal.CreateChild<CustomerAssignedAutomaticDeliveryConditionList>();
            }
            catch (DataPortalException ex)
            {
                // Rethrows the exception raised inside the creation code, so callers see it
                // instead of the DataPortalException wrapper.
                throw ex.BusinessException;
            }
        }

        internal static CustomerAssignedAutomaticDeliveryConditionList FetchList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CustomerAssignedAutomaticDeliveryConditionList>(dr);
        }

        #region IAssignEditGuidLookUpControlList Members

        /// <summary>
        /// ToArray returns a snapshot array of the items. Array covariance lets it be returned as a
        /// list of the key interface, and changing that array does not change this list.
        /// </summary>
        public System.Collections.Generic.IList<IAssignEditGuidLookUpControlKey> GetArray()
        {
            return ToArray();
        }

        /// <summary>
        /// Returns early if any item already has the key, so repeated calls add it only once.
        /// Otherwise AddNew runs AddNewCore and the key is set afterwards through SetProperty,
        /// which marks the new item as changed.
        /// </summary>
        public void AddKey(Guid key)
        {
            foreach (CustomerAssignedAutomaticDeliveryConditionItem item in this)
            {
                if (item.Key == key)
                    return;
            }

            CustomerAssignedAutomaticDeliveryConditionItem newItem = this.AddNew();
            newItem.Key = key;
        }

        /// <summary>
        /// Removes only the first item with this key, and an absent key is ignored. Removing a
        /// saved item from a CSLA list moves it to the deleted list, so its row is deleted on the
        /// next save.
        /// </summary>
        public void RemoveKey(Guid key)
        {
            CustomerAssignedAutomaticDeliveryConditionItem theItem = null;
            foreach (CustomerAssignedAutomaticDeliveryConditionItem item in this)
            {
                if (item.Key == key)
                {
                    theItem = item;
                    break;
                }
            }

            if (theItem != null)
                Remove(theItem);
        }

        /// <summary>
        /// Linear scan that stops at the first item with the key.
        /// </summary>
        public bool Contains(Guid key)
        {
            foreach (CustomerAssignedAutomaticDeliveryConditionItem item in this)
            {
                if (item.Key == key)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Makes the list hold exactly the keys in lookUpControlDataList. For example, with items
        /// {A, B} and input {B, C}, A is removed, B is kept and C is added, leaving {B, C}.
        /// </summary>
        public void SyncList(System.Collections.Generic.List<IAssignEditGuidLookUpControlData> lookUpControlDataList)
        {
            // Keys to drop are collected first, because removing items while enumerating this same
            // list would break the enumeration.
            System.Collections.Generic.List<Guid> removeList = new System.Collections.Generic.List<Guid>();

            foreach (CustomerAssignedAutomaticDeliveryConditionItem item in this)
            {
                Boolean found = false;
                foreach (IAssignEditGuidLookUpControlData lookUpControlData in lookUpControlDataList)
                {
                    if (lookUpControlData.Key == item.Key)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    removeList.Add(item.Key);
            }

            foreach (Guid key in removeList)
            {
                RemoveKey(key);
            }

            // AddKey skips keys already present, so only keys new to the list create items, and a
            // key repeated in the input yields one item.
            foreach (IAssignEditGuidLookUpControlData lookUpControlData in lookUpControlDataList)
            {
                AddKey(lookUpControlData.Key);
            }
        }

        #endregion

    }

    /// <summary>
    /// One condition assigned to a customer. It has no id of its own, so its database row is
    /// identified by customer id and condition id together.
    /// </summary>
    [Serializable()]
    public class CustomerAssignedAutomaticDeliveryConditionItem :  DisposableBusinessBase<CustomerAssignedAutomaticDeliveryConditionItem>, IAssignEditGuidLookUpControlKey
    {
        #region Properties

        /// <summary>
        /// The only stored value; Key maps directly onto it.
        /// </summary>
        private static readonly PropertyInfo<Guid> AutomaticDeliveryConditionIdProperty = RegisterProperty<Guid>(p => p.AutomaticDeliveryConditionId);
        public Guid AutomaticDeliveryConditionId
        {
            get { return GetProperty(AutomaticDeliveryConditionIdProperty); }
            set { SetProperty(AutomaticDeliveryConditionIdProperty, value); }
        }

        #endregion

        private CustomerAssignedAutomaticDeliveryConditionItem() { }

        /// <summary>
        /// RunLocal keeps creation on the calling side, since nothing is read from the database.
        /// </summary>
        [RunLocal]
        private void Child_Create(ShowDescriptionSourceEnum itemType)
        {
            base.Child_Create();

        }

        /// <summary>
        /// Takes the condition id from column 1 of the current row. The list's loop in Child_Fetch
        /// has already positioned the reader.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            LoadProperty(AutomaticDeliveryConditionIdProperty, reader.GetGuid(1));
        }

        /// <summary>
        /// Called for a new item when the parent saves. The IF EXISTS guard turns the insert into a
        /// silent no-op when the condition id has no row in AutomaticDeliveryCondition, so no link
        /// row is written for it and nothing is reported.
        /// </summary>
        private void Child_Insert(Devart.Data.SqlServer.SqlConnection cn, Customer customer)
        {
            using (var sqlCommand = Database.GetConnectionManager())
            {
                using (var command = sqlCommand.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
IF EXISTS (SELECT * FROM [AutomaticDeliveryCondition] WHERE [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId] = @AutomaticDeliveryConditionId)
BEGIN 
	INSERT INTO [LinkCustomerAutomaticDeliveryCondition] (
		[CustomerId],
		[AutomaticDeliveryConditionId]
	) VALUES ( 
		@CustomerId,
		@AutomaticDeliveryConditionId )
END";
                    // CustomerId comes from the owning Customer passed in, not from this item.
                    // AddWithValue infers each parameter type from its value.
                    command.Parameters.AddWithValue("CustomerId", customer.CustomerId);
                    command.Parameters.AddWithValue("AutomaticDeliveryConditionId", ReadProperty(AutomaticDeliveryConditionIdProperty));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes by customer id and condition id together, so every link row for that pair is
        /// removed.
        /// </summary>
        private void Child_DeleteSelf(Devart.Data.SqlServer.SqlConnection cn, Customer customer)
        {
            using (var sqlCommand = Database.GetConnectionManager())
            {
                using (var command = sqlCommand.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
DELETE FROM 
	[LinkCustomerAutomaticDeliveryCondition]
WHERE
		[CustomerId] = @CustomerId
	AND
		[AutomaticDeliveryConditionId] = @AutomaticDeliveryConditionId";
                    command.Parameters.AddWithValue("CustomerId", customer.CustomerId);
                    command.Parameters.AddWithValue("AutomaticDeliveryConditionId", ReadProperty(AutomaticDeliveryConditionIdProperty));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// AddNewCore uses this. The caller sets the key on the returned item afterwards, as AddKey
        /// does.
        /// </summary>
        public static CustomerAssignedAutomaticDeliveryConditionItem CreateNewObject()
        {
            return DataPortal.CreateChild<CustomerAssignedAutomaticDeliveryConditionItem>();
        }

        /// <summary>
        /// CSLA creates the item, calls Child_Fetch and marks it as an existing, unchanged child.
        /// </summary>
        internal static CustomerAssignedAutomaticDeliveryConditionItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<CustomerAssignedAutomaticDeliveryConditionItem>(reader);
        }

        #region IAssignEditGuidLookUpControlKey Members

        /// <summary>
        /// Reads and writes go through AutomaticDeliveryConditionId, so setting Key runs
        /// SetProperty and marks the item changed.
        /// </summary>
        public Guid Key
        {
            get { return AutomaticDeliveryConditionId; }
            set { AutomaticDeliveryConditionId = value; }
        }

        #endregion
    }
}
