/*
 * Represents one checkable color or size choice in the article combination dialog, held as a CSLA
 * child. An item has either a real id or is special, meaning no id or id 0. A special item built
 * by CreateSpecialEntry stands for reusing another combination entry's definition and records that
 * entry's id in LinkedWithArticleCombinationDialogCombinationItemId.
 */
using Csla;
using System;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
	[Serializable]
	public class ArticleCombinationDialogColorOrSizeItem : BusinessBase<ArticleCombinationDialogColorOrSizeItem>
	{
		#region Properties

		private static PropertyInfo<long?> ColorOrSizeIdProperty = RegisterProperty<long?>(p => p.ColorOrSizeId);

		public long? ColorOrSizeId
		{
			get { return GetProperty<long?>(ColorOrSizeIdProperty); }
			set { SetProperty(ColorOrSizeIdProperty, value); }
		}

		private static PropertyInfo<string> ColorOrSizeNameProperty = RegisterProperty<string>(p => p.ColorOrSizeName);

		public string ColorOrSizeName
		{
			get { return GetProperty(ColorOrSizeNameProperty); }
			set { SetProperty(ColorOrSizeNameProperty, value); }
		}

		private static PropertyInfo<bool> CheckedProperty = RegisterProperty<bool>(p => p.Checked);

		public bool Checked
		{
			get { return GetProperty(CheckedProperty); }
			set { SetProperty(CheckedProperty, value); }
		}

		/// <summary>
		/// For example, a ColorOrSizeId of null or 0 gives true and 15 gives false. The owning list
		/// relies on this to keep special and ordinary choices from being checked together.
		/// </summary>
		public bool IsSpecialItem
		{
			get
			{
				if (ColorOrSizeId.HasValue == false || ColorOrSizeId.Value == 0)
				{
					return true;
				}
				return false;
			}
		}

		private static PropertyInfo<long?> LinkedWithArticleCombinationDialogCombinationItemIdProperty = RegisterProperty<long?>(p => p.LinkedWithArticleCombinationDialogCombinationItemId);

		public long? LinkedWithArticleCombinationDialogCombinationItemId
		{
			get { return GetProperty<long?>(LinkedWithArticleCombinationDialogCombinationItemIdProperty); }
			set { SetProperty(LinkedWithArticleCombinationDialogCombinationItemIdProperty, value); }
		}
		#endregion

		#region Ctors

		public ArticleCombinationDialogColorOrSizeItem()
		{
			MarkAsChild();
		}

		public ArticleCombinationDialogColorOrSizeItem(long colorId, string colorName)
		{
			ColorOrSizeId = colorId;
			ColorOrSizeName = colorName;

			MarkAsChild();

		}

		#endregion

		/// <summary>
		/// The display name joins the translated "Like" string and the entry's article name with a
		/// space, and the null id makes IsSpecialItem true.
		/// </summary>
		public static ArticleCombinationDialogColorOrSizeItem CreateSpecialEntry(ArticleCombinationDialogCombinationItem entry)
		{
			return new ArticleCombinationDialogColorOrSizeItem
			{
				ColorOrSizeId = null,
				ColorOrSizeName = string.Format("{0} {1}", TranslatorClass.GetLanguageString("Like"), entry.ArticleName),
				LinkedWithArticleCombinationDialogCombinationItemId = entry.ArticleCombinationDialogCombinationItemId
			};
		}
	}
}
