/*
 * Holds a collection of StorageArea children and fills it from one of three stored procedures,
 * chosen by the type of criteria object given to DataPortal.Fetch. Each path opens a connection,
 * runs its procedure and hands the reader to the shared Fetch loop, which turns every row into a
 * StorageArea. Once loaded, the list can be filtered in memory by article link, HandleLacs and
 * active state into new lists. Saving goes through Update, which gets the connection and the
 * owning StorageLocation from its caller and inserts or updates each item according to its IsNew
 * flag.
 */
using System;
using Csla;
using Csla.Data;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using System.Security.Principal;
using Beldelin.PromotionalOffice.Library.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StorageAreaList : DisposableBusinessListBase<StorageAreaList, StorageArea>
    {
        #region Authorization Rules
        /// <summary>
        /// Called by data binding when a row is added; the new StorageArea is put in the list
        /// before it is returned, so the caller gets an item that is already in the list.
        /// </summary>
        protected override object AddNewCore()
        {
            var newItem = StorageArea.NewStorageArea();
            this.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// These checks return true unconditionally; CanAddObject is the only one consulted here,
        /// in NewStorageAreaList.
        /// </summary>
        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanAddObject()
        {
            return true;
        }

        public static bool CanEditObject()
        {
            return true;
        }

        public static bool CanDeleteObject()
        {
            return true;
        }
        #endregion


        /// <summary>
        /// Private, so instances come only from the factory methods or from the data portal, which
        /// creates the object before calling the matching DataPortal_Fetch.
        /// </summary>
        private StorageAreaList()
        {

        }

        public static StorageAreaList NewStorageAreaList()
        {
            // Because CanAddObject returns true this branch is not reached; every in-memory filter
            // below also creates its result through this factory.
            if (!CanAddObject())
            {
                throw new System.Security.SecurityException(
                    "User not authorized to add a StorageAreaList");
            }
            return new StorageAreaList();
        }

        /// <summary>
        /// Builds a list from a reader the caller has already executed; Fetch does not dispose the
        /// reader, so the caller still owns it.
        /// </summary>
        internal static StorageAreaList GetStorageAreaList(SafeDataReader dr)
        {
            return new StorageAreaList(dr);
        }

        private StorageAreaList(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Criteria type that sends DataPortal.Fetch to the matching DataPortal_Fetch overload; it
        /// is Serializable so it can cross the data portal, and its fields are readonly so they
        /// cannot change after construction.
        /// </summary>
        [Serializable]
        public class GetListForArticleCriteria : POCriteriaBase
        {
            public readonly int StorageLocationId;
            public readonly long LacsId;
            public readonly long HandleLacs;

            public GetListForArticleCriteria(int storageLocationId, long lacsId, long handleLacs)
            {
                this.StorageLocationId = storageLocationId;
                this.LacsId = lacsId;
                this.HandleLacs = handleLacs;
            }
        }

        /// <summary>
        /// The connection manager is disposed when this using block ends, which is after Fetch has
        /// consumed the whole reader.
        /// </summary>
        protected void DataPortal_Fetch(GetListForArticleCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
            }
        }

        private void ExecuteFetch(SqlConnection cn, GetListForArticleCriteria criteria)
        {
            using (var cmd = cn.CreateCommand())
            {
                // The rows this procedure returns must have the shape that
                // StorageArea.GetStorageArea reads.
                cmd.CommandText = "CSLA_StorageLocation_GetDetailByThisArticle";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageLocation_GetDetailByThisArticleParameter.StorageLocationId), criteria.StorageLocationId);
                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageLocation_GetDetailByThisArticleParameter.LacsId), criteria.LacsId);
                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageLocation_GetDetailByThisArticleParameter.HandleLacs), criteria.HandleLacs);
                
                
                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    Fetch(dr);
                }
            }
        }

        /// <summary>
        /// Holds the same three values as GetListForArticleCriteria, but as a separate type so that
        /// the data portal calls a different procedure.
        /// </summary>
        [Serializable]
        public class GetListWithArticleCriteria : POCriteriaBase
        {
            public readonly int StorageLocationId;
            public readonly long LacsId;
            public readonly long HandleLacs;

            public GetListWithArticleCriteria(int storageLocationId, long lacsId, long handleLacs)
            {
                this.StorageLocationId = storageLocationId;
                this.LacsId = lacsId;
                this.HandleLacs = handleLacs;
            }
        }

        private void DataPortal_Fetch(GetListWithArticleCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
            }
        }

        private void ExecuteFetch(SqlConnection cn, GetListWithArticleCriteria criteria)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_StorageAreaList_GetListWithArticle";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageAreaList_GetListWithArticleParameter.StorageLocationId), criteria.StorageLocationId);
                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageAreaList_GetListWithArticleParameter.LacsId), criteria.LacsId);
                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageAreaList_GetListWithArticleParameter.HandleLacs), criteria.HandleLacs);


                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    Fetch(dr);
                }   
            }
        }


        [Serializable]
        public class GetFreeAreasCriteria : POCriteriaBase
        {
            public readonly int StorageLocationId;

            public GetFreeAreasCriteria(int storageLocationId)
            {
                this.StorageLocationId = storageLocationId;
            }
        }

        protected void DataPortal_Fetch(GetFreeAreasCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
            }
        }

        private void ExecuteFetch(SqlConnection cn, GetFreeAreasCriteria criteria)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_StorageLocation_GetFreeAreas";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_StorageAreaList_GetListWithArticleParameter.StorageLocationId), criteria.StorageLocationId);


                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    Fetch(dr);
                }
            }
        }


        /// <summary>
        /// List-changed events are turned off while rows are added, so bound controls are not
        /// notified once per row, and turned back on after the last row.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(StorageArea.GetStorageArea(dr));
            }
            RaiseListChangedEvents = true;
        }
        
        #region Data Access

        /// <summary>
        /// The owning StorageLocation passes its open connection, and each child is written on it
        /// with the parent passed along; IsNew chooses between Insert and Update.
        /// </summary>
        internal virtual void Update(SqlConnection cn, StorageLocation parent)
        {
            RaiseListChangedEvents = false;

            // add/update any current child objects
            foreach (StorageArea obj in this)
            {
                if (obj.IsNew)
                {
                    obj.Insert(cn, parent);
                }
                else
                {
                    obj.Update(cn, parent);
                }
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        /// <summary>
        /// Gets all storageAreas without article defined, to create storageLocations for article.
        /// </summary>
        /// <returns>StorageAreaList with free areas</returns>
        public StorageAreaList GetFreeAreas()
        {
            // Filters only the items already loaded and runs no query; an area counts as free when
            // its LinkArticlecolorSizeId is 0. The static GetFreeAreas(int) queries the database
            // instead.
            var freeAreas = NewStorageAreaList();

            foreach (var storageArea in this)
            {
                if (storageArea.LinkArticlecolorSizeId == 0)
                {
                    freeAreas.Add(storageArea);
                }
            }

            return freeAreas;
        }

        /// <summary>
        /// Gets all areas that are available for article
        /// </summary>
        /// <param name="linkArticlecolorSizeId">Identifier for article (ArtiekelNummerFarbeGroesse)</param>
        /// <returns>StorageAreaList</returns>
        public StorageAreaList GetAreasForArticle(long linkArticlecolorSizeId)
        {

            var list = NewStorageAreaList();

            foreach (var storageArea in this)
            {
                // Example with id 42: areas linked to 0 or 42 pass this test and an area linked to
                // 7 does not; a passing area is then kept only if its HandleLacs is 0 and it is
                // active.
                if (storageArea.LinkArticlecolorSizeId == 0 || storageArea.LinkArticlecolorSizeId == linkArticlecolorSizeId)
                {
                    if (storageArea.HandleLacs == 0 && storageArea.IsActiv)
                    {
                        list.Add(storageArea);
                    }
                }
            }


            return list;
        }

        /// <summary>
        /// Gets all areas that are available for article
        /// </summary>
        /// <param name="linkArticlecolorSizeId">Identifier for article (ArtiekelNummerFarbeGroesse)</param>
        /// <param name="handleLacs">Only return areas with handleLacs</param>
        /// <returns>StorageAreaList</returns>
        public StorageAreaList GetAreasForArticle(long linkArticlecolorSizeId, long handleLacs)
        {
            // A HandleLacs of 0 goes to the single-argument overload, which adds the active-state
            // check.
            if (handleLacs == 0)
            {
                return GetAreasForArticle(linkArticlecolorSizeId);
            }
            var list = NewStorageAreaList();

            foreach (var storageArea in this)
            {
                // Unlike the other overload, a free area passes here whatever its HandleLacs or
                // active state, while a linked area must match both the article and HandleLacs.
                // Example with handleLacs 3: a free area with HandleLacs 9 is kept, and an area of
                // this article with HandleLacs 0 is dropped.
                if (storageArea.LinkArticlecolorSizeId == 0 || (storageArea.LinkArticlecolorSizeId == linkArticlecolorSizeId && storageArea.HandleLacs == handleLacs))
                {
                    list.Add(storageArea);
                }
            }


            return list;
        }

        /// <summary>
        /// Gets the areas with article defined.
        /// </summary>
        /// <param name="linkArticlecolorSizeId">Identifier for article (ArtiekelNummerFarbeGroesse).</param>
        /// <returns>StorageAreaList with areas with article defined.</returns>
        public StorageAreaList GetAreasWithArticle(long linkArticlecolorSizeId)
        {
            // Passing 0 limits the result to areas of this article that have no HandleLacs.
            return GetAreasWithArticle(linkArticlecolorSizeId, 0);
        }

        /// <summary>
        /// Gets the areas with article defined.
        /// </summary>
        /// <param name="linkArticlecolorSizeId">Identifier for article (ArtiekelNummerFarbeGroesse).</param>
        /// <param name="handleLacs">Only return areas with handleLacs</param>
        /// <returns>StorageAreaList with areas with article defined.</returns>
        public StorageAreaList GetAreasWithArticle(long linkArticlecolorSizeId, long handleLacs)
        {
            var list = NewStorageAreaList();

            foreach (var storageArea in this)
            {
                // Both values must match exactly, so free areas (link 0) are included only when
                // linkArticlecolorSizeId is itself 0.
                if (storageArea.LinkArticlecolorSizeId == linkArticlecolorSizeId && storageArea.HandleLacs == handleLacs)
                {
                    list.Add(storageArea);
                }
            }


            return list;
        }

        /// <summary>
        /// Linear search that returns the first area with this id, or null when none matches.
        /// </summary>
        public StorageArea GetItem(int storageAreaId)
        {
            foreach (var storageArea in this)
            {
                if (storageArea.StorageAreaId == storageAreaId)
                {
                    return storageArea;
                }
            }

            return null;
        }

        #region Factory Methods

        /// <summary>
        /// DataPortal.Fetch creates the list and calls the DataPortal_Fetch overload whose
        /// parameter type matches the criteria; a DataPortalException is unwrapped, so callers see
        /// the business exception raised inside the fetch.
        /// </summary>
        public static StorageAreaList GetListForArticle(int storageLocationId, long lacsId, long handleLacs)
        {
            try
            {
                return DataPortal.Fetch<StorageAreaList>(new StorageAreaList.GetListForArticleCriteria(storageLocationId, lacsId, handleLacs));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public static StorageAreaList GetListWithArticle(int storageLocationId, long lacsId, long handleLacs)
        {
            try
            {
                return DataPortal.Fetch<StorageAreaList>(new StorageAreaList.GetListWithArticleCriteria(storageLocationId, lacsId, handleLacs));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Queries the database, whereas the instance GetFreeAreas only filters the loaded items.
        /// </summary>
        public static StorageAreaList GetFreeAreas(int storageLocationId)
        {
            try
            {
                return DataPortal.Fetch<StorageAreaList>(new StorageAreaList.GetFreeAreasCriteria(storageLocationId));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion

        /// <summary>
        /// Asks each item to mark itself as old; because Update chooses Insert or Update by IsNew,
        /// this decides which path the next save takes for these items.
        /// </summary>
        public void MarkAsOld()
        {
            foreach (var obj in this)
            {
                obj.MarkAsOld();
            }
        }
    }
}
