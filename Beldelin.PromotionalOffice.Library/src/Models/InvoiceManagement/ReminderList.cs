/*
 * Editable collection of ReminderItem children that all belong to one owner, identified by
 * TargetId and TargetType. GetListByOwner fetches through the data portal with GetByOwnerCriteria;
 * that fetch records the owner and then loads rows through Fetch. GetList instead builds a list
 * from a reader the caller has already opened. On save, DataPortal_Update first deletes removed
 * items, then inserts or updates every remaining item inside one transaction, and each item reads
 * the owner keys from this list.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
	[Serializable]
    public class ReminderList : DisposableBusinessListBase<ReminderList, ReminderItem>
    {
        #region Events
        #endregion

        #region Variables
        /// <summary>
        /// Owner keys passed to every item insert and update. DataPortal_Fetch or the properties
        /// set them; lists from GetNewList or GetList keep the defaults until set.
        /// </summary>
        private long targetId;
        private PrimaryReferenceType targetType;
        #endregion

        #region Constructor
        /// <summary>
        /// Adding a row through the binding layer creates the item with NewObject, so it gets
        /// today's dates and is marked as a child.
        /// </summary>
        protected override object AddNewCore()
        {
            ReminderItem item = ReminderItem.NewObject();
            this.Add(item);
            return item;
        }

        internal ReminderList(){}

        private ReminderList(SafeDataReader dr)
        {
            Fetch(dr);
        }
        #endregion

        #region Properties
        public long TargetId
        {
            get { return targetId; }
            set
            {
                if (!targetId.Equals(value))
                {
                    this.targetId = value;
                }
            }
        }

        public Beldelin.PromotionalOffice.Common.PrimaryReferenceType TargetType
        {
            get { return this.targetType; }
            set
            {
                if (!this.targetType.Equals(value))
                {
                    this.targetType = value;
                }
            }
        } 

        /// <summary>
        /// Gibt an, ob dieses Objekt gespeichert werden kann
        /// </summary>
        public bool IsSavable
        {
            // True only when something changed and every rule passes. For example, an added row
            // whose date is DateTime.MinValue makes the list dirty but not savable.
            get { return this.IsDirty && this.IsValid; }
        }
        #endregion

        #region Factory Methods
        internal static ReminderList GetNewList()
        {
            return new ReminderList();
        }

        internal static ReminderList GetList(SafeDataReader dr)
        {
            return new ReminderList(dr);
        }
        #endregion

        #region Data Access
        /// <summary>Lädt die Mahnungen zum angegebenen Besitzer nach Id und Typ</summary>
        protected void DataPortal_Fetch(GetByOwnerCriteria criteria)
        {
            // Stored before the query, so later saves of this list write to the same owner.
            this.targetId = criteria.TargetId;
            this.targetType = criteria.MyType;

            using (Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand cm = manager.CreateCommand())
                {
                    SQLReminder.GetByOwner.PrepareSqlCommand(cm);
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Reminder_GetByOwnerParameter.TargetId), criteria.TargetId);
                    cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Reminder_GetByOwnerParameter.TargetType), (int)criteria.MyType);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>Lädt die Mahnungen aus dem Reader</summary>
        protected void Fetch(SafeDataReader dr)
        {
            // List change notifications are switched off while rows are added, so bound controls
            // do not get an event for every row.
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(ReminderItem.GetObject(dr));
            }
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// TransactionScope makes the deletes, inserts and updates commit or roll back together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;
            using (var manager = Database.GetConnectionManager())
            {
                // Deletions run first, and DeletedList is cleared only after every delete has gone
                // through.
                foreach (ReminderItem deletedItem in this.DeletedList)
                {
                    deletedItem.DeleteSelf(manager.Connection);
                }
                this.DeletedList.Clear();

                { // Update all Children with reference to this object
                    // Every remaining item is written, whether dirty or not: new items are
                    // inserted and all others updated. For example, two loaded items plus one
                    // added and one removed give one delete, one insert and two updates.
                    foreach (ReminderItem item in this)
                    {
                        if (item.IsNew)
                        {
                            item.ExecuteInsert(manager.Connection, this);
                        }
                        else
                        {
                            item.ExecuteUpdate(manager.Connection, this);
                        }
                    }
                }
            }
            this.RaiseListChangedEvents = true;
        }

        /// <summary>Liefert die Mahnungen zum angegebenen Besitzer</summary>
        public static ReminderList GetListByOwner(Beldelin.PromotionalOffice.Common.PrimaryReferenceType targetType, long targetId)
        {
            // The arguments arrive as type then id, but GetByOwnerCriteria takes id then type. A
            // DataPortalException is unwrapped, so callers get the business exception raised
            // during the fetch.
            try
            {
                return DataPortal.Fetch<ReminderList>(new GetByOwnerCriteria(targetId, targetType));
            }
            catch (DataPortalException dex)
            {
                throw dex.BusinessException;
            }
        }

        public static void CountAllInvoicesUp(List<ExportedMarkerItem> markTheseInvoicesAsReminded)
        {
            // Throws ArgumentNullException for a null list. Otherwise it runs
            // MarkAsRemindetCommand through the data portal and unwraps DataPortalException the
            // same way GetListByOwner does.
            if (markTheseInvoicesAsReminded == null)
            {
                throw new ArgumentNullException("markTheseInvoicesAsReminded");
            }
            try
            {
                DataPortal.Execute(new MarkAsRemindetCommand(markTheseInvoicesAsReminded));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion
    }
}
