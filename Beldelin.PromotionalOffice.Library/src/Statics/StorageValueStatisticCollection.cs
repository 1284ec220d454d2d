/*
 * Merges rows from up to four stock value queries into one item per LacsId. Each AddFromSearch
 * call reads one query's rows and adds each row's quantity to the bucket named by the query type.
 * Calling it once per type on the same collection fills all four buckets of each item.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class StorageValueStatisticCollection : List<StorageValueStatisticItem>
  {
    internal enum QueryTypeEnum
    { 
      StorageWithoutBetterment,
      StorageWithBetterment,
      InOpenBettermentOrders,
      InPackingListsFromBettermentOrders
    }

    internal void AddFromSearch( Csla.Data.SafeDataReader dr, QueryTypeEnum queryType )
    {
      while( dr.Read() )
      {
        Int64 LacsId = dr.GetInt64( 0 );
        var item = GetItem( LacsId );

        // Columns 4 and 5 give the row quantity. It is read before the item is created, so a new
        // item can take its zeros from it.
        var qty = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 4, 5 );

        if( item == null )
        {
          item = StorageValueStatisticItem.Create( dr );
          
          // All four buckets start at zero, so any query type's sum on this item starts from zero.
          item.InitQuantities( qty );

          this.Add(item);
        }

        switch( queryType )
        {
          case QueryTypeEnum.StorageWithoutBetterment:
            item.StorageQuantityWithoutBetterment = Common.Quantity.SaveSum( item.StorageQuantityWithoutBetterment, qty );
            break;
          case QueryTypeEnum.StorageWithBetterment:
            item.StorageQuantityWithBetterment = Common.Quantity.SaveSum( item.StorageQuantityWithBetterment, qty );
            break;
          case QueryTypeEnum.InOpenBettermentOrders:
            item.QuantityInOpenBettermentOrders = Common.Quantity.SaveSum( item.QuantityInOpenBettermentOrders, qty );
            break;
          case QueryTypeEnum.InPackingListsFromBettermentOrders:
            item.QuantityOnPackingListsForBettermentOrders = Common.Quantity.SaveSum( item.QuantityOnPackingListsForBettermentOrders, qty );
            break;
          default:
            break;
        }

      }
    }

    /// <summary>
    /// Linear scan that returns the first item with the id, or null so the caller creates one.
    /// </summary>
    private StorageValueStatisticItem GetItem( long lacsId )
    {
      foreach( var item in this )
      {
        if( item.LacsId == lacsId )
          return item;
      }

      return null;
    }
  }
}
