/*
 * Links one branch to an indent as a child object, mapping the base class's PrimaryId to
 * IndentBranchId and OwnerId to IndentId. An instance is either fetched from a reader row, where
 * the data portal calls Child_Fetch, or created from a branch lookup item through the data
 * portal's child create.
 */
using System;
using System.Data;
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
    public class IndentBranch : BranchBase<IndentBranch>
    {

        /// <summary>
        /// Gets the Id
        /// </summary>
        public long IndentBranchId
        {
            get { return PrimaryId; }
        }

        /// <summary>
        /// Gets the IndentId
        /// </summary>
        public long IndentId
        {
            get { return OwnerId; }
            set { OwnerId = value; }
        }

        #region Factories
        internal static IndentBranch GetIndentBranch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IndentBranch>(dr);
        }

        /// <summary>
        /// IndentBranchList uses this to turn each assigned branch lookup item into a new indent
        /// branch.
        /// </summary>
        public static IndentBranch GetIndentBranch(ShowDescriptionLookupItem item)
        {
            return DataPortal.CreateChild<IndentBranch>(item);
        }

            
        private IndentBranch()
        { }

        #endregion

        #region DataAccess

        /// <summary>
        /// Load data
        /// </summary>
        /// <param name="dr"></param>
        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Values are set with property checks bypassed, so loading a row runs no rules on
            // these inherited properties.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64("IndentBranchId");
                BranchId = dr.GetInt64("BranchId");
                Show = dr.GetString("Show");
                Description = dr.GetString("Description");
                OwnerId = dr.GetInt64("IndentId");
            }
        }

        #endregion

    }
}
