/*
 * Holds monthly turnover figures for one reference type and pair of agent ids, with margins
 * computed on read from the selling and buying price.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using System.Linq.Expressions;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class TurnoverStatisticControlSubItem
  {
    public decimal SellingPrice { get; set; }

    public decimal BuyingPrice { get; set; }
    public PrimaryReferenceType TurnoverType { get; set; }
    public DateTime Date { get; set; }
    public Int64 CustomerAgentId { get; set; }
    public Int64 TurnoverAgentId { get; set; }

    public decimal Margin
    {
      get
      { return Calculation.GetMargin( SellingPrice, BuyingPrice); }
    }

    public decimal MarginPercent
    {
      get
      { return Calculation.GetMarginPercent( SellingPrice, BuyingPrice); }
    }

    public decimal MarginEuro
    {
      // The plain difference of the two prices: 120 selling and 100 buying give 20.
      get
      { return SellingPrice - BuyingPrice; }
    }

    public static TurnoverStatisticControlSubItem Create(Csla.Data.SafeDataReader dr)
    {
      // Year and month come from columns 0 and 1, and the day is always 1, so each item stands for
      // a whole month.
      return new TurnoverStatisticControlSubItem()
      {
        Date = new DateTime( dr.GetInt32( 0 ), dr.GetInt32( 1 ), 1 ),
        TurnoverType = (PrimaryReferenceType)dr.GetInt32( 2 ),
        BuyingPrice = dr.GetDecimal( 3 ),
        SellingPrice = dr.GetDecimal( 4 ),
        CustomerAgentId = dr.GetInt64( 5 ),
        TurnoverAgentId = dr.GetInt64( 6 )
      };
    }
  }
}
