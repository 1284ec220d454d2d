using System;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{

	/// <summary>
	/// ArticleCombinationDialogCombinationList (editable child object).<br/>
	/// The items of the collection are <see cref="ArticleCombinationDialogCombinationItem"/> objects.
	/// </summary>
	[Serializable]
	public class ArticleCombinationDialogCombinationList : BusinessBindingListBase<ArticleCombinationDialogCombinationList, ArticleCombinationDialogCombinationItem>
	{
	}
}
