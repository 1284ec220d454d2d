/*
 * Update parameters: the current id and Timestamp come first, then the values, then the new
 * timestamp and id.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleGroup_UpdateParameter {
		ArticleGroupId,
		Timestamp,
		Show,
		Description,
		PremiumRate,
		NewTimestamp,
		NewArticleGroupId
	}
}
