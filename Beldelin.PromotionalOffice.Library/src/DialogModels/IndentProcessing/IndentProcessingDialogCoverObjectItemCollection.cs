/*
 * Groups dialog items into cover items keyed by post target id and type, dispatch target id and
 * type, and processing type. The first item with a given key becomes the cover item's main item,
 * later ones go into its item list, and the positions of every item are gathered on the cover
 * item. ApplyChangesFromMainToList later copies the main item's order settings onto the collected
 * items.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
	[Serializable]
	public class IndentProcessingDialogCoverObjectItemCollection : BusinessBindingListBase<IndentProcessingDialogCoverObjectItemCollection, IndentProcessingDialogCoverObjectItem>
	{
		public void Add(IndentProcessingDialogObjectItem indentProcessingDialogObjectItem)
		{
			IndentProcessingDialogCoverObjectItem temporaryItem = null;
			// The loop does not stop at a match, so if several cover items share the key, the last
			// one is used.
			foreach (IndentProcessingDialogCoverObjectItem item in this)
			{
				if (indentProcessingDialogObjectItem.PostTargetId == item.PostTargetId && indentProcessingDialogObjectItem.PostTargetType == item.PostTargetType
					&& indentProcessingDialogObjectItem.DispatchTargetId == item.DispatchTargetId && indentProcessingDialogObjectItem.DispatchTargetType == item.DispatchTargetType
					&& indentProcessingDialogObjectItem.ProcessingType == item.ProcessingType)
				{
					temporaryItem = item;
				}
			}

			if (temporaryItem == null)
			{
				// The ids, types, names, grouping text and production-supplier flag come from the
				// first item with this key; later items with the same key do not change them.
				temporaryItem = new IndentProcessingDialogCoverObjectItem();
				temporaryItem.PostTargetId = indentProcessingDialogObjectItem.PostTargetId;
				temporaryItem.PostTargetType = indentProcessingDialogObjectItem.PostTargetType;
				temporaryItem.PostTargetName = indentProcessingDialogObjectItem.PostTargetName;

				temporaryItem.DispatchTargetId = indentProcessingDialogObjectItem.DispatchTargetId;
				temporaryItem.DispatchTargetType = indentProcessingDialogObjectItem.DispatchTargetType;
				temporaryItem.DispatchTargetName = indentProcessingDialogObjectItem.DispatchTargetName;

				temporaryItem.ProcessingType = indentProcessingDialogObjectItem.ProcessingType;
				temporaryItem.GroupingText = indentProcessingDialogObjectItem.GroupingText;

				temporaryItem.SupplierIsProductionSupplier = indentProcessingDialogObjectItem.SupplierIsProductionSupplier;
				// This call goes to the base Add for cover items, not to this overload.
				Add(temporaryItem);

			}

			// Example: items A, B and C, where A and C share a key, give two cover items; the
			// first has main A, item list [C] and the positions of both A and C.
			if (temporaryItem.MainIndentProcessingDialogObjectItem == null)
			{
				temporaryItem.MainIndentProcessingDialogObjectItem = indentProcessingDialogObjectItem;
			}
			else
			{
				temporaryItem.IndentProcessingDialogObjectItemList.Add(indentProcessingDialogObjectItem);
			}

			foreach (IndentProcessingDialogObjectPosition position in indentProcessingDialogObjectItem.Positions)
			{
				temporaryItem.IndentProcessingDialogObjectPositionList.Add(position);
			}
		}

		public void ApplyChangesFromMainToList()
		{
			foreach (IndentProcessingDialogCoverObjectItem item in this)
			{
				if (item.IndentProcessingDialogObjectItemList.Count != 0)
				{
					foreach (IndentProcessingDialogObjectItem subitem in item.IndentProcessingDialogObjectItemList)
					{
						CopyDataFromTo(item.MainIndentProcessingDialogObjectItem, subitem);
					}
				}
			}
		}

		/// <summary>
		/// Overwrites the target's dates, dispatch type, delivery term, texts and both addresses
		/// with the source's values; payment modes are cleared and then refilled from the source,
		/// so they end up matching the source rather than being merged.
		/// </summary>
		private static void CopyDataFromTo(IndentProcessingDialogObjectItem sourceItem, IndentProcessingDialogObjectItem targetItem)
		{
			targetItem.SupplierDate = sourceItem.SupplierDate;
			targetItem.WishDeliveryDate = sourceItem.WishDeliveryDate;

			targetItem.OrderPaymentModes.Clear();
			targetItem.DispatchTypeId = sourceItem.DispatchTypeId;
			targetItem.DeliveryTermId = sourceItem.DeliveryTermId;

			targetItem.HeaderText = sourceItem.HeaderText;
			targetItem.FooterText = sourceItem.FooterText;
			targetItem.InternOrderNotice = sourceItem.InternOrderNotice;

			targetItem.Address.DispatchAddress.SetContent(sourceItem.Address.DispatchAddress);
			targetItem.Address.PostAddress.SetContent(sourceItem.Address.PostAddress);

			foreach (Models.StockManagement.OrderPaymentMode mode in sourceItem.OrderPaymentModes)
			{
				targetItem.OrderPaymentModes.Add(mode);
			}
		}
	}
}
