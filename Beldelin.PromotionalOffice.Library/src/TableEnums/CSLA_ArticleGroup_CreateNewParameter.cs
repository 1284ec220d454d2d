/*
 * Parameters for creating an article group. ArticleGroupId comes last, after Timestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleGroup_CreateNewParameter {
		Show,
		Description,
		PremiumRate,
		Timestamp,
		ArticleGroupId
	}
}
