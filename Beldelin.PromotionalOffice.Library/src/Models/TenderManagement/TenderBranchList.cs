/*
 * Holds the branches of a tender as a CSLA child list. It is filled either from a data reader or
 * from a list of assigned branch ids that are resolved against the branch lookup list.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [System.Serializable]
    public class TenderBranchList : DisposableBusinessListBase<TenderBranchList, TenderBranch>
    {
        #region Factory Methods

        internal static TenderBranchList NewTenderBranchList()
        {
            return new TenderBranchList();
        }

        internal static TenderBranchList GetTenderBranchList(SafeDataReader dr)
        {
            return new TenderBranchList(dr);
        }


        private TenderBranchList()
        {
            /* Require use of factory methods */
            MarkAsChild();
        }

        private TenderBranchList(SafeDataReader dr)
        {
            // Marked as a child so that saving goes through the parent object and never directly.
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            // Each row becomes one TenderBranch through the child fetch path.
            while (dr.Read())
            {
                Add(TenderBranch.GetTenderBranch(dr));
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Builds the list from assigned ids. Each id is looked up by key in the branch lookup
        /// list, and the lookup item becomes a new TenderBranch. The private constructor marks the
        /// result as a child.
        /// </summary>
        public static TenderBranchList GetTenderBranchList(ShowDescriptionAssignedList list)
        {
            var discountList = new TenderBranchList();
            // The lookup list is fetched once, before the loop, and then reused for every assigned
            // id.
            var lookupList = ShowDescriptionLookupList.GetList(ShowDescriptionSourceEnum.Branch);
            foreach (var branch in list)
            {
                var discount = lookupList.GetItemByKey(branch.Id);
                discountList.Add(TenderBranch.GetTenderBranch(discount));
            }
            return discountList;
        }
        #endregion
    }
}
