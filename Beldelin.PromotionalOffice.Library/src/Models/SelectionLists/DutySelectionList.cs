/*
 * Reads the Duty rows whose IsBase flag is 1 into read-only items holding an id, a Show text and a
 * Description. GetList decides where the data comes from: on the logical client it returns a
 * static cached list and refreshes it after five minutes or when none exists, and anywhere else it
 * fetches fresh data. DataPortal.Fetch runs DataPortal_Fetch, which unlocks the list, appends an
 * item per row through FetchItem, and locks the list again.
 */
namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    using System;
    using Beldelin.PromotionalOffice.Common.Security;
    using Csla;
    using Csla.Data;
    using DataLayer;
    using System.Data;

    [Serializable]
    public class DutySelectionItem : ReadOnlyBase<DutySelectionItem>
    {
        /// <summary>
        /// Private constructor; FetchItem is the only way to build an item, and it reads from the
        /// reader's current row.
        /// </summary>
        private DutySelectionItem( SafeDataReader reader ) { this.Fetch( reader ); }
        

        public string Show { private set; get; }
        public string Description { private set; get; }
        public long DutyId { private set; get; }


        /// <summary>
        /// Reads by position following the query's column order: 0 DutyId, 1 Show, 2 Description.
        /// </summary>
        private void Fetch(SafeDataReader reader)
        {
            DutyId = reader.GetInt64(0);
            Show = reader.GetString(1);
            Description = reader.GetString(2);
        }

        public static DutySelectionItem FetchItem( SafeDataReader reader )
        {
            return new DutySelectionItem( reader );
        }
    }

    [Serializable]
    public class DutySelectionList : ReadOnlyListBase<DutySelectionList, DutySelectionItem>
    {

        #region Fields

        private static DutySelectionList cachedList = null;
        #endregion


        public static DutySelectionList GetList()
        {
            if (Csla.ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                // A list loaded at 9:00 is still served at 9:03 and replaced on a call at 9:07; a
                // missing list is always loaded.
                if (cachedListUpdateTime < DateTime.Now.AddMinutes(-5) || cachedList == null)
                {
                    cachedList = LoadList();
                    cachedListUpdateTime = DateTime.Now;
                }
                return cachedList;
            }
            return LoadList();
        }

        /// <summary>
        /// DateTime.MinValue makes the age check fail on the first client call, so that call loads.
        /// </summary>
        private static DateTime cachedListUpdateTime = DateTime.MinValue;

        private static DutySelectionList LoadList()
        {
            try
            {
                return DataPortal.Fetch<DutySelectionList>();
            }
            catch (DataPortalException ex)
            {
                // Unwraps the data portal's exception so callers see the error that was raised
                // during the fetch.
                throw ex.BusinessException;
            }
        }
        protected void DataPortal_Fetch()
        {
            // Add needs the list to be writable; notifications are off during the fill and are
            // re-enabled before the list is locked again.
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"
SELECT 
	[Duty].[DutyId],
	[Duty].[Show],
	[Duty].[Description]
FROM 
	[Duty]
WHERE
	[Duty].[IsBase] = 1";


                    var rdr = cmd.ExecuteSafeReader();

                    while (rdr.Read())
                    {
                        Add(DutySelectionItem.FetchItem(rdr));
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }
    }
}
