/*
 * Holds an owner's contact details as an editable CSLA list of ContactDetail children. It is
 * filled either as a root through GetByOwner, which calls the _ContactDetail_GetByOwner procedure
 * for an owner id and reference type, or as a child from a parent's reader. Both paths end in
 * Fetch, which turns each row into a ContactDetail.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.Data;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class ContactDetailList : BusinessBindingListBase<ContactDetailList, ContactDetail>
    {
        #region Factory Methodes

        internal static ContactDetailList NewContactDetailList()
        {
            return DataPortal.CreateChild<ContactDetailList>();
        }

        internal static ContactDetailList GetContactDetailList(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<ContactDetailList>(dr);
        }

        #endregion

        #region Data Access

        protected void DataPortal_Fetch(GetByOwnerCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "_ContactDetail_GetByOwner";
                    // The owner id and reference type together select the rows, and the type is
                    // sent as its int value.
                    cmd.Parameters.Add("OwnerId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.TargetId;
                    cmd.Parameters.Add("PrimaryReferenceTypeId", Devart.Data.SqlServer.SqlType.Int).Value = (int)criteria.MyType;

                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        Fetch(dr);
                    }
                }
            }      
        }

        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            Fetch(dr);
        }

        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            // List-change events are off while loading, so bound controls get no event for each
            // added row; they are turned back on after the last row.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                // Each row is read by ContactDetail.FetchObject, whose fixed ordinals must match
                // the reader's columns.
                Add(ContactDetail.GetContactDetail(dr));
            }
            RaiseListChangedEvents = true;
        }

        public ContactDetail GetContactDetail(ContactDetailType type)
        {
            // Returns the first item of that type, or null when there is none; later items of the
            // same type are ignored, whatever their IsMain flag.
            return this.FirstOrDefault(cd => cd.ContactDetailTyp == type);
        }
        #endregion
        public static ContactDetailList GetByOwner(long targetId, PrimaryReferenceType targetType)
        {
            return DataPortal.Fetch<ContactDetailList>(new GetByOwnerCriteria(targetId, targetType));
        }
    }
}
