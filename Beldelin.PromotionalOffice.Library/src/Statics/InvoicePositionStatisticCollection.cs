/*
 * Turns the rows of an invoice position search into InvoicePositionStatisticItem objects, and
 * holds the CSLA object that carries the search filter. CreateFromSearch walks the reader and
 * hands each row to InvoicePositionStatisticItem.Create, which reads columns by fixed ordinal, so
 * the query's select list must keep that order. The nested InvoicePositionStatisticParameter
 * defaults to the current calendar month and flags both dates when FromDate lies after TillDate.
 * Items store only raw row values and compute their totals each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.XmlSchemas;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class InvoicePositionStatisticCollection : List<InvoicePositionStatisticItem>
  {
    /// <summary>
    /// Reads until the reader's current result set is exhausted, so a search with no rows gives an
    /// empty collection rather than null. Any later result sets are left unread.
    /// </summary>
    public static InvoicePositionStatisticCollection CreateFromSearch( Csla.Data.SafeDataReader dr )
    {
      InvoicePositionStatisticCollection coll = new InvoicePositionStatisticCollection();
      while( dr.Read() )
      {

        coll.Add( InvoicePositionStatisticItem.Create( dr ) );
      }
      return coll;
    }


    /// <summary>
    /// Filter for the invoice position statistic: a date range checked by rules, plus four nullable
    /// ids.
    /// </summary>
    [Serializable]
    public class InvoicePositionStatisticParameter : BusinessBase<InvoicePositionStatisticParameter>
    {
      private static readonly PropertyInfo<DateTime> FromDateProperty = RegisterProperty<DateTime>( p => p.FromDate );
      private static readonly PropertyInfo<DateTime> TillDateProperty = RegisterProperty<DateTime>( p => p.TillDate );
      private static readonly PropertyInfo<Int64?> CustomerSignIdProperty = RegisterProperty<Int64?>( p => p.CustomerSignId );
      private static readonly PropertyInfo<Int64?> SecondarySignIdProperty = RegisterProperty<Int64?>( p => p.SecondarySignId );
      private static readonly PropertyInfo<Int32?> IndentCategorieIdProperty = RegisterProperty<Int32?>( p => p.IndentCategorieId );
      private static readonly PropertyInfo<Int64?> ArticleGroupIdProperty = RegisterProperty<Int64?>( p => p.ArticleGroupId );

      public DateTime FromDate
      {
        get
        {
          return GetProperty<DateTime>( FromDateProperty );
        }
        set
        {
          SetProperty<DateTime>( FromDateProperty, value );
        }
      }

      public DateTime TillDate
      {
        get
        {
          return GetProperty<DateTime>( TillDateProperty );
        }
        set
        {
          SetProperty<DateTime>( TillDateProperty, value );
        }
      }

      public Int64? CustomerSignId
      {
        get
        {
          return GetProperty<Int64?>( CustomerSignIdProperty );
        }
        set
        {
          SetProperty<Int64?>( CustomerSignIdProperty, value );
        }
      }

      public Int64? SecondarySignId
      {
        get
        {
          return GetProperty<Int64?>( SecondarySignIdProperty );
        }
        set
        {
          SetProperty<Int64?>( SecondarySignIdProperty, value );
        }
      }

      public Int32? IndentCategorieId
      {
        get
        {
          return GetProperty<Int32?>( IndentCategorieIdProperty );
        }
        set
        {
          SetProperty<Int32?>( IndentCategorieIdProperty, value );
        }
      }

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
      /// Private, so instances come only through the Create factory and the data portal.
      /// </summary>
      private InvoicePositionStatisticParameter()
      { }

      protected override void AddBusinessRules()
      {
        base.AddBusinessRules();
        // Changing either date re-runs the rules on the other, so a range error shown on either field
        // clears as soon as the other date fixes the order.
        BusinessRules.AddRule( new Csla.Rules.CommonRules.Dependency( FromDateProperty, TillDateProperty ) );
        BusinessRules.AddRule( new Csla.Rules.CommonRules.Dependency( TillDateProperty, FromDateProperty ) );
        // One rule instance per date, so an inverted range puts the error on the date being
        // checked. Together with the Dependency rules above, both fields show it.
        BusinessRules.AddRule( new CheckDatesRule( FromDateProperty ) );
        BusinessRules.AddRule( new CheckDatesRule( TillDateProperty ) );
      }

      [RunLocal]
      protected override void DataPortal_Create()
      {
        base.DataPortal_Create();
        // BypassPropertyChecks sets the defaults without running the rules, so the date checks
        // don't fire while only one of the two dates is set.
        using( var h = this.BypassPropertyChecks )
        {
          FromDate = new DateTime( DateTime.Today.Year, DateTime.Today.Month, 1 );
          // The first of the current month plus one month minus one day is that month's last day,
          // for example day 30 in a 30-day month. The default range therefore covers the whole
          // current month.
          TillDate = new DateTime( DateTime.Today.Year, DateTime.Today.Month, 1 ).AddMonths( 1 ).AddDays( -1 );
        }
      }

      /// <summary>
      /// InputProperties names only the primary property, but Execute reads both dates straight
      /// from the target object.
      /// </summary>
      private class CheckDatesRule : Csla.Rules.BusinessRule
      {
        public CheckDatesRule( IPropertyInfo primaryProperty )
          : base( primaryProperty )
        {

          InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
        }

        protected override void Execute( Csla.Rules.RuleContext context )
        {
          InvoicePositionStatisticParameter obj = context.Target as InvoicePositionStatisticParameter;
          if( obj == null )
            return;

          // Equal dates pass, and only a FromDate strictly later than TillDate fails, for example
          // the 10th to the 5th.
          if( obj.FromDate > obj.TillDate )
          {

            // The message text is looked up by key through the translator service, not written
            // here.
            var translatorModul = DefaultBusinessRulesContext.Current.GetService<PromotionalOffice.Module.Translator.ITranslatorModule>();
            string text = translatorModul.GetLanguageString( "PleaseCheckDates" );
            context.AddErrorResult( PrimaryProperty, text );
          }
        }

      }

      /// <summary>
      /// Goes through the data portal, so DataPortal_Create fills in the default month range.
      /// </summary>
      public static InvoicePositionStatisticParameter Create()
      {
        return DataPortal.Create<InvoicePositionStatisticParameter>();
      }
    }
  }

  [Serializable]
  public class InvoicePositionStatisticItem
  {
    public decimal DiscountValue { get; set; }
    public Quantity BuyingPriceBaseQuantity { get; set; }
    public string PostCode { get; set; }
    public Int32 CountryId { get; set; }
    public Quantity Quantity { get; set;}
    /// <summary>
    /// Reads Amount from Quantity, so Quantity must be set first, as Create does.
    /// </summary>
    public decimal QuantityAmount
    {
      get
      {
        return Quantity.Amount;
      }
    }
    public string QuantityUnit
    {
      get
      {
        return Quantity.Unit.Name;
      }
    }
    public decimal SellingPricePosition { get; set; }
    public string SizeName { get; set; }
    public string ColorName { get; set; }
    public string CustomerNameAffex { get; set; }
    public string CustomerName { get; set; }
    public Int64 DebitorNumber { get; set; }
    public DateTime DateInsert { get; set; }
    public String IndentNumberSuffix { get; set; }
    public Int64 IndentNumber { get; set; }
    public String IndentNumberPrefix { get; set; }
    public Int64 InvoiceNumber { get; set; }
    public string IndentNumberFull
    {
      get
      {
        // Joins prefix, number and suffix with no separator. Prefix "A", number 123 and suffix
        // "-1" give "A123-1", and a null prefix or suffix formats as empty.
        return String.Format( "{0}{1}{2}", this.IndentNumberPrefix, this.IndentNumber, this.IndentNumberSuffix );
      }
    }
    public string ArticleName { get; set; }
    public string ArticleDescription { get; set; }
    public decimal SellingPricePositionTotalWithDiscount
    {
      get
      {
        // Scales the unit price by the ratio of Quantity to the selling base quantity, using
        // Quantity's division. A price of 10 with a quantity of 50 against a base of 10 gives 50.
        decimal value = SellingPricePosition * ( Quantity / SellingPriceBaseQuantity );
        // DiscountValue is a percentage: with 10, the 50 from above becomes 50 minus 5, that is
        // 45.
        value = value - ( value * DiscountValue / 100 );
        return value;
      }
    }
    public decimal BuyingPricePositionTotal
    {
      get
      {
        // Same scaling as the selling total, but against the buying base quantity and with no
        // discount.
        decimal value = BuyingPricePosition * ( Quantity / BuyingPriceBaseQuantity );
        return value;
      }
    }
    public String MyArticleNumber { get; set; }
    public String OrderNumber { get; set; }
    public String City { get; set; }
    public decimal BuyingPricePosition { get; set; }
    public Quantity SellingPriceBaseQuantity { get; set; }
    

    /// <summary>
    /// Ordinals must match the search query's select list. Each Quantity is built from two adjacent
    /// columns: 12/13, 16/17 and 23/24.
    /// </summary>
    internal static InvoicePositionStatisticItem Create( Csla.Data.SafeDataReader dr )
    {
      InvoicePositionStatisticItem item = new InvoicePositionStatisticItem
        {
          InvoiceNumber = dr.GetInt64( 0 ),
          IndentNumberPrefix = dr.GetString( 1 ),
          IndentNumber = dr.GetInt64( 2 ),
          IndentNumberSuffix = dr.GetString( 3 ),
          DateInsert = dr.GetDateTime( 4 ),
          DebitorNumber = dr.GetInt64( 5 ),
          CustomerName = dr.GetString( 6 ),
          CustomerNameAffex = dr.GetString( 7 ),
          ArticleName = dr.GetString( 8 ),
          ColorName = dr.GetString( 9 ),
          SizeName = dr.GetString( 10 ),
          SellingPricePosition = dr.GetDecimal( 11 ),
          Quantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 12, 13 ),
          CountryId = dr.GetInt32( 14 ),
          PostCode = dr.GetString( 15 ),
          BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 16, 17 ),
          DiscountValue = dr.GetDecimal( 18 ),
          OrderNumber = dr.GetString( 19 ),
          MyArticleNumber = dr.GetString( 20 ),
          City = dr.GetString( 21 ),
          BuyingPricePosition = dr.GetDecimal( 22 ),
          SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader( dr, 23, 24 ),
          ArticleDescription = dr.GetString( 25 )
        };
      return item;
    }
  }
  

}
