/*
 * Loads every color row with its color system name once, keeps the loaded list in a static field,
 * and offers lookup by color id. GetList triggers DataPortal.Fetch, which runs DataPortal_Fetch,
 * which prepares the query and reads each row into a ColorTable.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class ColorTableList : ReadOnlyListBase<ColorTableList, ColorTable>
    {
        #region Factory Methods

        private static ColorTableList myStaticList;

        /// <summary>
        /// Only the first call goes to the database; later calls return the same cached list, so
        /// later database changes are not seen.
        /// </summary>
        public static ColorTableList GetList()
        {
            if (myStaticList == null)
                myStaticList = DataPortal.Fetch<ColorTableList>();

            return myStaticList;
        }

        protected void DataPortal_Fetch()
        {

            // Connection, command and reader are disposed by the using blocks even if reading
            // throws.
            using (var cn = Database.GetManagementConnection())
            {

                using (var cm = cn.CreateCommand())
                {

                    PrepareFetch(cm);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        private void PrepareFetch(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.CommandType = System.Data.CommandType.Text;

            // The inner join leaves out colors whose ColorSystemId has no matching color system.
            cm.CommandText="SELECT [ColorTable].*," +
                "[ColorSystem].[ColorSystemName]" +
                "FROM [ColorTable] INNER JOIN [ColorSystem] ON [ColorTable].[ColorSystemId]=[ColorSystem].[ColorSystemId]";
        }

        private void Fetch(SafeDataReader dr)
        {
            // The list is unlocked and change events are suppressed only while rows are added,
            // then locked again.
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            while (dr.Read())
            {
                Add(ColorTable.GetObject(dr));
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
        #endregion


        /// <summary>
        /// Linear scan returning the first match, or null when no color has this id.
        /// </summary>
        public ColorTable GetByColorId(long colorId)
        {
            foreach (ColorTable ct in this)
            {
                if (ct.ColorId == colorId)
                    return ct;
            }
            return null;
        }
    }
}
