/*
 * Keeps the contact people of one owner, or of every owner, as a CSLA editable list. It loads in
 * one of three ways: by owner, all rows, or as a child from a reader a parent supplies. All three
 * end in the shared Fetch loop, which builds one ContactPerson per row. Saving also goes one of
 * two ways. A parent can call the internal Update with its connection and itself as owner, or the
 * list can save itself as a root through DataPortal_Update, which uses the owner id and type kept
 * from the by-owner fetch. The lookup helpers scan the items in order and stop at the first match.
 */
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class ContactPersonList : DisposableBusinessListBase<ContactPersonList, ContactPerson>
    {
        private ContactPerson mainContactPerson;

        private ContactPersonList() { }

        /// <summary>
        /// Root fetch for one owner. The criteria's id and type are stored before the query so that
        /// a later root save can give new rows an owner. The type goes to SQL as its int value.
        /// </summary>
        protected void DataPortal_Fetch(GetByOwnerCriteria criteria)
        {
            using (var tManager = Database.GetConnectionManager())
            {
                using (var cmd = tManager.CreateCommand())
                {
                    SQLContactPerson.GetByOwner.PrepareSqlCommand(cmd);
                    this.TargetIdForRootList = criteria.TargetId;
                    this.TargetTypeForRootList = criteria.MyType;

                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._ContactPerson_GetByOwnerParameter.OwnerId), criteria.TargetId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._ContactPerson_GetByOwnerParameter.PrimaryReferenceTypeId), (int)criteria.MyType);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Only the by-owner fetch sets these. After any other fetch the id stays 0, which
        /// DataPortal_Update reads as "no owner".
        /// </summary>
        private PrimaryReferenceType TargetTypeForRootList { get; set; }
        private long TargetIdForRootList { get; set; }

        /// <summary>
        /// Child fetch for a parent whose reader already holds the contact person rows. It reads
        /// from that reader but does not dispose of it.
        /// </summary>
        [RunLocal]
        protected void Child_Fetch(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Root fetch of every contact person, whatever the owner. The owner properties stay unset,
        /// so new items added to this list cannot be saved.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var tManager = Database.GetConnectionManager())
            {
                using (var cmd = tManager.CreateCommand())
                {
                    SQLContactPerson.GetAll.PrepareSqlCommand(cmd);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Reads until the reader has no more rows and adds one child per row. No rows leaves the
        /// list as it was. List-change events are off during the loop so bound views aren't
        /// refreshed once per row.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(ContactPerson.GetContactPerson(dr));
            }
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Child save, run by the owning Person on its own connection. Passing the parent to Insert
        /// is how new rows get their owner.
        /// </summary>
        internal void Update<T>(SqlConnection cn, Person<T> parent) where T : Person<T>
        {
            this.RaiseListChangedEvents = false;

            // update (thus deleting) any deleted child objects
            foreach (ContactPerson deleteAction in this.DeletedList)
                deleteAction.DeleteSelf(cn);

            // now that they are deleted, remove the list of deleted objects
            this.DeletedList.Clear();

            // run inserts/updates for any other objects
            foreach (ContactPerson item in this)
            {
                // New items go to Insert and every other remaining item goes to Update. Whether
                // Update writes anything is left to ContactPerson.
                if (item.IsNew)
                    item.Insert(cn, parent);
                else
                    item.Update(cn);
            }
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Root save on its own connection manager. With no parent object, new rows take their
        /// owner from TmpParent.
        /// </summary>
        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;
            using (var ctx = Database.GetConnectionManager())
            {
                // update (thus deleting) any deleted child objects
                foreach (ContactPerson deleteAction in this.DeletedList)
                    deleteAction.DeleteSelf(ctx.Connection);

                // now that they are deleted, remove the list of deleted objects
                this.DeletedList.Clear();

                // run inserts/updates for any other objects
                foreach (ContactPerson item in this)
                {
                    // New rows here have no parent object, so TmpParent carries the owner id and
                    // type stored by the by-owner fetch; after a plain fetch of every contact
                    // person there is no owner, so a new row is refused.
                    if (item.IsNew && this.TargetIdForRootList == 0)
                        throw new InvalidOperationException("A contact person needs an owner");
                    else if (item.IsNew)
                        item.Insert(ctx.Connection, new TmpParent(this.TargetIdForRootList, this.TargetTypeForRootList));
                    else
                        item.Update(ctx.Connection);
                }
            }
            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Returns the first item with IsMain set, or null if none has it or the list is empty.
        /// </summary>
        public ContactPerson MainContactPerson
        {
            get
            {
                // The main person is looked up again on every read, so a later change to IsMain,
                // or removing that person, is seen by this property.
                this.mainContactPerson = null;
                if (this.mainContactPerson == null)
                {
                    foreach (ContactPerson contactPerson in this)
                    {
                        if (contactPerson.IsMain)
                        {
                            this.mainContactPerson = contactPerson;
                            break;
                        }
                    }
                }
                return this.mainContactPerson;
            }
        }

        /// <summary>
        /// Linear scan by ContactPersonId that returns true at the first match.
        /// </summary>
        public bool Contains(long contactPersonId)
        {
            foreach (ContactPerson contactPerson in this)
            {
                if (contactPerson.ContactPersonId == contactPersonId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends an item built by CreateNonSaveableContactPerson from the given id, names and
        /// language. How it behaves on save is up to ContactPerson.
        /// </summary>
        internal void AddNonSaveableContactPerson(long contactPersonId, string lastName, string firstName, Language languageId)
        {
            ContactPerson contactPerson = ContactPerson.CreateNonSaveableContactPerson(contactPersonId, lastName, firstName, languageId);
            this.Add(contactPerson);
        }

        /// <summary>
        /// Returns the first item with this id, or null if none matches.
        /// </summary>
        public ContactPerson GetContactPerson(long contactPersonId)
        {
            foreach (ContactPerson contactPerson in this)
            {
                if (contactPerson.ContactPersonId == contactPersonId)
                {
                    return contactPerson;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps an old id to the current id of the first item whose ContactPersonIdOld matches. For
        /// example, an item with old id 17 and id 42 gives 42 for 17, and 18 gives null.
        /// </summary>
        public long? GetContactPersonIdOldNumber(long contactPersonIdOld)
        {
            foreach (ContactPerson contactPerson in this)
            {
                if (contactPerson.ContactPersonIdOld == contactPersonIdOld)
                {
                    return contactPerson.ContactPersonId;
                }
            }

            return null;
        }
        /// <summary>
        /// Runs when an item is added through data binding. Only when the list is empty is the new
        /// item marked main, so the first person added becomes the main one.
        /// </summary>
        protected override object AddNewCore()
        {
            ContactPerson itm = ContactPerson.NewContactPersonChild();
            if (this.Count == 0)
            {
                itm.IsMain = true;
            }
            Add(itm);
            return itm;
        }


        #region Factory Methods

        /// <summary>
        /// Creates an empty child list through the data portal's child create.
        /// </summary>
        internal static ContactPersonList NewContactPersonList()
        {
            return DataPortal.CreateChild<ContactPersonList>();
        }

        /// <summary>
        /// Unwraps DataPortalException so callers see the exception raised inside the fetch, not
        /// the portal's wrapper.
        /// </summary>
        public static ContactPersonList GetByOwner(PrimaryReferenceType type, long targetId)
        {
            try
            {
                return Csla.DataPortal.Fetch<ContactPersonList>(new GetByOwnerCriteria(targetId, type));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Same as GetByOwner, but for every contact person. The list it returns has no owner for
        /// new rows.
        /// </summary>
        public static ContactPersonList GetAll()
        {
            try
            {
                return Csla.DataPortal.Fetch<ContactPersonList>();
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Builds the list from a parent's reader through FetchChild, which runs Child_Fetch.
        /// </summary>
        internal static ContactPersonList GetContactPersonList(SafeDataReader dr)
        {
            return Csla.DataPortal.FetchChild<ContactPersonList>(dr);
        }



        /// <summary>
        /// Falls back step by step: the main person, then the first item, then a new ContactPerson.
        /// For example, with no main and items A and B it returns A. An empty list gets a new
        /// person that is not added to the list.
        /// </summary>
        public ContactPerson GetMainOrOtherContactPerson()
        {
            var result = this.MainContactPerson;

            if(result == null)
            {
                if (this.Count == 0)
                {
                    result = ContactPerson.NewContactPerson();
                }
                else
                {
                    result = this[0];
                }
            }

            return result;
        }
        #endregion

        #region TmpParent
        /// <summary>
        /// Minimal Person used only to give ContactPerson.Insert an OwnerId and a
        /// PrimaryReferenceType during a root save.
        /// </summary>
        private class TmpParent : Person<TmpParent>
        {
            private PrimaryReferenceType _primaryReferenceType;
            private long _ownerId;

            public TmpParent(long targetIdForRootList, PrimaryReferenceType targetTypeForRootList)
            {
                _ownerId = targetIdForRootList;
                _primaryReferenceType = targetTypeForRootList;
            }

            public override PrimaryReferenceType PrimaryReferenceType
            {
                get { return _primaryReferenceType; }
            }

            public override long OwnerId
            {
                get { return _ownerId; }
            }
        }
        #endregion
    }
}
