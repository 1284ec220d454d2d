/*
 * Holds an article's color/size choices for a selection dialog. The list groups the child items
 * and finds one by its LACS-ID. Each item carries a name, that ID and the free quantity, all set
 * only from inside the library.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel
{
	[Serializable]
	public class SelectArticleDetailDialogColorSizeList : DisposableBusinessListBase<SelectArticleDetailDialogColorSizeList, SelectArticleDetailDialogColorSizeItem>
	{
		/// <summary>
		/// A linear scan returns the first item whose LinkArticleColorSizeId matches. It returns
		/// null when none does, including on an empty list.
		/// </summary>
		public SelectArticleDetailDialogColorSizeItem GetByLacsId(long linkArticleColorSizeId)
		{
			foreach (var item in this)
			{
				if (item.LinkArticleColorSizeId == linkArticleColorSizeId)
				{
					return item;
				}
			}
			return null;
		}
	}

	[Serializable]
	public class SelectArticleDetailDialogColorSizeItem : DisposableBusinessBase<SelectArticleDetailDialogColorSizeItem>
	{
		/// <summary>
		/// Name
		/// </summary>
		private string colorSizename;

		/// <summary>
		/// LACS-ID
		/// </summary>
		private long linkArticleColorSizeId;

		/// <summary>
		/// Verfügbare Menge
		/// </summary>
		private Quantity amountFreeToUse;
		
		/// <summary>
		/// The item is marked as a child, so it is handled as part of its owning list rather than
		/// saved on its own.
		/// </summary>
		public SelectArticleDetailDialogColorSizeItem()
		{
			MarkAsChild();
		}

		/// <summary>
		/// Name
		/// </summary>
		public string ColorSizename
		{
			get { return colorSizename; }
			internal set { colorSizename = value; }
		}

		/// <summary>
		/// LACS-ID
		/// </summary>
		public long LinkArticleColorSizeId
		{
			get { return linkArticleColorSizeId; }
			internal set { linkArticleColorSizeId = value; }
		}

		/// <summary>
		/// Verfügbare Menge
		/// </summary>
		public Quantity AmountFreeToUse
		{
			get { return amountFreeToUse; }
			internal set { amountFreeToUse = value; }
		}
	}
}
