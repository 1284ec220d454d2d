/*
 * Holds one article size row of the stock statistic: its start stock and twelve monthly movements,
 * from which end stock and turnover are worked out on each read. Create fills the descriptive
 * columns and a zero start quantity. The owning collection later sets StartQuantity and the month
 * properties, matching on LinkArticleSizeId and WithBetterments.
 */
using System;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Common;
using System.Data.SqlClient;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class StorageStatisticItem
  {
    public Quantity MinimumSum { get; set; }
    public Quantity BuyingPriceBaseQuantity { get; set; }
    public decimal Price { get; set; }
    public string SizeName { get; set; }
    public string ColorName { get; set; }
    public string ArticleDescription { get; set; }
    public string ArticleName { get; set; }
    public string MyArticleNumber { get; set; }
    public string OrderNumber { get; set; }
    public Int64 LinkArticleSizeId { get; set; }
    /// <summary>
    /// Tells apart rows from the with-betterment and without-betterment searches. The collection's
    /// update methods match on it along with LinkArticleSizeId.
    /// </summary>
    public bool WithBetterments { get; set; }
    public Quantity StartQuantity { get; set; }

    public Quantity EndQuantity
    {
      get
      {
        // Starts from StartQuantity and adds each month through Quantity.SaveSum in calendar
        // order. A start of 70 with +20 in March and -10 in June ends at 80. Months the collection
        // never filled are passed to SaveSum as they are.
        Quantity sizeQuantity = StartQuantity;
        sizeQuantity = Quantity.SaveSum( sizeQuantity, January );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, February );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, March );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, April );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, May );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, June );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, July );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, August );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, September );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, October );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, November );
        sizeQuantity = Quantity.SaveSum( sizeQuantity, December );
        return sizeQuantity;
      }
    }

    public decimal Turnover
    {
      get
      {
        // Prices the year's net movement per buying base quantity. With Price 5, a base of 10, a
        // start of 70 and an end of 80, the result is 5 * 10 / 10 = 5.
        return Price * ( EndQuantity - StartQuantity ) / BuyingPriceBaseQuantity;
      }
    }

    public Quantity January { get; set; }
    public Quantity February { get; set; }
    public Quantity March { get; set; }
    public Quantity April { get; set; }
    public Quantity May { get; set; }
    public Quantity June { get; set; }
    public Quantity July { get; set; }
    public Quantity August { get; set; }
    public Quantity September { get; set; }
    public Quantity October { get; set; }
    public Quantity November { get; set; }
    public Quantity December { get; set; }

    internal static StorageStatisticItem Create( Csla.Data.SafeDataReader dr, bool withBetterments )
    {
      StorageStatisticItem storageStatistic = new StorageStatisticItem();
      storageStatistic.WithBetterments = withBetterments;
      storageStatistic.OrderNumber = dr.GetString( 0 );
      storageStatistic.MyArticleNumber = dr.GetString( 1 );
      storageStatistic.ArticleName = dr.GetString( 2 );
      storageStatistic.ArticleDescription = dr.GetString( 3 );
      storageStatistic.ColorName = dr.GetString( 4 );
      storageStatistic.SizeName = dr.GetString( 5 );
      storageStatistic.Price = dr.GetDecimal( 6 );
      storageStatistic.BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 7, 8 );
      storageStatistic.MinimumSum = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 9, 10 );
      storageStatistic.LinkArticleSizeId = dr.GetInt64( 11 );
      // A zero taken from BuyingPriceBaseQuantity, so rows with no start record still have a start
      // value for EndQuantity and Turnover.
      storageStatistic.StartQuantity = storageStatistic.BuyingPriceBaseQuantity.CreateZero();
      return storageStatistic;
    }
  }
}
