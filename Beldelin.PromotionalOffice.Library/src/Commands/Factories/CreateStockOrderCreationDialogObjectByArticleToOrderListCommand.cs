/*
 * Turns a list of articles to order into stock order dialog objects. Each item marked to be
 * ordered contributes its future rotation entries. Each entry is routed to an order for its
 * supplier and storage location, either a shared one when merging or a new one otherwise. The
 * entry's needed quantity is added to the matching article color/size. All orders are then rounded
 * to minimum and base purchase quantities, and the factory method checks rules on each result
 * after the data portal returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	[Serializable]
	internal class CreateStockOrderCreationDialogObjectByArticleToOrderListCommand : POCommandBase<CreateStockOrderCreationDialogObjectByArticleToOrderListCommand>
	{

		#region business methods

		/// <summary>
		/// Items whose `ShouldBeOrderd` is false are skipped entirely.
		/// </summary>
		private readonly ArticleToOrderList _articleToOrderList;
		private readonly bool _mergeOrders;

		private List<StockOrderCreationDialogObject> _result;

		private CreateStockOrderCreationDialogObjectByArticleToOrderListCommand(ArticleToOrderList articleToOrderList, bool mergeOrders)
		{
			_articleToOrderList = articleToOrderList;
			_mergeOrders = mergeOrders;
		}

		protected override void DataPortal_Execute()
		{
			_result = new List<StockOrderCreationDialogObject>();

			foreach (var articleToOrder in _articleToOrderList)
			{
				//Noting to do here, value will be ignored
			    if (!articleToOrder.ShouldBeOrderd) continue;

                foreach (var articleToOrderForFutureRotationItem in articleToOrder.MyArticleToOrderForFutureRotationList)
                {
                    var orderAddedTo = GetOrCreateStockOrderDialogObject(articleToOrderForFutureRotationItem.SupplierId, articleToOrderForFutureRotationItem.StorageLocationId);

                    StockOrderCreationDialogArticleItem articleAddedTo;
                    // Reuses the article already in the order, so several entries for the same
                    // article accumulate quantities instead of adding a duplicate.
                    if (orderAddedTo.Articles.Contains(articleToOrderForFutureRotationItem.ArticleId))
                    {
                        articleAddedTo = orderAddedTo.Articles.GetItem(articleToOrderForFutureRotationItem.ArticleId);
                    }
                    else
                    {
                        articleAddedTo = orderAddedTo.AddArticle(articleToOrderForFutureRotationItem.ArticleId);
                    }

                    var colorSizeAddedTo = articleAddedTo.ColorSizes.GetItem(articleToOrderForFutureRotationItem.LinkArticleColorSizeId);
                    // Quantities are summed. For example, entries of 5 and 3 for the same
                    // color/size in one order give 8.
                    colorSizeAddedTo.QuantityToOrder += articleToOrderForFutureRotationItem.NeededQuantity;
                }
            }

            // Adjustment runs only after all entries are added, so minimum and base quantities
            // apply to the merged totals.
            foreach (StockOrderCreationDialogObject stockOrderCreationDialogObject in _result)
            {
                stockOrderCreationDialogObject.UpdateQuantitiesToMatchMinimumAndBasePurchaseOrderQuantities();
            }
        }


        /// <summary>
        /// With `_mergeOrders` false, every future rotation entry gets its own new order. With it
        /// true, the loop does not stop early, so if several orders match supplier and storage
        /// location, the last one in the list is used. New orders are appended to `_result`, which
        /// must already be initialized.
        /// </summary>
        private StockOrderCreationDialogObject GetOrCreateStockOrderDialogObject(long supplierId, int storageLocationId)
		{
			StockOrderCreationDialogObject orderAddedTo = null;
			if (_mergeOrders)
			{
				foreach (StockOrderCreationDialogObject dialogObject in _result)
				{
					if (dialogObject.StorageLocationId == storageLocationId && dialogObject.SupplierId == supplierId)
					{
						orderAddedTo = dialogObject;
					}
				}
			}
			if (orderAddedTo == null)
			{
                //Use CreateStockOrderDialogObject otherwise the information of the logged in user is missing
                orderAddedTo = OrderFactory.CreateStockOrderDialogObject(supplierId);
				orderAddedTo.StorageLocationId = storageLocationId;
				_result.Add(orderAddedTo);
			}
			return orderAddedTo;
		}

		#endregion

		#region factory methods

		public static List<StockOrderCreationDialogObject> Execute(ArticleToOrderList articleToOrderList, bool mergeOrders)
		{

			CreateStockOrderCreationDialogObjectByArticleToOrderListCommand cmd = new CreateStockOrderCreationDialogObjectByArticleToOrderListCommand(articleToOrderList, mergeOrders);
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex)
				{
					throw ex.BusinessException;
				}
			}
			else
			{
				cmd.DataPortal_Execute();
			}

			foreach (StockOrderCreationDialogObject stockOrderCreationDialogObject in cmd._result)
			{
				// Rules are checked on the caller's copy after the data portal round trip, so
				// broken rules are visible to the dialog.
				stockOrderCreationDialogObject.CheckRules();
			}

			return cmd._result;
		}
		#endregion
	}
}
