/*
 * Collects the branches assigned to an indent as a child list. It is filled either from reader
 * rows or from a list of assigned ids resolved against the branch lookup.
 */
using System;
using System.Data.SqlTypes;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;




namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentBranchList : DisposableBusinessListBase<IndentBranchList, IndentBranch>
    {
        #region Factories

        internal static IndentBranchList NewIndentBranchList()
        {
            return new IndentBranchList();
        }

        internal static IndentBranchList GetIndentBranchList(SafeDataReader dr)
        {
            return new IndentBranchList(dr);
        }

        private IndentBranchList()
        {
            MarkAsChild();
        }

        private IndentBranchList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region DataAccess

        /// <summary>
        /// Each row read becomes one IndentBranch through the data portal. List-changed events stay
        /// off until the reader is exhausted.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(IndentBranch.GetIndentBranch(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// Loads the branch lookup list once. For each assigned entry it takes the lookup item with
        /// the same id and adds a newly created IndentBranch for it, keeping the order of the
        /// assigned list.
        /// </summary>
        public static IndentBranchList GetIndentBranchList(ShowDescriptionAssignedList list)
        {
            var indentBranchList = new IndentBranchList();
            var branchList = ShowDescriptionLookupList.GetList(ShowDescriptionSourceEnum.Branch);
            foreach (var assignedItem in list)
            {
                var branch = branchList.GetItemByKey(assignedItem.Id);
                indentBranchList.Add(IndentBranch.GetIndentBranch(branch));
            }
            return indentBranchList;
        }
    }
}
