/*
 * Builds a yearly stock movement table per article size and fills it in separate passes over
 * reader results. AddFromSearch adds one row per record with a zero start quantity.
 * UpdateStartQuantity and UpdateMonthQuantity then find rows by LinkArticleSizeId together with
 * the WithBetterments flag, so they only touch rows added earlier with the same flag. Rows for
 * both flag values can share one collection without overwriting each other. The nested
 * StorageStatisticParameter holds the filter: an optional article group and a year that defaults
 * to the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class StorageStatisticCollection : List<StorageStatisticItem>
  {
    /// <summary>
    /// Appends to whatever the collection already holds, so it can be called once per flag value.
    /// </summary>
    public void AddFromSearch( Csla.Data.SafeDataReader dr, bool withBetterments )
    {
      
      while( dr.Read() )
      {
        this.Add( StorageStatisticItem.Create( dr, withBetterments ) );
      }
        
    }


    /// <summary>
    /// Expects two result sets. The first sets the start quantity of each matching row, and the
    /// second is subtracted from it: 100 from the first set and 30 from the second leave 70. Rows
    /// with no record in the first set keep the zero from Create.
    /// </summary>
    public void UpdateStartQuantity( Csla.Data.SafeDataReader dr, bool withBetterments )
    {
      while( dr.Read() )
      {
        var linkarticleSizeId = dr.GetInt64( 0 );
        var quantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 1, 2 );

        var item = from i in this where i.LinkArticleSizeId == linkarticleSizeId && i.WithBetterments == withBetterments select i;

        foreach( var i in item )
        {
          i.StartQuantity = quantity;
        }
      }

      // Without this step the second loop would read nothing, because the first result set is
      // already exhausted.
      dr.NextResult();

      while( dr.Read() )
      {
        var linkarticleSizeId = dr.GetInt64( 0 );
        var quantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 1, 2 );
        var item = from i in this where i.LinkArticleSizeId == linkarticleSizeId && i.WithBetterments == withBetterments select i;

        foreach( var i in item )
        {
          i.StartQuantity = i.StartQuantity - quantity;
        }
      }
    }


    /// <summary>
    /// Column 3 holds a month number from 1 to 12. Each record replaces, rather than adds to, that
    /// month's quantity on every matching row, and any other month number is ignored.
    /// </summary>
    public void UpdateMonthQuantity( Csla.Data.SafeDataReader dr, bool withBetterments )
    {
      while( dr.Read() )
      {
        var linkarticleSizeId = dr.GetInt64( 0 );
        var quantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 1, 2 );
        var month = dr.GetInt32( 3 );

        var item = from i in this where i.LinkArticleSizeId == linkarticleSizeId && i.WithBetterments == withBetterments select i;

        foreach( var i in item )
        {
          switch( month )
          {
            case 1: i.January = quantity;
              break;
            case 2: i.February = quantity;
              break;
            case 3: i.March = quantity;
              break;
            case 4: i.April = quantity;
              break;
            case 5: i.May = quantity;
              break;
            case 6: i.June = quantity;
              break;
            case 7: i.July = quantity;
              break;
            case 8: i.August = quantity;
              break;
            case 9: i.September = quantity;
              break;
            case 10: i.October = quantity;
              break;
            case 11: i.November = quantity;
              break;
            case 12: i.December = quantity;
              break;
            default: break;
          }
        }
      }

    }


    [Serializable]
    public class StorageStatisticParameter : BusinessBase<StorageStatisticParameter>
    {
      private static readonly PropertyInfo<Int64?> ArticleGroupIdProperty = RegisterProperty<Int64?>( p => p.ArticleGroupId );
      /// <summary>
      /// The default year is read once, when the static field is initialized, not each time an
      /// instance is created.
      /// </summary>
      private static readonly PropertyInfo<int> YearProperty = RegisterProperty<int>( p => p.Year, "Year", DateTime.Today.Year );

      private StorageStatisticParameter()
      { }

      public Int64? ArticleGroupId
      {
        get
        {
          return GetProperty<Int64?>( ArticleGroupIdProperty );
        }
        set
        {
          SetProperty<Int64?>( ArticleGroupIdProperty, value );
        }
      }

      /// <summary>
      /// Exposed as Int64? over an Int32 field, and SetPropertyConvert converts the value on write.
      /// </summary>
      public Int64? Year
      {
        get
        {
          return GetProperty<Int32>( YearProperty );
        }
        set
        {
          SetPropertyConvert<Int32, Int64?>( YearProperty, value );
        }
      }

      [RunLocal]
      protected override void DataPortal_Create()
      {
        base.DataPortal_Create();
      }

      public static StorageStatisticParameter Create()
      {
        return DataPortal.Create<StorageStatisticParameter>();
      }
    }
  }
}
