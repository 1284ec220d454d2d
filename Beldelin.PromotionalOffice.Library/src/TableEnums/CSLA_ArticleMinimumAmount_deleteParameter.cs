/*
 * Delete parameters: the minimum amount id and its TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleMinimumAmount_deleteParameter {
		ArticleMinimumAmountId,
		TIMESTAMP
	}
}
