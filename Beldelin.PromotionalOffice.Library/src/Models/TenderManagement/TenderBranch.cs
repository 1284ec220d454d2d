/*
 * Represents one branch assigned to a tender. It is created either from a database row or from a
 * branch lookup item, in both cases through the CSLA child data portal. TenderBranchId and
 * TenderId map onto the base class's PrimaryId and OwnerId.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [Serializable]
    public class TenderBranch : BranchBase<TenderBranch>
    {
        #region Business Methods

        /// <summary>
        /// Read-only, because the id only comes from the database row.
        /// </summary>
        public long TenderBranchId { get { return PrimaryId; } }

        /// <summary>
        /// The tender that owns this branch, stored in the base OwnerId.
        /// </summary>
        public long TenderId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }

        #endregion

        #region Factory Methods

        internal static TenderBranch GetTenderBranch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TenderBranch>(dr);
        }

        /// <summary>
        /// Used when branches are picked from a lookup list instead of being loaded. The CSLA child
        /// create path receives the lookup item.
        /// </summary>
        public static TenderBranch GetTenderBranch(ShowDescriptionLookupItem item)
        {
            return DataPortal.CreateChild<TenderBranch>(item);
        }

        private TenderBranch()
        {
            /* require use of factory methods */
        }

        #endregion

        #region Data Access

        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Property checks are bypassed here, so these assignments run no business rules.
                // The columns TenderBranchId and TenderId fill the base PrimaryId and OwnerId.
                PrimaryId = dr.GetInt64("TenderBranchId");
                BranchId = dr.GetInt64("BranchId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                OwnerId = dr.GetInt64("TenderId");
            }
        }
        #endregion
    }
}
