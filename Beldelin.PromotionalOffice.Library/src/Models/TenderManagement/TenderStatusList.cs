using System;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// This is a list of <see cref="TenderStatus">TenderStatus</see> items.
    /// </summary>
    [Serializable]
    public class TenderStatusList : ReadOnlyListBase<TenderStatusList, TenderStatus>
    {
        #region Getch All
        /// <summary>
        /// Gets the list.
        /// </summary>
        public static TenderStatusList GetList()
        {
            return DataPortal.Fetch<TenderStatusList>();
        }

        /// <summary>
        /// Loads a list of <see cref="TenderStatus">TenderStatus</see> objects from the database.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (ConnectionManager<SqlConnection> cn = Database.GetConnectionManager())
            {
                using (var cmd = cn.CreateCommand())
                {
                    SQLTenderStatus.GetList.PrepareSqlCommand(cmd);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Loads all <see cref="TenderStatus">TenderStatus</see> objects from the database.
        /// </summary>
        /// <param name="dr">The data reader providing the data.</param>
        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            // The list is opened for writing only while it loads, then locked again.
            IsReadOnly = false;
            // The "no status" entry always comes first, ahead of the database rows.
            Add(TenderStatus.GetNoStatusItem());
            while (dr.Read())
            {
                Add(TenderStatus.GetTenderStatus(dr));
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        #endregion




        /// <summary>
        /// Returns null when no status has the id.
        /// </summary>
        public TenderStatus GetItem(long tenderStatusId)
        {
            foreach (var item in this)
            {
                if (item.TenderStatusId == tenderStatusId) return item;
            }
            return null;
        }

    }
}
