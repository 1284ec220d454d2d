/*
 * Runs a database query that returns a preview list of customers for a replace operation, filtered
 * by branch, sign, user and discount ids. The constructor only stores the four ids. When the CSLA
 * data portal runs DataPortal_Execute, it prepares the command from SQLCustomer.ReplacePreview,
 * binds each id as a named parameter and builds the list that Result exposes. Portal failures go
 * through DataPortal_OnDataPortalException, which writes them to a file and then rethrows.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement.Queries;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable]
    public class CustomerReplaceGetPreviewCommand : CommandBase<CustomerReplaceGetPreviewCommand>
    {
        #region Private Members

        private readonly long branchId;
        private readonly long signId;
        private readonly long userId;
        private readonly long discountId;
        /// <summary>
        /// Stays null until DataPortal_Execute has completed, so Result returns null on an instance
        /// that has not been executed.
        /// </summary>
        private CustomerSearchResultList result;
        #endregion

        #region Public Members

        #region properties

        public CustomerSearchResultList Result
        {
            get { return result; }
        }

        #endregion

        #endregion

        public CustomerReplaceGetPreviewCommand(long branchId, long signId, long userId, long discountId)
        {
            this.branchId = branchId;
            this.signId = signId;
            this.userId = userId;
            this.discountId = discountId;
        }

        /// <summary>
        /// Tries to write the portal event and the exception to test.txt in the current working directory,
        /// overwriting any earlier file, then rethrows.
        /// </summary>
        protected override void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex)
        {
            // Only IO and access errors from the write are swallowed, so the portal exception
            // still reaches the caller; any other exception raised while writing would escape in
            // its place.
            try
            {
                using (var sw = System.IO.File.CreateText(@".\test.txt"))
                {
                    sw.Write(e.ToString());
                    sw.WriteLine(ex);
                }
            }
            catch (System.IO.IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            // Rethrows after logging, so callers still see the failure.
            throw ex;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLCustomer.ReplacePreview.PrepareSqlCommand(cmd);

                    // Parameter names come from the enum members through
                    // SQLParams.CreateParamString, so they match the names that the prepared
                    // command expects.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_GetPreviewForReplaceParameter.BranchId), branchId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_GetPreviewForReplaceParameter.SignId), signId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_GetPreviewForReplaceParameter.UserId), userId);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums._CustomerListView_GetPreviewForReplaceParameter.DiscountId), discountId);

                    // The list is built straight from the prepared command; the connection and
                    // command are disposed right after this, so the list must be filled here.
                    result = CustomerSearchResultList.CreateFromSearch(cmd, 0);
                }
            }

        }
    }
}
