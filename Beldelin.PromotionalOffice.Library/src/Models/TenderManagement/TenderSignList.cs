using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Csla;
using Csla.Data;
using System.Data.SqlClient;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// This is a list of <see cref="TenderSign">TenderSign</see> items.
    /// </summary>
    [Serializable]
    public class TenderSignList : DisposableBusinessListBase<TenderSignList, TenderSign>
    {
        #region Authorization

        //This type has no authorization rules
        //If any are needed, Shared Authorize and AddObjectAuthorizationRules() methods
        //needs to be added

        #endregion

        #region Factory Methods

        internal static TenderSignList NewTenderSignList()
        {
            return new TenderSignList();
        }

        internal static TenderSignList GetTenderSignList(SafeDataReader dr)
        {
            return new TenderSignList(dr);
        }

        private TenderSignList()
        {
            // Marked as child so that it is saved through its parent and not on its own.
            MarkAsChild();
        }

        private TenderSignList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads all <see cref="TenderSign">TenderSign</see> objects from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(TenderSign.GetTenderSign(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion
        /// <summary>
        /// Builds a new, unsaved list with one sign for each assigned item, looked up in the
        /// customer sign list by id.
        /// </summary>
        public static TenderSignList GetTenderSignList(IEnumerable<ShowDescriptionAssignedItem> list)
        {
            var result = new TenderSignList();
            var signList = ShowDescriptionLookupList.GetList(ShowDescriptionSourceEnum.CustomerSign);
            foreach (var showDescriptionAssignedItem in list)
            {

                // The item looked up here is passed on without a null check.
                var sign = signList.GetItemByKey(showDescriptionAssignedItem.Id);
                result.Add(TenderSign.GetTenderSign(sign));
            }

            return result;
        }
    }
}
