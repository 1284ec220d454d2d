/*
 * Parameters for inserting one article text for each language and type.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ArticleLanguage_InsertParameter {
		ArticleId,
		LanguageId,
		ArticleLanguageTypeId,
		Value,
		NewArticleLanguageId,
		NewTimestamp
	}
}
