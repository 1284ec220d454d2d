/*
 * A CSLA child object holding one row of Article_ProductGroup, which ties an owner id to a product
 * group id, plus a binding list of such rows. A new relation gets a temporary negative id from a
 * process-wide counter. Child_Insert later writes the row and replaces that id with the
 * SCOPE_IDENTITY value. Fetching reads the id and group id from columns 0 and 1 of a reader the
 * collection advances row by row. The collection finds relations by group id with a linear scan.
 */
using System;
using System.Linq;
using System.Threading;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleGroupRelation : BusinessBase<ArticleGroupRelation>, IProductGroup
    {
        /// <summary>
        /// Shared by all instances in the process and decremented for each new relation, giving ids
        /// -1, -2 and so on that stay distinct until the rows are saved.
        /// </summary>
        private static long _nextId;

        private static PropertyInfo<long> ArticleGroupRelationIdProperty = RegisterProperty(typeof (ArticleGroupRelation),
            new PropertyInfo<long>("ArticleGroupRelationId"));

        private static PropertyInfo<long> ArticleGroupIdProperty = RegisterProperty(typeof (ArticleGroupRelation),
            new PropertyInfo<long>("ArticleGroupId"));

        private ArticleGroupRelation()
        {
            // Use factory methods and do not use direct creation.
        }

        public long ArticleGroupRelationId
        {
            get { return GetProperty(ArticleGroupRelationIdProperty); }
            private set { SetProperty(ArticleGroupRelationIdProperty, value); }
        }

        public long ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            private set { SetProperty(ArticleGroupIdProperty, value); }
        }

        /// <summary>
        /// Each read calls ProductGroupEdit.GetById again; this class keeps no cached copy.
        /// </summary>
        public IProductGroupDetail ProductGroup
        {
            get { return ProductGroupEdit.GetById(ArticleGroupId); }
        }

        private void Child_Insert(IHasProductGroups paymentModes, SqlConnection manager)
        {
            using (var cmd = manager.CreateCommand())
            {
                cmd.CommandText =
                    @"INSERT INTO [Article_ProductGroup] ([ArticleId]
           ,[ProductGroupId])
     VALUES 
           (@articleId, @productGroupId)           
           set @newId =  SCOPE_IDENTITY()";

                cmd.Parameters.Add("@articleId", paymentModes.OwnerId);
                cmd.Parameters.Add("@productGroupId", ArticleGroupId);
                var newId = cmd.Parameters.Add("@newId", SqlType.BigInt);
                newId.Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteNonQuery();
                // Replaces the temporary negative id with the database id, so later deletes use
                // the stored key.
                ArticleGroupRelationId = (long) newId.Value;
            }
        }

        private void Child_DeleteSelf(IHasProductGroups parentArticle, SqlConnection manager)
        {
            using (var cmd = manager.CreateCommand())
            {
                cmd.CommandText =
                    @"DELETE FROM Article_ProductGroup where Article_ProductGroup = @Article_ProductGroup";
                cmd.Parameters.Add("@Article_ProductGroup", SqlType.BigInt).Value = ArticleGroupRelationId;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// BypassPropertyChecks lets the private SetProperty setters assign without rule checks.
        /// Interlocked keeps the shared counter correct when objects are created on several
        /// threads.
        /// </summary>
        private void Child_Create(CreateArticleGroupRelationCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                ArticleGroupRelationId = Interlocked.Decrement(ref _nextId);
                ArticleGroupId = criteria.ArticleGroupId;
            }
            // Base child-create logic runs only after both ids are in place.
            base.Child_Create();
        }

        /// <summary>
        /// The reader is already on a row. Column 0 must be the relation id and column 1 the group
        /// id, so the query that feeds it must select them in that order.
        /// </summary>
        private void Child_Fetch(SafeDataReader safeDataReader)
        {
            using (BypassPropertyChecks)
            {
                ArticleGroupRelationId = safeDataReader.GetInt64(0);
                ArticleGroupId = safeDataReader.GetInt64(1);
            }
        }

        public static ArticleGroupRelation Load(SafeDataReader safeDataReader)
        {
            return DataPortal.FetchChild<ArticleGroupRelation>(safeDataReader);
        }

        public static ArticleGroupRelation Create(IProductGroup paymentMode)
        {
            // Only the ArticleGroupId of the argument is kept; it reaches Child_Create through the
            // criteria object.
            return
                DataPortal.CreateChild<ArticleGroupRelation>(new CreateArticleGroupRelationCriteria(paymentMode));
        }

        /// <summary>
        /// Carries the group id into Child_Create; Serializable lets it travel through the data
        /// portal.
        /// </summary>
        [Serializable]
        private class CreateArticleGroupRelationCriteria
        {
            private readonly long _articleGroupId;

            private CreateArticleGroupRelationCriteria()
            {
            }

            public CreateArticleGroupRelationCriteria(IProductGroup productGroup)
            {
                _articleGroupId = productGroup.ArticleGroupId;
            }

            public long ArticleGroupId
            {
                get { return _articleGroupId; }
            }
        }
    }

    [Serializable]
    public class ArticleGroupRelationCollection
        : BusinessBindingListBase<ArticleGroupRelationCollection, ArticleGroupRelation>
    {
        private ArticleGroupRelationCollection()
        {
        }

        private void Child_Fetch(SafeDataReader safeDataReader)
        {
            // Turning off list-change events while bulk loading avoids one event per row; they are
            // turned back on once the reader is exhausted.
            RaiseListChangedEvents = false;
            while (safeDataReader.Read())
            {
                Add(ArticleGroupRelation.Load(safeDataReader));
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Matches on ArticleGroupId only, so a different object with the same group id counts as
        /// contained.
        /// </summary>
        public bool Contains(IProductGroup productGroup)
        {
            return Contains(productGroup.ArticleGroupId);
        }

        public bool Contains(long productGroupId)
        {
            // Linear scan over all items; the first match returns true.
            foreach (var relation in Items)
                if (relation.ArticleGroupId == productGroupId) return true;
            return false;
        }

        public static ArticleGroupRelationCollection CreateNew()
        {
            return DataPortal.CreateChild<ArticleGroupRelationCollection>();
        }

        internal static ArticleGroupRelationCollection Load(SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleGroupRelationCollection>(dr);
        }

        public ArticleGroupRelation GetRelation(IProductGroup productGroup)
        {
            productGroup.IsNotNull("productGroup");
            // Returns the first relation with the same group id, or null when there is none.
            return Items.FirstOrDefault(item => item.ArticleGroupId.Equals(productGroup.ArticleGroupId));
        }
    }
}
