/*
 * Holds the receipt lines of a StockReceiptCollection as a CSLA child list. New lines come from
 * StockReceipt.NewObject, and fetched lines are read one per reader row.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  [Serializable]
  public class StockReceiptList : BusinessBindingListBase<StockReceiptList, StockReceipt>
  {
    protected override object AddNewCore()
    {
      var newItem = StockReceipt.NewObject();
      Add(newItem);
      return newItem;
    }

    public long StockReceiptCollectionId
    {
      get
      {
        // Reads the parent's id at call time, so after the parent's insert it returns the
        // generated id.
        var parent = this.Parent as StockReceiptCollection;

        return parent.StockReceiptCollectionId;
      }
    }

		#region Database interaction

		private StockReceiptList() { }

		internal static StockReceiptList CreateNew()
		{
			return DataPortal.CreateChild<StockReceiptList>();
		}

		internal static StockReceiptList GetList(SafeDataReader dr)
		{
			return DataPortal.FetchChild<StockReceiptList>(dr);
		}

		private void Child_Fetch(SafeDataReader dr)
		{
			DataPortal_Fetch(dr);
		}

		private void DataPortal_Fetch(SafeDataReader dr)
		{
			// List change notifications are suspended while rows are added.
			RaiseListChangedEvents = false;

			while (dr.Read())
			{
				Add(StockReceipt.GetObject(dr));
			}

			RaiseListChangedEvents = true;
		}

		#endregion
  }
}
