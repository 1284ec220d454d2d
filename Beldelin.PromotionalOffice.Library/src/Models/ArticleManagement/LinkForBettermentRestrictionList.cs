/*
 * Loads and holds the betterment-restriction links of articles, each with its position
 * restrictions attached. The static Get methods call DataPortal.Fetch, which leads to one of the
 * DataPortal_Fetch overloads. Each overload runs a query and hands the reader to Fetch. Fetch
 * needs two result sets in a fixed order: link rows first, then position restriction rows, which
 * it attaches to the links by link key. AddNewCore gives new items the article remembered from the
 * fetch, and GetItemByBettermentId searches the loaded items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Helpers;
using data = Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Liste mit markierten Positionen/Bedruckstoffen für einen Artikel
    /// </summary>
    [Serializable]
    public class LinkForBettermentRestrictionList : PORootListBase<LinkForBettermentRestrictionList, LinkForBettermentRestrictionItem>
    {
        /// <summary>
        /// Speichert die ID des Artikels, welche die Liste stellt
        /// </summary>
        private long articleId;
        /// <summary>
        /// Set at the end of Dispose, so any later call returns at once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Überschreibt AddNewCore um die neuen Elemente direkt korrekt anzulegen
        /// </summary>
        /// <returns></returns>
        protected override object AddNewCore()
        {
            // New items are created here so that each one gets the list's article before it is
            // added.
            LinkForBettermentRestrictionItem result = LinkForBettermentRestrictionItem.NewObject();
            result.ArticleId = articleId;
            this.Add(result);

            return result;
        }


        /// <summary>
        /// ID des Artikels
        /// </summary>
        public long ArticleId
        {
            get { return articleId; }
        }

        private LinkForBettermentRestrictionList() { }

        #region Factory Methods For Retrieval

        /// <summary>
        /// Holt anhand eines Primary Keys ein Objekt
        /// </summary>
        /// <param name="primaryId">Objekt Primary Key</param>
        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            // The article key is stored before the query so that AddNewCore can give it to items
            // added later.
            articleId = criteria.PrimaryId;

            using (var cm = data.Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    Queries.SQLLinkForBettermentRestiriction.GetListByArticleId.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(CSLA_GetLinkForBettermentRestrictionByArticleIdParameter.ArticleId.CreateParamString(), criteria.PrimaryId);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Holt anhand eines Primary Keys ein Objekt
        /// </summary>
        /// <param name="primaryId">Objekt Primary Key</param>
        protected void DataPortal_Fetch(GetListByArticleIdBettermentIdCriteria criteria)
        {
            // Only the article key is kept; the betterment ID from the criteria is used only as a
            // query parameter.
            articleId = criteria.PrimaryId;

            using (var cm = data.Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    Queries.SQLLinkForBettermentRestiriction.GetListByArticleIdBettermendId.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(CSLA_GetLinkForBettermentRestrictionByArticleIdAndBettermendIdParameter.ArticleId.CreateParamString(), criteria.PrimaryId);
                    cmd.Parameters.AddWithValue(CSLA_GetLinkForBettermentRestrictionByArticleIdAndBettermendIdParameter.BettermendId.CreateParamString(), criteria.BettermentId);
                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }


        protected void DataPortal_Fetch(GetByIdListCriteria criteria)
        {
            // An empty ID list returns without touching the database, so the list stays empty and
            // no IN clause with nothing inside is built.
            if (!criteria.IdList.Any())
                return;

            using (var cm = data.Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // The invariant culture keeps the list free of culture-specific formatting;
                    // for example, the IDs 12 and 3456 become "12,3456".
                    var articleIdString = string.Join(",", criteria.IdList.Select(i => i.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray());


                    cmd.CommandType = System.Data.CommandType.Text;
                    // The text returns the two result sets that Fetch expects: the links for the
                    // given articles, then the position restrictions whose link belongs to those
                    // same articles.
                    cmd.CommandText = string.Format("\r\nSELECT \r\n\t[LinkForBettermentRestriction].*\r\nFROM \r\n\t[LinkForBettermentRestriction]\r\nWHERE\r\n\t[ArticleId] IN({0})\r\n\r\n-- auslesen der Positionsbeschränkungen\r\nSELECT \r\n\tLinkForPositionRestriction.* \r\nFROM \r\n\t[LinkForPositionRestriction]\r\nWHERE\r\n\t[LinkForPositionRestriction].[LinkForBettermentRestrictionId] IN \r\n\t(\r\n\t\tSELECT [LinkForBettermentRestrictionId] FROM [LinkForBettermentRestriction] WHERE [LinkForBettermentRestriction].[ArticleId] IN({0})\r\n\t)", articleIdString);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }


        protected override void Fetch(SafeDataReader dr)
        {
            // Each row of the first result set becomes one item.
            while (dr.Read())
            {
                this.Add(LinkForBettermentRestrictionItem.GetObject(dr));
            }

            // Moves to the second result set, so every query used with Fetch must return the
            // position restrictions second.
            dr.NextResult();

            var positionRestrictionList = LinkForPositionRestrictionList.GetList(dr);

            foreach (var item in positionRestrictionList)
            {
                // Each restriction is matched to a loaded item by its link key; a restriction
                // whose link was not loaded gets null back and is not attached.
                var linkForBetterment = GetItem(item.LinkForBettermentRestrictionId);

                if (linkForBetterment != null)
                {
                    linkForBetterment.PositionRestrictionList.Add(item);
                }
            }
        }


        #endregion

        #region Static Methods

        /// <summary>
        /// Liefert eine LinkForBettermentRestrictionListe für alle Beschränkungen zu einem Artikel
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public static LinkForBettermentRestrictionList GetListByArticleId(long articleId)
        {
            try
            {
                return DataPortal.Fetch<LinkForBettermentRestrictionList>(new GetByIdCriteria(articleId));
            }
            catch (DataPortalException e)
            {
                // Callers get the business exception carried by the DataPortal exception, not the
                // DataPortal wrapper.
                throw e.BusinessException;
            }
        }

        /// <summary>
        /// Liefert eine LinkForBettermentRestrictionListe für alle Beschränkungen zu einem Artikel
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public static IEnumerable<LinkForBettermentRestrictionItem> GetListByArticleId(List<long> articleIdList)
        {
            try
            {
                // A single query covers all the given articles, and the loaded list is handed back
                // as a plain sequence of items.
                return DataPortal.Fetch<LinkForBettermentRestrictionList>(new GetByIdListCriteria(articleIdList));
            }
            catch (DataPortalException e)
            {
                throw e.BusinessException;
            }
        }

        /// <summary>
        /// Liefert eine LinkForBettermentRestrictionListe für alle Beschränkungen für einen Artikel und Beschriftung
        /// </summary>
        /// <param name="articleId"></param>
        /// <returns></returns>
        public static LinkForBettermentRestrictionList GetListByArticleIdBettermentId(long articleId, long bettermentId)
        {
            try
            {
                // The criteria carries the article as PrimaryId and the betterment separately, and
                // this selects the DataPortal_Fetch overload that filters on both.
                return DataPortal.Fetch<LinkForBettermentRestrictionList>(new GetListByArticleIdBettermentIdCriteria(articleId, bettermentId));
            }
            catch (DataPortalException e)
            {
                throw e.BusinessException;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Liefert ein LinkForBettermentRestrictionItem anhand des Bettermentid
        /// </summary>
        /// <param name="bettermentId">ID der Beschriftung</param>
        /// <returns></returns>
        public LinkForBettermentRestrictionItem GetItemByBettermentId(long bettermentId)
        {
            // This is a linear search that returns the first item in list order with that
            // betterment, or null when none matches.
            foreach (var item in this)
            {
                if (item.BettermentId == bettermentId)
                    return item;
            }

            return null;
        }
        #endregion

        #region IDispose

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // The items are disposed only on the disposing path; when disposing is false, only the
            // flag is set.
            if (disposing)
            {
                foreach (var item in this)
                {
                    item.Dispose();
                }
            }

            disposed = true;
        }

        #endregion

        #region Critieras

        /// <summary>
        /// Kritierium für das Abfragen der Liste für einen Artikel und Beschriftung
        /// </summary>
        [Serializable]
        protected class GetListByArticleIdBettermentIdCriteria : GetByIdCriteria
        {
            /// <summary>
            ///  Holt die ID der Beschriftung
            /// </summary>
            public readonly long BettermentId;

            /// <summary>
            /// Initialisiert die Klasse und speichert Parameter
            /// </summary>
            /// <param name="primaryId">Id des Artikels</param>
            /// <param name="bettermentId">Id der Beschriftung</param>
            public GetListByArticleIdBettermentIdCriteria(long primaryId, long bettermentId)
                : base(primaryId)
            {
                this.BettermentId = bettermentId;
            }
        }

        #endregion
    }
}
