/*
 * Loads and saves the editable collection of quantity units. GetList goes through the CSLA data
 * portal to DataPortal_Fetch, which runs the SQLQuantityUnit.GetList query and adds one
 * QuantityUnit per row through Fetch. GetQuantityUnitList instead builds a child list from a
 * reader its caller already opened. DataPortal_Update writes pending deletions first, then inserts
 * or updates the remaining items over one connection manager. Loading and saving both switch
 * list-changed events off while they run.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
  using System;
  using System.Data.Common;
  using Csla;
  using Csla.Data;
  using DataLayer;

  [Serializable]
    public class QuantityUnitList : DisposableBusinessListBase<QuantityUnitList, QuantityUnit>
    {
        /// <summary>
        /// Runs when a bound control or caller adds a row; the item comes from
        /// QuantityUnit.NewQuantityUnit and is appended before it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = QuantityUnit.NewQuantityUnit();
            Add(item);
            return item;
        }

    #region Factory Methods

        internal static QuantityUnitList NewQuantityUnitList()
        {
            return new QuantityUnitList();
        }

        internal static QuantityUnitList GetQuantityUnitList(SafeDataReader dr)
        {
            return new QuantityUnitList(dr);
        }

        private QuantityUnitList()
        {
          /* Require use of factory methods */
        }

        private QuantityUnitList(SafeDataReader dr)
        {
            // Marked as a child so the list is saved together with its parent, not through its own
            // data portal call.
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

    #region Data Access

        protected void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {

                    SQLQuantityUnit.GetList.PrepareSqlCommand(cmd);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                        Fetch(dr);
                }
            }
        }


    #endregion

    #region DataPortal Updates

        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            using (var cm = Database.GetConnectionManager())
            {
                // Deletions go first; clearing DeletedList afterwards keeps a later save from
                // deleting the same rows again.
                foreach (QuantityUnit item in DeletedList)
                    item.DeleteSelf(cm.Connection);
                DeletedList.Clear();

                foreach (var item in this)
                {
                    // IsNew picks insert for items never stored and update for all the others.
                    if (item.IsNew)
                        item.Insert(cm.Connection);
                    else
                        item.Update(cm.Connection);
                }
            }

            RaiseListChangedEvents = true;
        }

        #endregion

        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;

            // An empty result leaves the list empty.
            while (dr.Read())
                Add(QuantityUnit.GetQuantityUnit(dr));

            RaiseListChangedEvents = true;
        }

        public static QuantityUnitList GetList()
        {
            return DataPortal.Fetch<QuantityUnitList>();
        }
    }
}
