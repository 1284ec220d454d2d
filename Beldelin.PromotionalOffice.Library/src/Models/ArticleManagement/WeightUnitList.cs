/*
 * Holds a list of WeightUnit items that can be loaded, edited and saved as a whole. GetList
 * fetches through the data portal, runs the GetList stored procedure and turns each reader row
 * into a child item. Saving goes through DataPortal_Update, which shares one connection manager
 * among all children. It first deletes removed items, then inserts new ones and updates the rest,
 * and each item decides for itself whether it needs any database work.
 */
using System;
using Csla.Data;


#region << System.Data namespaces >>

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
#endregion


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// WeightUnitList (editable list).<br/>
    /// This is a generated <see cref="WeightUnitList"/> business object.
    /// This class is a collection.
    /// </summary>
    [Serializable]
    public class WeightUnitList : DisposableBusinessListBase<WeightUnitList, WeightUnit>
    {
        /// <summary>
        /// Items added through data binding get a temporary negative id from NewWeightUnit.
        /// </summary>
        protected override object AddNewCore()
        {
            WeightUnit item = WeightUnit.NewWeightUnit();
            Add(item);
            return item;
        }
        #region Factory Methods

        internal static WeightUnitList NewWeightUnitList()
        {
            return new WeightUnitList();
        }


        internal static WeightUnitList GetWeightUnitList(Csla.Data.SafeDataReader dr)
        {
            return new WeightUnitList(dr);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor does not call MarkAsChild, so a list from GetList or NewWeightUnitList
        /// is a root that saves itself, while the reader constructor produces a child list.
        /// </summary>
        private WeightUnitList()
        { /* Prevent direct creation */ }


        private WeightUnitList(Csla.Data.SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Data Access

        #region Object Fetch

        protected void DataPortal_Fetch()
        {

            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    SQLWeightUnit.GetList.PrepareSqlCommand(cmd);
                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        #endregion

        #region Object Persist

        /// <summary>
        /// Deletions run first and DeletedList is cleared afterwards so a later save does not send
        /// them again. Each remaining item inserts if new and updates otherwise, and each call
        /// returns early when the item is clean.
        /// </summary>
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            using (var ctm = Database.GetConnectionManager())
            {
                foreach (WeightUnit deletedWeightUnit in DeletedList)
                {
                    deletedWeightUnit.DeleteSelf(ctm.Connection);
                }
                DeletedList.Clear();

                foreach (WeightUnit create in this)
                {
                    if (create.IsNew)
                    {
                        create.Insert(ctm.Connection);
                    }
                    else
                    {
                        create.Update(ctm.Connection);
                    }
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        #region Data Access

        /// <summary>
        /// Events are off while rows are added so bound views get no per-row notifications.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(WeightUnit.GetWeightUnit(dr));
            }
            RaiseListChangedEvents = true;
        }
        #endregion


        #endregion
        #region Methods
        public static WeightUnitList GetList()
        {
            return Csla.DataPortal.Fetch<WeightUnitList>();
        }
        /// <summary>
        /// Linear search that returns the first item with the id, or null when none matches;
        /// unsaved items are found by their negative temporary id.
        /// </summary>
        public WeightUnit GetItem(int weightUnitId)
        {
            foreach (WeightUnit item in this)
            {
                if (item.WeightUnitId == weightUnitId)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
    }
}
