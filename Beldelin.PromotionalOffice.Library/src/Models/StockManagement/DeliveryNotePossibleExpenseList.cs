/*
 * Collects delivery-note expense candidates created empty through the child data portal. `CanAdd`
 * becomes true once any item has `AddNow` set, and is false for an empty list.
 */
using System;
using System.Linq;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  [Serializable]
  public class DeliveryNotePossibleExpenseList : DisposableBusinessListBase<DeliveryNotePossibleExpenseList, DeliveryNotePossibleExpenseItem>, IPossibleExpenseSelection
  {
    #region Factory Methods

    public static DeliveryNotePossibleExpenseList CreateNew()
    {
      return DataPortal.CreateChild<DeliveryNotePossibleExpenseList>();
    }
    #endregion

    #region Business Methods
    public bool CanAdd
    {
      get { return this.Any(x => x.AddNow); }
    }
    #endregion
  }
}
