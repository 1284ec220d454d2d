/*
 * Reads every row of the ArticleGroup table into read-only items holding an id, a Show text and a
 * Description. GetList is the entry point: on the logical client it keeps one shared list in
 * static fields and reloads it once it is more than five minutes old, and in any other location it
 * loads a new list on every call. Loading goes through DataPortal.Fetch, which runs
 * DataPortal_Fetch. That method opens the list for writing, adds one item per row through
 * FetchItem, and then locks the list again.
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
    public class ArticleGroupSelectionItem : ReadOnlyBase<ArticleGroupSelectionItem>
    {
        /// <summary>
        /// Private, so items are only created through FetchItem; the reader must already be on a
        /// row.
        /// </summary>
        private ArticleGroupSelectionItem( SafeDataReader reader ) { this.Fetch( reader ); }
        

        public string Show { private set; get; }
        public string Description { private set; get; }
        public long ArticleGroupId { private set; get; }


        /// <summary>
        /// The column indexes follow the SELECT in DataPortal_Fetch (0 id, 1 Show, 2 Description),
        /// so reordering that query changes what lands in each property.
        /// </summary>
        private void Fetch(SafeDataReader reader)
        {
            ArticleGroupId = reader.GetInt64(0);
            Show = reader.GetString(1);
            Description = reader.GetString(2);
        }


        public static ArticleGroupSelectionItem FetchItem(SafeDataReader reader)
        {
            return new ArticleGroupSelectionItem(reader);
        }
    }

    [Serializable]
    public class ArticleGroupSelectionList : ReadOnlyListBase<ArticleGroupSelectionList, ArticleGroupSelectionItem>
    {
        #region Fields

        private static ArticleGroupSelectionList cachedList = null;
        #endregion


        public static ArticleGroupSelectionList GetList()
        {
            if (Csla.ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                // Reloads when the list was loaded more than five minutes ago or was never loaded;
                // for example, a list loaded at 10:00 is returned as is at 10:04 and reloaded at
                // 10:06.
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
        /// Starts at DateTime.MinValue, which is older than any cutoff, so the first client call
        /// always loads.
        /// </summary>
        private static DateTime cachedListUpdateTime = DateTime.MinValue;

        private static ArticleGroupSelectionList LoadList()
        {
            try
            {
                return DataPortal.Fetch<ArticleGroupSelectionList>();
            }
            catch (DataPortalException ex)
            {
                // Passes the caller the exception raised inside the fetch instead of the data
                // portal's wrapper.
                throw ex.BusinessException;
            }
        }
        protected void DataPortal_Fetch()
        {
            // The list must be writable for Add to work; change notifications are off while
            // filling and are restored before the list is locked again.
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
	[ArticleGroup].[ArticleGroupId],
	[ArticleGroup].[Show],
	[ArticleGroup].[Description]
FROM 
	[ArticleGroup]";


                    var rdr = cmd.ExecuteSafeReader();

                    while (rdr.Read())
                    {
                        Add(ArticleGroupSelectionItem.FetchItem(rdr));
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }
    }
}
