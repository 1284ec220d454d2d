/*
 * Reads the Idea rows flagged with IsBase = 1 into read-only items that carry an id, a Show text
 * and a Description. Callers use GetList: on the logical client it serves a static cached list
 * that is reloaded after five minutes or when none exists, and in other locations it loads fresh
 * each time. Loading runs through DataPortal.Fetch into DataPortal_Fetch, which unlocks the list,
 * adds one item per row through FetchItem, and locks the list once it is filled.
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
    public class IdeaSelectionItem : ReadOnlyBase<IdeaSelectionItem>
    {
        /// <summary>
        /// Private; items come only from FetchItem, with the reader already on a row.
        /// </summary>
        private IdeaSelectionItem( SafeDataReader reader ) { this.Fetch( reader ); }
        

        public string Show { private set; get; }
        public string Description { private set; get; }
        public long IdeaId { private set; get; }


        /// <summary>
        /// Positions 0, 1 and 2 map to IdeaId, Show and Description as selected in
        /// DataPortal_Fetch.
        /// </summary>
        private void Fetch(SafeDataReader reader)
        {
            IdeaId = reader.GetInt64(0);
            Show = reader.GetString(1);
            Description = reader.GetString(2);
        }


        public static IdeaSelectionItem FetchItem(SafeDataReader reader)
        {
            return new IdeaSelectionItem(reader);
        }
    }

    [Serializable]
    public class IdeaSelectionList : ReadOnlyListBase<IdeaSelectionList, IdeaSelectionItem>
    {

        #region Fields

        private static IdeaSelectionList cachedList = null;
        #endregion


        public static IdeaSelectionList GetList()
        {
            if (Csla.ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                // The cache is refreshed when it is more than five minutes old or empty, so a list
                // fetched at 14:00 is reused until just after 14:05.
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
        /// Initialised to DateTime.MinValue so the first client call always finds the cache
        /// expired.
        /// </summary>
        private static DateTime cachedListUpdateTime = DateTime.MinValue;

        private static IdeaSelectionList LoadList()
        {
            try
            {
                return DataPortal.Fetch<IdeaSelectionList>();
            }
            catch (DataPortalException ex)
            {
                // Rethrows the inner business exception in place of the data portal wrapper.
                throw ex.BusinessException;
            }
        }
        protected void DataPortal_Fetch()
        {
            // Adding items requires a writable list; events stay off until the fill is complete,
            // and then the list is made read-only again.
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
	[Idea].[IdeaId],
	[Idea].[Show],
	[Idea].[Description]
FROM 
	[Idea]
WHERE
	[Idea].[IsBase] = 1";


                    var rdr = cmd.ExecuteSafeReader();

                    while (rdr.Read())
                    {
                        Add(IdeaSelectionItem.FetchItem(rdr));
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }
    }


}
