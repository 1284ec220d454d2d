/*
 * A flat, serializable record of one article's values, with one auto-property per field and no
 * logic of its own. Name, article description and webshop description repeat for each of the
 * suffixes DE, EN, NL, ES and FR. Buying and selling value and price pairs repeat for tiers 1 to
 * 6. Most fields are strings, so whoever fills the item formats numbers before assigning them. The
 * few int, bool, decimal and long fields default to 0 or false when left unset.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
  /// <summary>
  /// Serializable allows instances to be binary serialized as a whole, for example when results are
  /// passed across a serialization boundary.
  /// </summary>
  [Serializable]
  public class ArticleExportToCsvCommandResultItem
  {
    /// <summary>
    /// String properties default to null, not empty, when the producer leaves them unset, so code
    /// reading the item must handle null.
    /// </summary>
    public string ArticleNumber { get; set; }
    public string OrderingNumber { get; set; }
    public string SupplierName { get; set; }
    /// <summary>
    /// Each language has the same three fields, so adding a language means adding three properties
    /// with its suffix.
    /// </summary>
    public string ArticleNameDE { get; set; }
    public string ArticleDescriptionDE { get; set; }
    public string WebshopDescriptionDE { get; set; }
    public string ArticleNameEN { get; set; }
    public string ArticleDescriptionEN { get; set; }
    public string WebshopDescriptionEN { get; set; }
    public string ArticleNameNL { get; set; }
    public string ArticleDescriptionNL { get; set; }
    public string WebshopDescriptionNL { get; set; }
    public string ArticleNameES { get; set; }
    public string ArticleDescriptionES { get; set; }
    public string WebshopDescriptionES { get; set; }
    public string ArticleNameFR { get; set; }
    public string ArticleDescriptionFR { get; set; }
    public string WebshopDescriptionFR { get; set; }
    public string ArticleType { get; set; }
    /// <summary>
    /// TaxValue is kept as text. CatalogPage is an int, so an unset page reads as 0 and looks the
    /// same as page 0.
    /// </summary>
    public string TaxValue { get; set; }
    public int CatalogPage { get; set; }
    public string Warning { get; set; }
    public string Notice { get; set; }
    public string ImageURL { get; set; }
    public string BuyingCurrency { get; set; }
    public string SellingCurrency { get; set; }
    /// <summary>
    /// Tiers 1 to 6 each hold four strings: buying value and price, then selling value and price.
    /// Unused tiers stay null.
    /// </summary>
    public string BuyingRelayValue1 { get; set; }
    public string BuyingRelayPrice1 { get; set; }
    public string SellingRelayValue1 { get; set; }
    public string SellingRelayPrice1 { get; set; }
    public string BuyingRelayValue2 { get; set; }
    public string BuyingRelayPrice2 { get; set; }
    public string SellingRelayValue2 { get; set; }
    public string SellingRelayPrice2 { get; set; }
    public string BuyingRelayValue3 { get; set; }
    public string BuyingRelayPrice3 { get; set; }
    public string SellingRelayValue3 { get; set; }
    public string SellingRelayPrice3 { get; set; }
    public string BuyingRelayValue4 { get; set; }
    public string BuyingRelayPrice4 { get; set; }
    public string SellingRelayValue4 { get; set; }
    public string SellingRelayPrice4 { get; set; }
    public string BuyingRelayValue5 { get; set; }
    public string BuyingRelayPrice5 { get; set; }
    public string SellingRelayValue5 { get; set; }
    public string SellingRelayPrice5 { get; set; }
    public string BuyingRelayValue6 { get; set; }
    public string BuyingRelayPrice6 { get; set; }
    public string SellingRelayValue6 { get; set; }
    public string SellingRelayPrice6 { get; set; }
    public string EANCode { get; set; }
    public string ArticleGroup { get; set; }
    public string PackingUnit { get; set; }
    public string BuyingPriceUnit { get; set; }
    public string SellingPriceUnit { get; set; }
    public string Selfdefined1 { get; set; }
    public string Selfdefined2 { get; set; }
    public string Selfdefined3 { get; set; }
    public string Selfdefined4 { get; set; }
    public string Selfdefined5 { get; set; }
    /// <summary>
    /// Bool flags default to false when the producer does not set them.
    /// </summary>
    public bool UseMargincalculation { get; set; }
    public string Idea { get; set; }
    public string MinimumPurchaseOrderQuantity { get; set; }
    public bool IsActive { get; set; }
    public bool StockArticle { get; set; }
    public string ArticleCountryOfOrigin { get; set; }
    public string DutyNumber { get; set; }
    public bool CanHaveDiscount { get; set; }
    /// <summary>
    /// Collecting carton measures are decimal and keep fractions, while the single carton measures
    /// below are long and hold whole numbers only.
    /// </summary>
    public decimal ArticleCollectingCartonDepth { get; set; }
    public decimal ArticleCollectingCartonHeight { get; set; }
    public decimal ArticleCollectingCartonWeight { get; set; }
    public decimal ArticleCollectingCartonWidth { get; set; }
    public string ArticleCollectingPackagingUnit { get; set; }
    public long ArticleSingleCartonDepth { get; set; }
    public long ArticleSingleCartonHeight { get; set; }
    public long ArticleSingleCartonWeight { get; set; }
    public long ArticleSingleCartonWidth { get; set; }
    /// <summary>
    /// The single packaging unit is numeric here, whereas ArticleCollectingPackagingUnit above is a
    /// string.
    /// </summary>
    public long ArticleSinglePackagingUnit { get; set; }
    /// <summary>
    /// Thirty numbered free-text fields, 01 to 30. Code that looks them up by name must use the
    /// spelling exactly as shown.
    /// </summary>
    public string ArticleUserDefindedField01 { get; set; }
    public string ArticleUserDefindedField02 { get; set; }
    public string ArticleUserDefindedField03 { get; set; }
    public string ArticleUserDefindedField04 { get; set; }
    public string ArticleUserDefindedField05 { get; set; }
    public string ArticleUserDefindedField06 { get; set; }
    public string ArticleUserDefindedField07 { get; set; }
    public string ArticleUserDefindedField08 { get; set; }
    public string ArticleUserDefindedField09 { get; set; }
    public string ArticleUserDefindedField10 { get; set; }
    public string ArticleUserDefindedField11 { get; set; }
    public string ArticleUserDefindedField12 { get; set; }
    public string ArticleUserDefindedField13 { get; set; }
    public string ArticleUserDefindedField14 { get; set; }
    public string ArticleUserDefindedField15 { get; set; }
    public string ArticleUserDefindedField16 { get; set; }
    public string ArticleUserDefindedField17 { get; set; }
    public string ArticleUserDefindedField18 { get; set; }
    public string ArticleUserDefindedField19 { get; set; }
    public string ArticleUserDefindedField20 { get; set; }
    public string ArticleUserDefindedField21 { get; set; }
    public string ArticleUserDefindedField22 { get; set; }
    public string ArticleUserDefindedField23 { get; set; }
    public string ArticleUserDefindedField24 { get; set; }
    public string ArticleUserDefindedField25 { get; set; }
    public string ArticleUserDefindedField26 { get; set; }
    public string ArticleUserDefindedField27 { get; set; }
    public string ArticleUserDefindedField28 { get; set; }
    public string ArticleUserDefindedField29 { get; set; }
    public string ArticleUserDefindedField30 { get; set; }
  }
}
