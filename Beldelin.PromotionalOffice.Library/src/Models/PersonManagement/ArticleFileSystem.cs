/*
 * A file-store folder tied to an article. The base constructor tags it with the Article reference
 * type, FetchArticleFileSystem loads it through the data portal, and the Article property casts
 * the stored owner back to Article.
 */
using System;
using System.Diagnostics;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	[Serializable]
	public class ArticleFileSystem : ReferenceFileSystem<PrimaryReferenceType>
	{
		private ArticleFileSystem()
			: base(PrimaryReferenceType.Article)
		{
		}

		#region Datafields
		public Article Article
		{
			get { return (Article)TreeNodeOwner; }
		}
		#endregion

		#region static Factory Members
		internal static ArticleFileSystem FetchArticleFileSystem(Guid treeNodeId, Article article)
		{
			try
			{
				return DataPortal.FetchChild<ArticleFileSystem>(new FetchFileSystemCriteria(treeNodeId, article));

			}
			catch (DataPortalException ex)
			{
				// A data portal failure is traced and turned into a null result, so callers have
				// to check for null.
				Trace.Write(ex);
				return null;
			}
		}
		#endregion
	}
}
