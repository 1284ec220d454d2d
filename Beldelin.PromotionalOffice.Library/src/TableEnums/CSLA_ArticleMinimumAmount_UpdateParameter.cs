/*
 * Update parameters identified by ArticleMinimumAmountId and TIMESTAMP, with a NewTIMESTAMP slot.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleMinimumAmount_UpdateParameter {
		ArticleMinimumAmountId,
		TIMESTAMP,
		StorageLocationId,
		LinkArticleColorSizeId,
		NewTIMESTAMP
	}
}
