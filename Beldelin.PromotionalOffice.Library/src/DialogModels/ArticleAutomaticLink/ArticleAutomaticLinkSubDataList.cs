/*
 * Collection of ArticleAutomaticLinkSubData children, itself marked as a child so that it is saved
 * with its parent. GetDeletedList lets code in this library reach the items CSLA keeps after they
 * are removed.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.Models;
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
	[Serializable()]
	public class ArticleAutomaticLinkSubDataList : DisposableBusinessListBase<ArticleAutomaticLinkSubDataList, ArticleAutomaticLinkSubData>
	{
		#region Ctros


		public ArticleAutomaticLinkSubDataList()
		{
			MarkAsChild();
		}


		internal static ArticleAutomaticLinkSubDataList GetNewList()
		{
			return new ArticleAutomaticLinkSubDataList();
		}

		#endregion Ctors
		#region Access to DeletedList

		internal List<ArticleAutomaticLinkSubData> GetDeletedList()
		{
			return DeletedList;
		}

		#endregion
	}
}
