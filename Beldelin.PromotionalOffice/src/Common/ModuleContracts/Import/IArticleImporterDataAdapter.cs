using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Common.ModuleContracts.Import
{
    /// <remarks>The new DataAdapter for ImportWizard. 
    /// The old one was IProductDataProvider in Module/Import</remarks>
    public interface IArticleImporterDataAdapter
    {
        /// <summary>
        /// Searches articles by a free search value; takes language before country.
        /// </summary>
        IEnumerable<ImportArticleInfoItem> SearchArticle(String searchValue, Language language, Country country);

        /// <summary>
        /// Returns the articlenumber from an ExternalArticleId
        /// </summary>
        /// <param name="articleId">ExternalArticleId</param>
        /// <returns>Articlenumber if found, otherwise string empty</returns>
        String GetArticleByExternalId(String articleId);

        /// <summary>
        /// Returns info items for several article keys in one call, for one language and country.
        /// </summary>
        IEnumerable<ImportArticleInfoItem> GetArticleInfo(IEnumerable<String> articleKeys, Language language, Country country);

        /// <summary>
        /// Looks up a supplier by its key within the given country.
        /// </summary>
        ImportSupplier GetSupplier(String supplierKey, Country country);

        /// <summary>
        /// Takes country before language, the reverse of SearchArticle and GetArticleInfo, so check
        /// argument order at call sites.
        /// </summary>
        ImportArticle GetArticle(String articleKey, Country country, Language language);

        /// <summary>
        /// returns a url to a picture of an article from the a given picture source
        /// </summary>
        /// <param name="articleNumber">article number</param>
        /// <param name="width">if multiple sizes are available, the prefered width</param>
        /// <param name="height">if multiple picture sizes are available, the prefered height will be used to build the picture url</param>
        Uri GetPictureUrl(String articleNumber, int? width = null, int? height = null);
    }
}
