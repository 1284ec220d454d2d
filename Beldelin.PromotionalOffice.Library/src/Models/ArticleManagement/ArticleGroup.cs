/*
 * Loads product groups from the database for a given language, optionally limited to the groups
 * linked to one article, into a read-only CSLA list of read-only items. Callers use GetList or
 * GetListByOwner, which pass a criteria object to DataPortal.Fetch. That runs DataPortal_Fetch,
 * which builds the SQL, reads the rows and turns each one into an ArticleGroup through
 * DataPortal.FetchChild and Child_Fetch. Child_Fetch reads columns by position, so it depends on
 * the column order of that SELECT. The list also offers a comma-joined text of group names and a
 * lookup by id.
 */
using System;
using System.ComponentModel;
using System.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using System.Text;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// One product group with a possibly translated label and description; its values are written
    /// only in Child_Fetch through LoadProperty, so callers see it as read-only.
    /// </summary>
    [Serializable]
    public class ArticleGroup : ReadOnlyBase<ArticleGroup>, IProductGroup
    {

        #region read only values

        /// <summary>
        /// Gets the product group id.
        /// </summary>
        /// <value>The product group id.</value>
        public static PropertyInfo<long> ArticleGroupIdProperty =
        RegisterProperty<long>(p => p.ArticleGroupId);
        public long ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            private set { LoadProperty(ArticleGroupIdProperty, value); }
        }

        public static PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            private set { LoadProperty(ShowProperty, value); }
        }

        public static PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            private set { LoadProperty(DescriptionProperty, value); }
        }

        public static PropertyInfo<decimal> PremiumRateProperty = RegisterProperty<decimal>(p => p.PremiumRate);
        public decimal PremiumRate
        {
            get { return GetProperty(PremiumRateProperty); }
            private set { LoadProperty(PremiumRateProperty, value); }
        }

        public static PropertyInfo<Guid> ProductGroupIdentifierProperty = RegisterProperty<Guid>(p => p.ProductGroupIdentifier);

        public Guid ProductGroupIdentifier
        {
            get { return GetProperty(ProductGroupIdentifierProperty); }
            private set { LoadProperty(ProductGroupIdentifierProperty, value); }
        }

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        public static PropertyInfo<Byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);

        public Byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            private set { LoadProperty(TimestampProperty, value); }
        }
        #endregion

        /// <summary>
        /// Two groups are equal when their ArticleGroupId values match, whatever their other fields
        /// hold; a null or non-ArticleGroup argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ArticleGroup articleGroup = obj as ArticleGroup;
            if (articleGroup == null)
                return false;
            return articleGroup.ArticleGroupId.Equals(ArticleGroupId);
        }

        public long GetId { get { return ArticleGroupId; } }

        public string ShortShowString
        {
            get { return Show; }
        }

        #region Factory Methods

        /// <summary>
        /// Private, so instances come only through GetArticleGroup, where CSLA's data portal
        /// creates the object before running Child_Fetch on it.
        /// </summary>
        private ArticleGroup()
        { /* Require use of factory methods */ }

        /// <summary>
        /// The reader must already be positioned on a row; FetchChild creates a child instance and
        /// runs its Child_Fetch with this reader.
        /// </summary>
        internal static ArticleGroup GetArticleGroup(SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleGroup>(dr);
        }

        /// <summary>
        /// Column positions follow the SELECT in ArticleGroupList.DataPortal_Fetch: 0 id, 1 premium
        /// rate, 2 show text, 3 description, 4 identifier. If that query is reordered without
        /// changing these indexes, values land in the wrong properties or the typed reads fail.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            ArticleGroupId = dr.GetInt64(0);
            PremiumRate = dr.GetDecimal(1);
            Show = dr.GetString(2);
            Description = dr.GetString(3);
            ProductGroupIdentifier = dr.GetGuid(4);
        }

        #endregion
    }

    /// <summary>
    /// Read-only list of ArticleGroup items, filled only by the data portal through the static
    /// factory methods below.
    /// </summary>
    [Serializable]
    public class ArticleGroupList : ReadOnlyListBase<ArticleGroupList, ArticleGroup>
    {
        #region Factory Methods

        private ArticleGroupList()
        { /* require use of factory methods */ }


        /// <summary>
        /// Carries the language and optionally an article id; the one-argument constructor leaves
        /// ArticleId null, which DataPortal_Fetch treats as no article filter.
        /// </summary>
        [Serializable]
        protected class GetProductGroupListCriteria
        {
            readonly Language _language;
            readonly Int64? _articleId;


            private GetProductGroupListCriteria()
            { /* Require use of factory methods */}

            public GetProductGroupListCriteria(Language language, Int64 articleId)
            {
                _language = language;
                _articleId = articleId;
            }

            public GetProductGroupListCriteria(Language language)
            {
                _language = language;
            }
            public Int64? ArticleId { get { return _articleId; } }
            public Language Language { get { return _language; } }
        }

        /// <summary>
        /// Builds one query in which Show and Description come from ProductGroupTranslation for the
        /// requested language when such a row exists, and otherwise from the ArticleGroup columns
        /// through COALESCE. For example, a group with no translation in the chosen language gets
        /// NULLs from the left join and keeps its base Show text.
        /// </summary>
        protected void DataPortal_Fetch(GetProductGroupListCriteria criteria)
        {
            // The list-event and read-only flags are saved and switched off, because the read-only
            // list refuses Add while IsReadOnly is set and should not raise a change notice for
            // every row. Both flags are put back once loading ends.
            bool oldRaisedEvents = RaiseListChangedEvents;
            bool oldIsReadOnly = IsReadOnly;
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var command = cm.CreateCommand())
                {
                    command.CommandText = @"
SELECT 
    [ArticleGroup].[ArticleGroupId], [ArticleGroup].[PremiumRate],
    COALESCE([ProductGroupTranslation].[Show], [ArticleGroup].[Show]),
    COALESCE([ProductGroupTranslation].[Description], [ArticleGroup].[Description]),
    [ProductGroupIdentifier]
FROM 
    [ArticleGroup]
    LEFT OUTER JOIN [ProductGroupTranslation] 
        ON 
            [ArticleGroup].[ArticleGroupId] = [ProductGroupTranslation].[ProductGroupId]
            AND
            [ProductGroupTranslation].[Language] = @Language
";
                    // With an article id, an inner join to Article_ProductGroup keeps only the
                    // groups linked to that article; without one, every ArticleGroup row is
                    // returned.
                    if (criteria.ArticleId != null)
                    {
                        command.CommandText += @" INNER JOIN Article_ProductGroup 
on ArticleGroup.ArticleGroupId = Article_ProductGroup.ProductGroupId
where Article_ProductGroup.ArticleId = @articleId";
                        command.Parameters.Add("@articleId", SqlType.BigInt).Value = criteria.ArticleId.Value;
                    }
                    // The language is sent as a VarChar of up to 15 characters and feeds the join
                    // condition on ProductGroupTranslation.
                    command.Parameters.Add("@Language", SqlType.VarChar, 15).Value = criteria.Language;
                    using (var dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            Add(ArticleGroup.GetArticleGroup(dr));
                        }
                    }
                }
            }
            IsReadOnly = oldIsReadOnly;
            RaiseListChangedEvents = oldRaisedEvents;
        }
        #endregion

        private void Fetch(SafeDataReader dr)
        {
            // Set up raising events
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(ArticleGroup.GetArticleGroup(dr));
            }// Raise events
            RaiseListChangedEvents = true;
        }

        #region Static overload Methods

        /// <summary>
        /// Uses Language.DefaultLanguage and applies no article filter.
        /// </summary>
        public static ArticleGroupList GetList()
        {
            return GetList(Language.DefaultLanguage);
        }
        public static ArticleGroupList GetList(Language language)
        {
            return DataPortal.Fetch<ArticleGroupList>(new GetProductGroupListCriteria(language));
        }

        /// <summary>
        /// ownerId goes into the criteria as the article id, so the result holds only the groups
        /// linked to that id through Article_ProductGroup, in the default language.
        /// </summary>
        public static ArticleGroupList GetListByOwner(long ownerId)
        {
            return DataPortal.Fetch<ArticleGroupList>(new GetProductGroupListCriteria(Language.DefaultLanguage, ownerId));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Joins each item's Show text with ", " in list order, so groups shown as A and B give "A,
        /// B" and an empty list gives an empty string. The separator is added only once the builder
        /// holds text, so leading items with empty Show text add nothing and the next item gets no
        /// comma.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sB = new StringBuilder();
            foreach (var articleGroup in this)
            {
                if (sB.Length != 0)
                {
                    sB.AppendFormat(", {0}", articleGroup.Show);
                }
                else
                {
                    sB.AppendFormat("{0}", articleGroup.Show);
                }
            }
            return sB.ToString();
        }

        /// <summary>
        /// Searches the list in order by id and returns the first match, or null when no item has
        /// that id.
        /// </summary>
        public ArticleGroup GetItem(long articleGroupId)
        {
            foreach (ArticleGroup articleGroup in this)
            {
                if (articleGroup.ArticleGroupId == articleGroupId)
                    return articleGroup;
            }
            return null;// if not found!
        }
        #endregion
    }
}
