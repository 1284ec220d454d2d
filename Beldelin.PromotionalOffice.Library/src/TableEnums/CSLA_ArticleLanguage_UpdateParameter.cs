/*
 * Update parameters for an article language value, identified by its id and Timestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleLanguage_UpdateParameter {
		ArticleLanguageId,
		Timestamp,
		Value,
		NewArticleLanguageId,
		NewTimestamp
	}
}
