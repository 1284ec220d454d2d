/*
 * Builds a tree for one indent of every linked record that a cancellation would touch: indent
 * positions, orders, stock receipts, packing lists and delivery notes (Lieferschein), each held as
 * a CancelItem that points to its parent id. Execute runs the command through the CSLA data
 * portal, which calls CreateList. PrepareFetch first loads the indent's non-canceled orders,
 * packing lists and delivery notes into member lists; then each non-expense position and each of
 * its sub articles is passed to ParsePosition. ParseChilds dispatches each child by type to a
 * Parse method, and each of those methods adds children and calls ParseChilds again, so the tree
 * grows depth-first over the shared member state. Pairs of child and parent ids that need a later
 * binding are collected in the result's ItemsTobindList.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;
using Beldelin.PromotionalOffice.Library.SearchModels.Order;
using Beldelin.PromotionalOffice.Library.SearchModels.PackingList;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.Canceling
{
	/// <summary>
	/// Erstellt eine Liste alle verknüpften Elemente eines Bedarfs.
	/// </summary>
	/// <remarks>
	/// Ein Bedarf kann Eltern-Kind Beziehungen aufweisen, so dass die Response Liste Struktur Beziehungsgetreu ist.
	/// Ist das Recht '0 Canceling' deaktiviert, so wird versucht einen besten Response abzugeben,
	/// es kann möglich sein, aber alle Response Elemente werden zum Löschen vorgemerkt.
	/// Die Gesamt-Menge der Response Elemente entpricht jedoch nicht dem Bedarfsvolumen.
	/// </remarks>
	[Serializable]
	internal class CancelListCreateCommand : CommandBase<CancelListCreateCommand>
	{
		/// <summary>
		/// Indent whose linked records are collected; it is set once in the constructor.
		/// </summary>
		private readonly long indentId;

		#region "Calculating Properties"

		/// <summary>
		/// Tree being built; PrepareFetch replaces it on every run, and Execute returns it to the
		/// caller.
		/// </summary>
		private CancelList result;

		/// <summary>
		/// These lists cache the indent's non-canceled orders, packing lists and delivery notes,
		/// and all lookups during parsing search only them. A record missing from them, for example
		/// a canceled one, is therefore skipped wherever it is referenced.
		/// </summary>
		private readonly List<Order> myFullOrderList = new List<Order>();
		private readonly List<PackingList> myFullPackingList = new List<PackingList>();
		private readonly List<Lieferschein> myFullLieferscheinList = new List<Lieferschein>();
		/// <summary>
		/// Cache from StockReceiptId to StockReceiptCollectionId, filled by ParseStockReceipt. It
		/// lives for the whole run, so each stock receipt is queried at most once across all
		/// positions.
		/// </summary>
		private readonly Dictionary<long, long> stockReceiptCollectionIds = new Dictionary<long, long>();

		/// <summary>
		/// Packing lists already attached below a stock receipt while the current position is
		/// parsed; ParsePosition resets it per position and uses it to avoid listing those packing
		/// lists a second time.
		/// </summary>
		private List<long> usedPackingListIds = new List<long>();

		#endregion

		/// <summary>
		/// Private constructor; callers go through the static Execute.
		/// </summary>
		private CancelListCreateCommand(long indentId)
		{
			this.indentId = indentId;
		}

		/// <summary>
		/// Data portal entry point, reached either through DataPortal.Execute on the client or
		/// called directly by Execute on the server side.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			CreateList();
		}

		/// <summary>
		///   Gibt ein Bestellung anhand ihrer Primary Id aus der OrderFullListe.
		/// </summary>
		private Order GetOrderFromFullList(long orderId)
		{
			// Linear search over the loaded orders; returns null when the order is canceled or
			// does not belong to the indent.
			foreach (var order in myFullOrderList)
			{
				if (order.OrderId == orderId)
					return order;
			}
			return null;
		}

		/// <summary>
		///   Gibt ein Verpackungsliste anhand ihrer Primary Id aus der OrderFullListe.
		/// </summary>
		private PackingList GetPackingListFromFullList(long packinglistId)
		{
			// Same linear search over the loaded packing lists; null means not loaded.
			foreach (var packingList in myFullPackingList)
			{
				if (packingList.PrimaryId == packinglistId)
					return packingList;
			}
			return null;
		}

		/// <summary>
		///   Gibt ein Lieferschein anhand ihrer Primary Id aus der OrderFullListe.
		/// </summary>
		private Lieferschein GetLieferscheinFromFullList(long lieferscheinId)
		{
			// Same linear search over the loaded delivery notes; null means not loaded.
			foreach (var lieferschein in myFullLieferscheinList)
			{
				if (lieferschein.PrimaryId == lieferscheinId)
					return lieferschein;
			}
			return null;
		}

		/// <summary>
		///   Erzeugt die Liste mit allen verknüpften Elemenenten und Prüft ob eine Löschung möglich ist.
		/// </summary>
		private void CreateList()
		{
			// Must run first: it creates the result and fills the lists that every Parse method
			// searches.
			PrepareFetch();
			var currentIndent = Indent.GetByPrimaryId(indentId);

			result.IndentTimeStamp = currentIndent.Timestamp;

			using (var manager = Database.GetConnectionManager())
			{
				foreach (IndentPosition position in currentIndent.IndentPositions)
				{
					// Expense positions and their sub articles get no entries in the tree.
					if (position.IsExpense == false)
					{
						ParsePosition(result, position, manager);

						// Sub articles are parsed as separate top-level entries in the result and
						// are not nested under their parent position's item.
						foreach (IndentPosition childPosition in position.IndentSubArticles)
						{
							ParsePosition(result, childPosition, manager);
						}
					}
				}

				// After the whole tree is built, every element gets the cancel value true.
				result.SetAllElemtsToCancelValue(true);
			}
		}

		/// <summary>
		///   Bereite die Datenabrufflogik vor.
		/// </summary>
		private void PrepareFetch()
		{
			// Clearing here lets the same command instance run again without keeping records from
			// an earlier run.
			myFullLieferscheinList.Clear();
			myFullOrderList.Clear();
			myFullPackingList.Clear();
			usedPackingListIds.Clear();
			stockReceiptCollectionIds.Clear();
			result = CancelList.CreateList();
			result.IndentId = indentId;

			var orderSearchArg = OrderSearchArgument.CreateIndentRestricted(indentId, string.Empty);
			// The search is widened to include orders both at and not at production suppliers, so
			// both kinds end up in the order list.
			orderSearchArg.AdvancedSearchOption.ShowOrdersAtProductionSuppliers =
				ShowOrdersAtProductionSuppliersEnum.ShowOrdersAtAndNotAtProductionSuppliers;
			var orderSearch = OrderSearchResultList.Search(orderSearchArg);
			foreach (var item in orderSearch)
			{
				var order = Order.GetByPrimaryId(item.OrderId);
				// Each search hit is reloaded as a full business object, and canceled ones are
				// dropped; the packing list and delivery note loops below follow the same pattern.
				if (order.IsCanceled == false)
					myFullOrderList.Add(order);
			}

			var packingListSearch =
				PackingListSearchResultList.Search(
					PackingListSearchArgument.CreateIndentRestricted(indentId,
						string.Empty));
			foreach (var item in packingListSearch)
			{
				var packingList = PackingList.GetByPrimaryId(item.PackingListId);
				if (packingList.IsCanceled == false)
					myFullPackingList.Add(packingList);
			}
			var deliverNoteSearchArg = DeliveryNoteSearchArgument.CreateIndentRestricted(indentId,
				string.Empty);
			deliverNoteSearchArg.AdvancedSearchOption.ShowDeliveryNotesAtProductionSuppliers =
				ShowDeliveryNotesAtProductionSuppliersEnum.ShowDeliveryNotesAtAndNotAtProductionSuppliers;
			var deliveryNoteSearch = DeliveryNoteSearchResultList.Search(deliverNoteSearchArg);
			foreach (var item in deliveryNoteSearch)
			{
				var lieferschein = Lieferschein.GetByPrimaryId(item.PrimaryId);
				if (lieferschein.IsCanceled == false)
					myFullLieferscheinList.Add(lieferschein);
			}
		}

		private void ParsePosition(CancelList result, IndentPosition position, ConnectionManager<SqlConnection> manager)
		{

			// Fresh list per position, so a packing list used under another position can still be
			// matched here.
			usedPackingListIds = new List<long>();
			var item = CancelItem.Create();
			item.ItemType = PrimaryReferenceType.IndentPosition;
			item.ItemId = position.PrimaryId;
			item.Name = position.ArticleName;
			item.Target = position.SupplierName;
			item.HandleLacs = position.HandleLacs;
			item.Lacs = position.LinkArticleColorSizeId;
			item.IsDirectDispatch = position.DirectDispatch;
			item.Quantity = position.Quantity;
			result.Add(item);

			//Beginn Order Items
			foreach (Order order in myFullOrderList)
			{
				foreach (OrderPosition orderPosition in order.OrderPositions)
				{
					foreach (OrderPositionReservation reservation in orderPosition.OrderPositionReservations)
					{
						// An order is linked through a reservation that points at this indent
						// position; every matching reservation with an IndentManagerPositionDataId
						// adds its own Order child.
						if (reservation.IndentPositionId == position.IndentPositionId)
						{
							
								if (reservation.IndentManagerPositionDataId.HasValue)
								{
									var orderItem = CancelItem.Create();
									orderItem.ItemType = PrimaryReferenceType.Order;
									orderItem.ItemId = order.PrimaryId;
									orderItem.Name = orderPosition.ArticleName;
									orderItem.Quantity = orderPosition.OrderedAmount;
									orderItem.Target = order.Address.PostAddress.CompanyName;
									orderItem.HandleLacs = orderPosition.HandleLacs;
									orderItem.Lacs = orderPosition.LinkArticleColorSizeId;
									orderItem.ParentId = item.Id;
									orderItem.IsDirectDispatch = order.IsDirectDispatch;
									orderItem.TargetNumber = order.OrderNumber;

									// Orders flagged as stock orders stay in the tree but are
									// marked not cancelable.
									if (order.IsStockOrder)
										orderItem.Cancelable = false;

									item.Child.Add(orderItem);
								}
						}
					}
				}
			}

			// At this point the position's children are only Order items. This call must come
			// before the packing list positions are added below, because ParseChilds throws for
			// the PackingListPosition type. It also fills usedPackingListIds, which the next loop
			// reads.
			ParseChilds(item, position, manager);

			//Beginn PackingList Items
			var iptMange = IndentManagerPositionDataItem.GetByIndentPositionId(position.IndentPositionId);
			// Holds the last packing list position created, which the quantity check below may top
			// up.
			CancelItem child = null;
			foreach (var packingList in myFullPackingList)
			{
				// Packing lists already reached through a stock receipt are skipped here.
				if (usedPackingListIds.Contains(packingList.PrimaryId) == false)
				{
					foreach (PackingListPosition packingListPosition in packingList.PackingListPositions)
					{
						// Only packing list positions of this indent position with the same
						// article color size and a HandleLacs of zero are taken directly.
						if (packingListPosition.IndentPositionId == position.PrimaryId &&
							packingListPosition.LinkArticleColorSizeId == position.LinkArticleColorSizeId &&
							packingListPosition.HandleLacs == 0)
						{
							child = CancelItem.Create();
							child.ItemType = PrimaryReferenceType.PackingListPosition;
							child.ItemGuid = iptMange.IndentManagerPositionDataId;
							child.Name = packingListPosition.ArticleName;
							child.Quantity = packingListPosition.DeliveryQuantity;
							child.Target = packingList.StorageLocationNameBackup;
							child.HandleLacs = packingListPosition.HandleLacs;
							child.Lacs = packingListPosition.LinkArticleColorSizeId;
							child.ParentId = item.Id;
							child.TargetNumber = string.Empty;

							item.Child.Add(child);

							// Each matched packing list position gets a PackingList node beneath
							// it, which is expanded at once into delivery notes or orders.
							var listItem = CancelItem.Create();
							listItem.ItemType = PrimaryReferenceType.PackingList;
							listItem.ItemId = packingList.PrimaryId;
							listItem.Name = packingListPosition.ArticleName;
							listItem.Quantity = packingListPosition.DeliveryQuantity;
							listItem.Target = packingList.StorageLocationNameBackup;
							listItem.HandleLacs = packingListPosition.HandleLacs;
							listItem.Lacs = packingListPosition.LinkArticleColorSizeId;
							listItem.ParentId = child.Id;
							listItem.TargetNumber = packingList.PackingListNumber.ToString(CultureInfo.InvariantCulture);

							child.Child.Add(listItem);
							ParsePackingList(position, listItem, manager);
						}
					}
				}
			}
			//Ende PackingList Items

			//Prüfung ob noch nicht berücksichtigte Mengen im Vorgang sind.
			var quantity = iptMange.ArticleQuantityReservated - iptMange.CustomerQuantityDeliverable;
			// Delivery note or order items already subtracted, keyed by ItemId, so an item reached
			// through several packing lists is counted only once.
			var countedItemIds = new List<long>();
			// The zero is created from the same value type as quantity, so sums and comparisons
			// below stay in that type.
			var coveredQuantity = quantity.CreateZero();

			foreach (CancelItem orderCancelItem in item.Child)
			{
				if (orderCancelItem.ItemType == PrimaryReferenceType.Order)
				{
					foreach (CancelItem stockReceiptItem in orderCancelItem.Child)
					{
						// The quantities of stock receipts under orders add to the coverage, and
						// the delivered items below their packing lists take it away again. For
						// example, 50 received, then 30 put on a delivery note, leaves 20 covered.
						coveredQuantity += stockReceiptItem.Quantity;

						foreach (CancelItem packingListItem in stockReceiptItem.Child)
						{
							foreach (CancelItem deliveredItem in packingListItem.Child)
							{
								// The ItemId is read with .Value; every delivery note and order
								// item built in this class sets ItemId.
								if (countedItemIds.Contains(deliveredItem.ItemId.Value) == false)
								{
									coveredQuantity -= deliveredItem.Quantity;
									countedItemIds.Add(deliveredItem.ItemId.Value);
								}
							}
						}
					}
				}
			}

			// A gap remains when the reserved minus deliverable quantity exceeds the coverage. For
			// example, reserved 100 and deliverable 20 give 80; with 20 covered, the gap is 60.
			if (quantity > coveredQuantity)
			{
				//Wenn die Lieferlogik noch parallel im alten Bedarf steckt.
				//Also wenn keine PackingList Abgelegt worden bisher
				if (child == null)
				{
					// No packing list position was found, so a placeholder with no target takes
					// the whole gap, for example 60, and the method ends.
					child = CancelItem.Create();
					child.ItemType = PrimaryReferenceType.PackingListPosition;
					child.ItemGuid = iptMange.IndentManagerPositionDataId;
					child.Name = position.ArticleName;
					child.Target = string.Empty;
					child.HandleLacs = position.HandleLacs;
					child.Lacs = position.LinkArticleColorSizeId;
					child.ParentId = item.Id;
					child.TargetNumber = string.Empty;
					child.Quantity = quantity - coveredQuantity;

					item.Child.Add(child);
					return;
				}

				// Otherwise the gap is added to the last packing list position created in the loop
				// above.
				child.Quantity += quantity - coveredQuantity;
			}
		}

		private void ParseChilds(CancelItem positionItem, IndentPosition indentPosition, ConnectionManager<SqlConnection> manager)
		{
			// Dispatches each child to the parser for its type; each of these parsers ends by
			// calling this method again on its own item, which drives the recursion.
			foreach (CancelItem item in positionItem.Child)
			{
				switch (item.ItemType)
				{
					case PrimaryReferenceType.Order:
						ParseOrder(indentPosition, item, manager);
						break;
					case PrimaryReferenceType.StockReceipt:
						ParseStockReceipt(indentPosition, item, manager);
						break;
					case PrimaryReferenceType.PackingList:
						ParsePackingList(indentPosition, item, manager);
						break;
					case PrimaryReferenceType.Lieferschein:
						ParseLieferschein(indentPosition, item, manager);
						break;
					default:
						// Types without a parser here, such as PackingListPosition, raise an
						// exception, so those items must not be children when this runs.
						throw new NotImplementedException("Noch nicht Implementiert: " + item.ItemType);
				}
			}
		}

		private void ParseOrder(IndentPosition position, CancelItem orderItem, ConnectionManager<SqlConnection> manager)
		{
			// Several loaded orders cannot share the same id, so at most one order matches; the
			// method still calls ParseChilds even when none does.
			foreach (Order order in myFullOrderList)
			{
				if (order.PrimaryId == orderItem.ItemId)
				{
					var orderPosition = order.OrderPositions.GetItemByIndentPositionId(position.IndentPositionId);
					if (orderPosition != null)
					{
						//Sind Ware angeliefert worden?
						if (orderPosition.DeliveredAmount.Amount != 0)
						{
							// Stock receipts are only looked up when goods were delivered on the
							// order position; otherwise the order item keeps no stock receipt
							// children.
							List<StockReceipt> stockReceipts = null;
							// Without betterments, the stock receipts are found directly by order
							// id and the position's IndentManagerPositionDataId.
							if (orderPosition.OrderBetterments.Count == 0)
								stockReceipts = StockReceipt.GetByOrderIdIndentManagerPositionDataId(order.PrimaryId, position.IndentManagerPositionDataId);
							else
							{
								//Wenn eine Umvergabe stattgefunden hat dann gibt es keine Stockreceipts die auf direktem wege mit der OrderPositon und der IndentPosition gekoppelt sind
								//Dannm muss über die ordnerposition eine Reservierung gefunden werden die die gleiche IndentPosition Referenziert, 
								//Diese Liefer dann IndentManagerBettermentData
								OrderPositionReservation reservation = null;
								// The first reservation of this order position that points at the
								// indent position is taken.
								foreach (var item in orderPosition.OrderPositionReservations)
								{
									if(item.IndentPositionId == position.IndentPositionId)
									{
										reservation = item;
										break;
									}
								}

								// With no matching reservation, stockReceipts stays null and no
								// children are added.
								if(reservation != null)
									stockReceipts = StockReceipt.GetByOrderIdIndentManagerBettermentDataId(order.PrimaryId, reservation.IndentManagerBettermentDataId.Value);
							}

							if (stockReceipts != null)
							{
								foreach (var stockReceipt in stockReceipts)
								{
									// Canceled stock receipts and those with a different article
									// color size or HandleLacs than the order item are left out.
									if (stockReceipt.IsCanceled == false && stockReceipt.LinkArticleColorSizeId == orderItem.Lacs &&
										stockReceipt.HandleLacs == orderItem.HandleLacs)
									{
										var item = orderItem.Child.AddNew();
										item.ItemType = PrimaryReferenceType.StockReceipt;
										item.ItemId = stockReceipt.StockReceiptId;
										item.Name = stockReceipt.CopyArticleText1;
										item.Quantity = stockReceipt.Quantity;
										item.Target = stockReceipt.StorageLocationNameBackup;
										item.HandleLacs = stockReceipt.HandleLacs;
										item.Lacs = stockReceipt.LinkArticleColorSizeId;
										item.ParentId = orderItem.Id;
										item.TargetNumber = stockReceipt.StockReceiptId.ToString(CultureInfo.InvariantCulture);
									}
								}
							}
						}
					}
				}
			}
			ParseChilds(orderItem, position, manager);
		}

		private void ParseStockReceipt(IndentPosition indentPosition, CancelItem stockReceiptItem, ConnectionManager<SqlConnection> manager)
		{
			// Every loaded packing list position of this indent position with the stock receipt's
			// color size and HandleLacs is a candidate.
			foreach (PackingList packingList in myFullPackingList)
			{
				foreach (PackingListPosition position in packingList.PackingListPositions)
				{
					if (position.IndentPositionId == indentPosition.PrimaryId &&
						position.LinkArticleColorSizeId == stockReceiptItem.Lacs &&
						position.HandleLacs == stockReceiptItem.HandleLacs)
					{
						// Whether the candidate packing list actually consumed this stock receipt
						// is decided by one of the two checks below.
						var found = false;
						//Hier müssen die Packing Aktionen und Manuellprüft werden
						if (packingList.AutomaticalyDoneStockReceiptCollectionIds.Count == 0)
						{
							//Für die Alten Packings ohne Collectionen und erst recht für die Manuellen (]-> Prüfen  ob der gewählte DropBereich der Auslagelocation entspricht.
							var stockList = StockRotationList.GetList((int)PrimaryReferenceType.StockReceipt,
								stockReceiptItem.ItemId.Value);

							// A match holds when any stock rotation of the stock receipt has the
							// same storage location and area as any drop item of the position.
							foreach (StorageAreaPackingListPosition dropItem in position.StorageAreaPackingListPositions)
							{
								foreach (StockRotation stockItem in stockList)
								{
									if (stockItem.StorageLocationId == dropItem.StorageLocationId &&
										stockItem.StorageAreaId == dropItem.StorageAreaId)
										found = true;
								}
							}
						}
						else
						{
							long stockReceiptCollectionId;
							// For packing lists with automatic collections, the stock receipt's
							// collection id comes from the cache or from a single-row query that
							// fills the cache.
							if (stockReceiptCollectionIds.ContainsKey(stockReceiptItem.ItemId.Value))
								stockReceiptCollectionId = stockReceiptCollectionIds[stockReceiptItem.ItemId.Value];
							else
							{
								using (var command = manager.CreateCommand())
								{
									command.CommandType = System.Data.CommandType.Text;
									command.CommandText = @"SELECT [StockReceiptCollectionId] FROM [StockReceipt] WHERE [StockReceiptId] = @StockReceiptId";

									command.Parameters.AddWithValue("@StockReceiptId", stockReceiptItem.ItemId.Value);

									using (var reader = new Csla.Data.SafeDataReader(command.ExecuteReader()))
									{
										// The result of Read is not checked; the column is read
										// from the current row.
										reader.Read();
										stockReceiptCollectionId = reader.GetInt64(StockReceiptColumns.StockReceiptCollectionId.ToString());
										stockReceiptCollectionIds.Add(stockReceiptItem.ItemId.Value, stockReceiptCollectionId);
									}
								}
							}

							// The packing list took this stock receipt when its automatic
							// collection ids include the receipt's collection.
							if (packingList.AutomaticalyDoneStockReceiptCollectionIds.Contains(stockReceiptCollectionId))
							{
								found = true;
							}
						}

						if(found)
						{
							var item = stockReceiptItem.Child.AddNew();
							item.ItemType = PrimaryReferenceType.PackingList;
							item.ItemId = packingList.PrimaryId;
							item.Name = position.ArticleName;
							item.Quantity = position.DeliveryQuantity;
							item.Target = packingList.StorageLocationNameBackup;
							item.HandleLacs = position.HandleLacs;
							item.Lacs = position.LinkArticleColorSizeId;
							item.ParentId = stockReceiptItem.Id;
							item.TargetNumber = packingList.PackingListNumber.ToString(CultureInfo.InvariantCulture);

							//Nachbindung auf die Ursprungs Positionen (Physikalisch ist es ein Fake)
							//Wenn das Recht gilt, so müssen die löschbaren Elemente zuerst gefunden sein.
							if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.ZeroCanceling) == false)
							{
								// Without the ZeroCanceling right, the new packing list item is
								// recorded for binding to its stock receipt item.
								result.ItemsTobindList.Add(item.Id, stockReceiptItem.Id);
							}

							// Marks the packing list so that ParsePosition does not add it again
							// as a direct packing list position.
							usedPackingListIds.Add(packingList.PrimaryId);
						}
					}
				}
			}

			ParseChilds(stockReceiptItem, indentPosition, manager);
		}

		private void ParsePackingList(IndentPosition indentPosition, CancelItem packingListItem, ConnectionManager<SqlConnection> manager)
		{
			// Packing lists that are canceled or outside the indent are not found; the method then
			// adds nothing but still calls ParseChilds.
			var packingList = this.GetPackingListFromFullList(packingListItem.ItemId.Value);
			if (packingList != null)
			{
				// A packing list with a delivery note is expanded into that note; otherwise, if it
				// belongs to an order, it is expanded into the order's positions.
				if (packingList.LieferscheinId != 0)
				{
					Lieferschein lieferschein = this.GetLieferscheinFromFullList(packingList.LieferscheinId);

					if (lieferschein != null)
					{
						var lieferscheinPosition = lieferschein.LieferscheinPositions.GetItemByIndentPositionId(indentPosition.PrimaryId);
						if (lieferscheinPosition != null)
						{
							var item = CancelItem.Create();
							item.ItemType = PrimaryReferenceType.Lieferschein;
							item.ItemId = lieferschein.PrimaryId;
							item.Name = lieferscheinPosition.ArticleName;
							item.Quantity = lieferscheinPosition.Quantity;
							item.Target = lieferschein.Address.DispatchAddress.CompanyName;
							item.HandleLacs = lieferscheinPosition.HandleLacs;
							item.Lacs = lieferscheinPosition.LinkArticleColorSizeId;
							item.ParentId = packingListItem.Id;
							item.TargetNumber = lieferschein.LieferscheinNumberString;

							// Invoiced delivery notes stay in the tree but are marked not
							// cancelable.
							if(lieferschein.InvoiceId != 0)
							{
								item.Cancelable = false;
							}

							packingListItem.Child.Add(item);
							// The delivery note item is bound to its packing list when the packing
							// list has an order or when the ZeroCanceling right is not usable.
							if (packingList.OrderId != 0 || PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.ZeroCanceling) == false)
							{
								result.ItemsTobindList.Add(item.Id, packingListItem.Id);
							}
						}
					}
				}
				else if (packingList.OrderId != 0)
				{
					var order = GetOrderFromFullList(packingList.OrderId);
					if (order != null)
					{
						foreach (var orderPosition in order.OrderPositions)
						{
							// Only the first reservation of an order position is compared with the
							// indent position.
							if (orderPosition.OrderPositionReservations.Count > 0 &&
								orderPosition.OrderPositionReservations[0].IndentPositionId == indentPosition.PrimaryId)
							{
								var item = CancelItem.Create();
								item.ItemType = PrimaryReferenceType.Order;
								item.ItemId = order.PrimaryId;
								item.Name = orderPosition.ArticleName;
								item.Quantity = orderPosition.OrderedAmount;
								item.Target = order.Address.PostAddress.CompanyName;
								item.HandleLacs = orderPosition.HandleLacs;
								item.Lacs = orderPosition.LinkArticleColorSizeId;
								item.ParentId = packingListItem.Id;
								item.IsDirectDispatch = order.IsDirectDispatch;
								item.TargetNumber = order.OrderNumber;

								if (order.IsStockOrder)
									item.Cancelable = false;

								if (order.IsDirectDispatch)
								{
									packingListItem.IsDirectDispatch = true;
								}

								packingListItem.Child.Add(item);
								// Order items under a packing list are always recorded for
								// binding, whatever the rights.
								result.ItemsTobindList.Add(item.Id, packingListItem.Id);
							}
						}
					}
				}
			}
			ParseChilds(packingListItem, indentPosition, manager);
		}

		private void ParseLieferschein(IndentPosition indentPosition, CancelItem lieferscheinItem, ConnectionManager<SqlConnection> manager)
		{
			// The delivery note is matched by id, then its packing list, and only if that packing
			// list has an order are the order's positions added as children.
			foreach (Lieferschein lieferschein in myFullLieferscheinList)
			{
				if (lieferschein.PrimaryId == lieferscheinItem.ItemId)
				{
					foreach (PackingList packingList in myFullPackingList)
					{
						if (packingList.PrimaryId == lieferschein.PackingListId && packingList.OrderId != 0)
						{
							foreach (Order order in myFullOrderList)
							{
								if (order.PrimaryId == packingList.OrderId)
								{
									foreach (OrderPosition orderPosition in order.OrderPositions)
									{
										if (orderPosition.OrderPositionReservations.Count > 0 &&
											orderPosition.OrderPositionReservations[0].IndentPositionId == indentPosition.PrimaryId)
										{
											var item = lieferscheinItem.Child.AddNew();
											item.ItemType = PrimaryReferenceType.Order;
											item.ItemId = order.PrimaryId;
											item.Name = orderPosition.ArticleName;
											item.Quantity = orderPosition.OrderedAmount;
											item.Target = order.Address.PostAddress.CompanyName;
											item.HandleLacs = orderPosition.HandleLacs;
											item.Lacs = orderPosition.LinkArticleColorSizeId;
											item.ParentId = lieferscheinItem.Id;
											item.IsDirectDispatch = order.IsDirectDispatch;
											item.TargetNumber = order.OrderNumber;

											if (order.IsStockOrder)
												item.Cancelable = false;

											if (order.IsDirectDispatch)
											{
												lieferscheinItem.IsDirectDispatch = true;
											}
											result.ItemsTobindList.Add(item.Id, lieferscheinItem.Id);
										}
									}
								}
							}
							// Only the first packing list with this id and an order is used.
							break;
						}
					}
					// Ids are unique in the loaded list, so the search stops at the first matching
					// delivery note.
					break;
				}
			}
			// Order children added here are expanded again by ParseOrder through this call.
			ParseChilds(lieferscheinItem, indentPosition, manager);
		}

		public static CancelList Execute(long indentId)
		{
			CancelListCreateCommand command = new CancelListCreateCommand(indentId);
			// On the client, the command runs through the data portal; elsewhere it runs in
			// process.
			if ( ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client )
			{
				try
				{
					// The command returned by the portal is the one holding the result, so it
					// replaces the local instance.
					command = DataPortal.Execute(command);
				}
				catch ( DataPortalException ex )
				{
					// The business exception is unwrapped from the portal exception and rethrown,
					// so callers see the original error type.
					throw ex.BusinessException;
				}
			}
			else
			{
				// Server side: runs directly in this process, on the same instance.
				command.DataPortal_Execute();
			}
			//hier müssen die Command Property Events noch gebunden werden
			command.result.BindAllEvents();
			// Events are bound on both paths before the list is handed out.
			return command.result;
		}
	}
}
