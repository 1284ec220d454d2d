/*
 * Holds a packing list's expense items, either created empty or filled from a data reader.
 * `CanAdd` becomes true once any item has `AddNow` set, and is false for an empty list.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;


namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  [Serializable]
  public class PackingListExpenseList : DisposableBusinessListBase<PackingListExpenseList, PackingListExpenseItem>, IPossibleExpenseSelection
  {
    #region Factory Methods

    public static PackingListExpenseList CreateNew()
    {
      return DataPortal.CreateChild<PackingListExpenseList>();
    }
    #endregion

    #region Factory Methods
    /// <summary>
    /// An instance method, so the caller needs an existing list. It returns a new list built by the
    /// data portal, not the instance it is called on.
    /// </summary>
    public PackingListExpenseList GetList(SafeDataReader dr)
    {
      return DataPortal.FetchChild<PackingListExpenseList>(dr);
    }

    private void Child_Fetch(SafeDataReader dr)
    {
      // Each `Read` advances to the next row before the item reads it, so the reader must be
      // positioned before the first row. Every remaining row becomes one item.
      while (dr.Read())
        Add(PackingListExpenseItem.Fetch(dr));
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
