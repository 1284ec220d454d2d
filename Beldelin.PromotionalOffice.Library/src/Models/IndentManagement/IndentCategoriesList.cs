/*
 * Loads all indent categories as a root list and saves changes to them on one connection. GetList
 * goes through the data portal to DataPortal_Fetch, which prepares the query with
 * SQLIndentCategories.GetList and reads one child per row. On save, DataPortal_Update hands the
 * connection to Child_Update, which passes it on to each child's insert, update or delete method.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentCategoriesList : DisposableBusinessListBase<IndentCategoriesList, IndentCategories>
    {
        #region Get

        /// <summary>
        /// Rows added through binding are created via the data portal's child create, so they start
        /// as new children.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = IndentCategories.NewIndentCategories();
            Add(item);
            return item;
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(IndentCategories.GetIndentCategories(dr));
            }
            RaiseListChangedEvents = true;
        }

        protected void DataPortal_Fetch()
        {
            using (var ctn = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = ctn.CreateCommand())
                {
                    SQLIndentCategories.GetList.PrepareSqlCommand(cmd);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                        Fetch(dr);
                }
            }
        }

        protected override void DataPortal_Update()
        {
            using (var ctn = Database.GetConnectionManager())
            {
                Child_Update(ctn.Connection);
            }
        }

        #endregion

        public static IndentCategoriesList GetList()
        {
            return DataPortal.Fetch<IndentCategoriesList>();
        }

        public IndentCategories GetItem(int indentCategorieId)
        {
            foreach (var item in this)
            {
                if (item.IndentCategoriesId == indentCategorieId)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// A category with a non-zero usage count cannot be taken out of the list. The check runs
        /// before base.RemoveItem moves the item to the deleted list.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            if (this[index].IsInUse)
                throw new InvalidOperationException("CategorieInUse");
            base.RemoveItem(index);
        }
    }
}
