/*
 * Loads the entries whose FromLacsId equals one given id, and adds new entries already linked to
 * that id. GetListByLinkArticleColorSizeId passes the id to the CSLA data portal, which calls
 * DataPortal_Fetch. That method stores the id, runs the prepared list query with it as the only
 * parameter, and turns each returned row into an item through Fetch. AddNewCore then reuses the
 * stored id for every row added later.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement {
    [Serializable]
    public class LinkLacsForAutomaticalInsertList : PORootListBase<LinkLacsForAutomaticalInsertList, LinkLacsForAutomaticalInsertItem> {
        #region Properties

        /// <summary>
        /// Set only in DataPortal_Fetch and stays 0 on a list that was not fetched that way;
        /// AddNewCore copies it into each new item.
        /// </summary>
        private long linkArticleColorSizeId;
        #endregion

        /// <summary>
        /// Data binding calls this for a new row. For example, on a list fetched for id 42, every
        /// added item gets FromLacsId 42, so it points to the same source as the loaded rows.
        /// </summary>
        protected override object AddNewCore() {
            LinkLacsForAutomaticalInsertItem item = LinkLacsForAutomaticalInsertItem.NewObject();
            item.FromLacsId = linkArticleColorSizeId;
            Add(item);
            return item;
        }

        public long LinkArticleColorSizeId {
            get {
                return linkArticleColorSizeId;
            }
        }
        #region Create object

        /// <summary>
        /// Protected, so lists are built only through the factory and the data portal.
        /// </summary>
        protected LinkLacsForAutomaticalInsertList() {
            // Prevent direct creation
        }
        #endregion

        #region Data Access

        protected LinkLacsForAutomaticalInsertList(SafeDataReader dr) : base(dr) {
        }

        /// <summary>
        /// The id is stored before the query runs, so it is also kept when the query returns no
        /// rows.
        /// </summary>
        protected void DataPortal_Fetch(GetByIdCriteria criteria) {
            linkArticleColorSizeId = criteria.PrimaryId;
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager()) {
                using (var cmd = cm.CreateCommand()) {
                    SQLLinkLacsForAutomaticalInsert.GetListByFromLacsId.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_GetByFromLacsIdParameter.FromLacsId), criteria.PrimaryId);

                    // The reader is disposed as soon as all rows have been read.
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader())) Fetch(dr);
                }
            }
        }

        /// <summary>
        /// Adds one item per row in the order the query returns them; an empty result gives an
        /// empty list.
        /// </summary>
        protected override void Fetch(SafeDataReader dr) {
            while (dr.Read()) {
                Add(LinkLacsForAutomaticalInsertItem.GetObject(dr));
            }
        }

        #endregion

        #region Factory

        /// <summary>
        /// Unwraps the portal exception, so callers get the exception that was thrown inside the
        /// fetch.
        /// </summary>
        public static LinkLacsForAutomaticalInsertList GetListByLinkArticleColorSizeId(long linkArticleColorSizeId) {
            try {
                return DataPortal.Fetch<LinkLacsForAutomaticalInsertList>(new GetByIdCriteria(linkArticleColorSizeId));
            } catch (DataPortalException ex) {
                // rethrow the inner exception
                throw ex.BusinessException;
            }
        }
        #endregion
    }
}
