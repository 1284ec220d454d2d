using System.Linq;
using System.Text.RegularExpressions;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Import
{
    /// <summary>
    /// One row of an article CSV file, as matched by one of the importer's row patterns.
    /// </summary>
    public class ErrorLine
    {
        /// <summary>
        /// The columns that hold a quantity with an optional unit.
        /// </summary>
        private static readonly ArticleImportCSVFields[] QuantityFields =
        {
            ArticleImportCSVFields.PackingUnit, ArticleImportCSVFields.BuyingPriceUnit, ArticleImportCSVFields.SellingPriceUnit,
            ArticleImportCSVFields.MinimumPurchaseOrderQuantity, ArticleImportCSVFields.ArticleCollectingPackagingUnit
        };

        private readonly Match _match;

        public ErrorLine(Match match)
        {
            _match = match;
        }

        /// <summary>
        /// True when the filled quantity columns of the row do not all share one unit type, which
        /// the import refuses.
        /// </summary>
        public bool HasUnitError()
        {
            return QuantityFields
                .Select(field => _match.Groups[field.ToString()].Value)
                .Where(value => !string.IsNullOrEmpty(value))
                .Select(value => Quantity.Parse(value).Unit.UnitType)
                .Distinct()
                .Count() > 1;
        }
    }
}
