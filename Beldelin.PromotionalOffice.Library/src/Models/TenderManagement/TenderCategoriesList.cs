/*
 * Holds every tender category as a root CSLA list. GetList loads it through DataPortal_Fetch with
 * a prepared query. DataPortal_Update opens a connection and hands it to each child's Child_
 * method. Removing an item is refused while the category is in use.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [Serializable]
    public class TenderCategoriesList : DisposableBusinessListBase<TenderCategoriesList, TenderCategories>
    {
        protected override object AddNewCore()
        {
            // Items added through data binding start as new, empty categories.
            var newCategory = TenderCategories.NewTenderCategories();
            Add(newCategory);
            return newCategory;
        }
 
        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            // Change events are switched off while rows are read, so that no event is raised per
            // row.
            while (dr.Read())
            {
                Add(TenderCategories.GetTenderCategories(dr));
            }
            RaiseListChangedEvents = true;
        }

        protected void DataPortal_Fetch()
        {
            using (var dbCon = Database.GetConnectionManager())
            {
                using (var cmd = dbCon.CreateCommand())
                {
                    // The query text and parameters come from SQLTenderCategories.GetList, which
                    // fills the command before it is executed.
                    SQLTenderCategories.GetList.PrepareSqlCommand(cmd);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        protected override void DataPortal_Update()
        {
            using (var dbCon = Database.GetConnectionManager())
            {
                // CSLA's Child_Update walks the list's deleted and current items and passes this
                // connection to their Child_ methods.
                Child_Update(dbCon.Connection);
            }
        }

        /// <summary>
        /// Runs through DataPortal.Fetch, which calls DataPortal_Fetch above.
        /// </summary>
        public static TenderCategoriesList GetList()
        {
            TenderCategoriesList result;
            result = DataPortal.Fetch<TenderCategoriesList>();
            return result;
        }
        #endregion

        /// <summary>
        /// The search is linear and returns the first category with a matching id, or null when
        /// none matches.
        /// </summary>
        public TenderCategories GetItem(long categoriesId)
        {
            foreach (TenderCategories categories in this)
            {
                if (categories.TenderCategoriesId == categoriesId)
                {
                    return categories;
                }
            }
            return null;
        }
        protected override void RemoveItem(int index)
        {
            // A category with a non-zero UsageCount cannot be removed. The exception message is
            // the key "CategorieInUse".
            if (this[index].IsInUse)
            {
                throw new InvalidOperationException("CategorieInUse");
            }
            else
            {
                base.RemoveItem(index);
            }   
        } 
    }
}
