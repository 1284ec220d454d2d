/*
 * Keeps the child items of a relay dialog from sharing a quantity. Whenever a child's FutureAmount
 * changes, the list rescans all children and updates their QuantityAllreadyIn flags. The item's
 * dependency rule then turns a set flag into a validation error on FutureAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models;
using Csla.Core;
using Csla;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog
{
	[Serializable]
	public class FutureRelayDialogRelayList : DisposableBusinessListBase<FutureRelayDialogRelayList, FutureRelayDialogRelayItem>
	{
		public FutureRelayDialogRelayList()
		{
			MarkAsChild();
		}

		internal static FutureRelayDialogRelayList GetNewList()
		{
			return new FutureRelayDialogRelayList();
		}

		protected override void OnChildChanged(ChildChangedEventArgs e)
		{
			base.OnChildChanged(e);
			// Only FutureAmount changes start the scan. Setting QuantityAllreadyIn below raises a
			// change under its own name, so it does not re-enter this branch.
			if (e.PropertyChangedArgs.PropertyName == "FutureAmount")
			{
				var collectedFutureAmounts = new List<long>();
				var currentAmounts = new List<long>();
				var doubles = new List<long>();
				foreach (FutureRelayDialogRelayItem current in this)
				{
					// Items with a positive RelayId count as already stored, so their
					// CurrentAmount values are taken. New items hold negative ids from
					// CreateUniqueId and are skipped here.
					if (current.RelayId > 0 && !collectedFutureAmounts.Contains(current.CurrentAmount))
					{
						collectedFutureAmounts.Add(current.CurrentAmount);
					}
					// A FutureAmount seen a second time lands in doubles; for example, amounts 50,
					// 50 and 80 give doubles = {50}.
					if (!currentAmounts.Contains(current.FutureAmount))
					{
						currentAmounts.Add(current.FutureAmount);
					}
					else if (!doubles.Contains(current.FutureAmount))
					{
						doubles.Add(current.FutureAmount);
					}

				}
				
				// Only the item that raised the change is flagged; the others are cleared once their
				// quantity is no longer taken or doubled.
				var currentChild = e.ChildObject as FutureRelayDialogRelayItem;

				foreach (FutureRelayDialogRelayItem other in this)
				{
					if (other != currentChild && !collectedFutureAmounts.Contains(other.FutureAmount) && !doubles.Contains(other.FutureAmount))
					{
						other.QuantityAllreadyIn = false;
					}
				}

				// The changed item is flagged when its amount is taken or doubled. Other items are
				// only ever cleared above, never set true here.
				if (currentChild != null)
				{
					if (collectedFutureAmounts.Contains(currentChild.FutureAmount) || doubles.Contains(currentChild.FutureAmount))
					{
						currentChild.QuantityAllreadyIn = true;
					}
					else
					{
						currentChild.QuantityAllreadyIn = false;
					}
				}
			}

		}
	}
}
