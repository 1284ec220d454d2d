/*
 * Holds one article size in the stock value statistic: descriptive columns taken from the first
 * row seen for it, plus four quantity buckets that the collection adds up.
 */
using System;
using System.Text;

using Csla;
using System.Data.SqlClient;
using System.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class StorageValueStatisticItem
  {
    /// <summary>
    /// The key the collection groups rows by; it is internal, so it is not exposed publicly.
    /// </summary>
    internal Int64 LacsId { get; set; }
    public string ArticleName { get; set; }
    public string MyArticleNumber { get; set; }
    public string ArticleNumber { get; set; }
    public Quantity StorageQuantityWithoutBetterment { get; set; }
    public Quantity StorageQuantityWithBetterment { get; set; }
    public Quantity QuantityInOpenBettermentOrders { get; set; }
    public Quantity QuantityOnPackingListsForBettermentOrders { get; set; }
    public decimal? StockPrice { get; set; }
    public String ColorName { get; set; }
    public String SizeName { get; set; }
    public Quantity BuyingPriceBaseQuantity { get; set; }

    internal static StorageValueStatisticItem Create( Csla.Data.SafeDataReader dr )
    {
      // Columns 4 and 5 are skipped here because the collection reads them as the row quantity.
      // StockPrice comes from an untyped value cast to a nullable decimal.
      return new StorageValueStatisticItem()
      {
        LacsId = dr.GetInt64( 0 ),
        ArticleNumber = dr.GetString( 1 ),
        MyArticleNumber = dr.GetString( 2 ),
        ArticleName = dr.GetString( 3 ),
        StockPrice = (decimal?)dr.GetValue( 6 ),
        ColorName = dr.GetString( 7 ),
        SizeName = dr.GetString( 8 ),
        BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 9, 10 )
      };
    }

    /// <summary>
    /// Uses the given quantity only as the source of zero, so its own amount makes no difference.
    /// </summary>
    public void InitQuantities( Quantity quantity )
    {
      this.StorageQuantityWithoutBetterment = quantity.CreateZero();
      this.StorageQuantityWithBetterment = quantity.CreateZero();
      this.QuantityInOpenBettermentOrders = quantity.CreateZero();
      this.QuantityOnPackingListsForBettermentOrders = quantity.CreateZero();
    }
  }
}
