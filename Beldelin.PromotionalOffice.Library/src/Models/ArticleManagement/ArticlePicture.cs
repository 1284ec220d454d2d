/*
 * Links an article to a picture file stored as a file-system tree node and identified by a Guid.
 * New pictures are created from a tree node id, taking the name from the file system. Fetched
 * pictures take the id and name from reader columns 0 and 1. The picture bytes are loaded from
 * IFileSystem on first access to PictureContent. Insert and delete run SQL text against the
 * ArticlePicture table using the parent Article's ArticleId. Equality and hash codes depend only
 * on PictureId.
 */
using System;
using Csla;
using System.Linq.Expressions;
using Beldelin.PromotionalOffice.Module;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticlePicture : BusinessBase<ArticlePicture>, IArticlePicture
    {
        #region Factory methods

        private ArticlePicture()
        {
        }   // require use of factory methods

        /// <summary>
        /// The data portal calls Child_Create with the criteria, which sets the id and reads the
        /// file name from the file system.
        /// </summary>
        public static ArticlePicture NewArticlePicture(Guid treeNodeId)
        {
            try
            {
                var item = DataPortal.CreateChild<ArticlePicture>(
                    new CreateArticlePictureCriteria(treeNodeId));
                return item;
            }
            catch (DataPortalException dpex)
            {
                // The business exception inside the portal exception is thrown again as a new
                // instance of its own type, with its message and the original as inner exception.
                // That exception type therefore needs a (string, Exception) constructor.
                var ex = dpex.BusinessException;
                throw (Exception)Activator.CreateInstance(ex.GetType(), new object[] { ex.Message, ex });
            }
        }

        internal static ArticlePicture LoadArticlePicture(Csla.Data.SafeDataReader dr)
        {
            // Child_Fetch reads the current row of the reader, which must contain the picture id
            // in column 0 and its name in column 1.
            return Csla.DataPortal.FetchChild<ArticlePicture>(dr);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Maintains metadata about <see cref="PictureId"/> property.
        /// </summary>
        public static PropertyInfo<Guid> PictureIdProperty = RegisterProperty<Guid>(p => p.PictureId);
        public Guid PictureId
        {
            get { return this.GetProperty(PictureIdProperty); }
            private set { this.SetProperty(PictureIdProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="Name"/> property.
        /// </summary>
        public static PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        public string Name
        {
            // The stored name goes through Guard.IsNotNull before it is returned.
            get { return Guard.IsNotNull(this.GetProperty(NameProperty)); }
            private set { this.SetProperty(NameProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="PictureContent"/> property.
        /// </summary>
        public static PropertyInfo<Byte[]> PictureContentProperty = RegisterProperty<Byte[]>(c => c.PictureContent);
        public Byte[] PictureContent
        {
            get
            {
                // The content is not part of the fetch; on first read it is loaded from the file
                // system by PictureId. LoadProperty stores it without marking the object dirty,
                // and later reads use the stored bytes.
                if (!FieldManager.FieldExists(PictureContentProperty))
                {
                    IFileSystem fileSystem = POServiceProvider.GetService<IFileSystem>();
                    this.LoadProperty<Byte[]>(PictureContentProperty, fileSystem.GetFile(this.PictureId));
                }
                return this.GetProperty(PictureContentProperty);
            }
        }
        #endregion

        #region Child insert/update/delete behavior

        /// <summary>
        /// Inserts a new <see cref="ArticlePicture"/> object in the database
        /// </summary>
        private void Child_Insert(Devart.Data.SqlServer.SqlConnection con, Article parentArticle)
        {
            int numTouched;
            using (var cmd = con.CreateCommand())
            {
                // Only the link row is written; the file content itself stays in the file system.
                cmd.CommandText = "INSERT INTO ArticlePicture (ArticleId, PictureId) VALUES(@ArticleId, @PictureId)";
                cmd.Parameters.Add("ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = parentArticle.ArticleId;
                cmd.Parameters.Add("PictureId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = this.PictureId;
                numTouched = cmd.ExecuteNonQuery();

            }
            // Exactly one affected row counts as success; any other count throws.
            if (numTouched != 1)
                throw new InvalidOperationException("Row not saved");
        }

        private void Child_DeleteSelf(Devart.Data.SqlServer.SqlConnection con, Article parentArticle)
        {
            using (var cmd = con.CreateCommand())
            {
                // Both ids are matched, so only the link to this parent article is removed.
                cmd.CommandText = "DELETE FROM ArticlePicture where PictureId = @PictureId and ArticleId = @ArticleId";
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.Add("@ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = parentArticle.ArticleId;
                cmd.Parameters.Add("@PictureId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = this.PictureId;
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        #region Child create/fetch
        private void Child_Create(CreateArticlePictureCriteria criteria)
        {
            using (this.BypassPropertyChecks)
            {
                // The tree node id becomes PictureId, and Name comes from that node's file
                // information.
                this.PictureId = criteria.TreeNodeId;
                var fileSystem = POServiceProvider.GetService<IFileSystem>();
                var fileInfo = fileSystem.GetFileInfo(criteria.TreeNodeId);
                this.Name = fileInfo.Name;
            }
        }

        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            using (this.BypassPropertyChecks)
            {
                // The column order must match the collection's fetch query: PictureId first, then
                // the node name.
                this.PictureId = dr.GetGuid(0);
                this.Name = dr.GetString(1);
            }
        }
        #endregion

        #region Equals Methods
        /// <summary>
        /// Two pictures with the same PictureId are equal even if they are different instances, so
        /// Contains, IndexOf and Remove in ArticlePictureCollection match by id.
        /// </summary>
        public override bool Equals(object obj)
        {
            ArticlePicture picture = obj as ArticlePicture;
            if (picture == null) return false;
            return this.PictureId.Equals(picture.PictureId);
        }

        public override int GetHashCode()
        {
            return this.PictureId.GetHashCode();
        }
        #endregion

    }

	/// <summary>
	/// Carries the tree node id from NewArticlePicture to Child_Create.
	/// </summary>
	public class CreateArticlePictureCriteria : CriteriaBase<CreateArticlePictureCriteria>
	{
	    private readonly Guid treeNodeId;

	    public CreateArticlePictureCriteria(Guid treeNodeId)
	    {
	        this.treeNodeId = treeNodeId;
	    }

        public Guid TreeNodeId { get { return this.treeNodeId; } }
	}
}
