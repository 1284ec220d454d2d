/*
 * Insert parameters that link a storage location to an article color-size entry.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleMinimumAmount_InsertParameter {
		StorageLocationId,
		LinkArticleColorSizeId,
		NewArticleMinimumAmountId,
		NewTIMESTAMP
	}
}
