/*
 * Builds invoices from a list of Lieferschein IDs and, optionally, from extra indent IDs, packing
 * them into as few invoices as the combination rules allow. The static Execute methods create the
 * command and either send it through the CSLA data portal on the client or run DataPortal_Execute
 * in place on the server. DataPortal_Execute walks each Lieferschein, picks or creates a matching
 * invoice, then adds expense candidates once per indent, production-article groups and ordinary
 * positions. Extra indents add only expense candidates. Each invoice is then finished (expense tax
 * percent, payment modes, due date, prices, root ids), and empty ones are dropped. The working
 * list _createdInvoices is shared by all helpers and returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Common.RightsManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	/// <summary>
	/// Serializable because the CSLA data portal moves the whole command between client and server,
	/// so the input lists go out and _createdInvoices comes back inside the returned instance.
	/// </summary>
	[Serializable]
	internal class CreateInvoiceCommand :CommandBase<CreateInvoiceCommand>
	{
		/// <summary>
		/// I = IDs von Lieferscheinen
		/// O = Invoices
		/// </summary>
		private readonly List<long> _lieferscheinIds;

		 /// <summary>
		 /// Result list, null until DataPortal_Execute runs and recreated at its start;
		 /// GetOrCreateInvoice searches it to decide whether a Lieferschein or indent joins an
		 /// existing invoice.
		 /// </summary>
		 private List<Invoice> _createdInvoices;

		/// <summary>
		/// Starts as an empty list so the one-argument constructor leaves the indent-only phase of
		/// DataPortal_Execute with nothing to do.
		/// </summary>
		private readonly List<long> _indentIds = new List<long>();
		
		//enthält für generate invoice ps
		//erstellung pro auftrag, lieferschein ist ein zusatz
		private CreateInvoiceCommand(List<long> lieferscheinIds)
		{
			// Stored as passed in; DataPortal_Execute iterates it, so it must not be null.
			_lieferscheinIds = lieferscheinIds;
		}

		//enthält für generate invoice ps
		private CreateInvoiceCommand(List<long> lieferscheinIds,List<long> indentIds)
		{
			_indentIds = indentIds;
			_lieferscheinIds = lieferscheinIds;
		}

		/// <summary>
		/// Runs in three phases: Lieferscheine in the given order, then indents from _indentIds,
		/// then finishing and pruning of every invoice. An exception in any phase leaves the caller
		/// with no invoices at all.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			_createdInvoices = new List<Invoice>();
			// Indent IDs whose expense positions have already been offered; keeps a second
			// Lieferschein of the same indent from adding the expenses twice and makes the
			// indent-only phase skip these indents.
			var indentsDone = new List<long>();

			foreach (var lieferscheinId in _lieferscheinIds)
			{
				var lieferschein = Lieferschein.GetByPrimaryIdOnServer(lieferscheinId);

				// Delivery notes that are canceled, already invoiced or not sent to the customer are
				// skipped without error.
				if (lieferschein.IsCanceled || lieferschein.InvoiceId != 0 ||
				    lieferschein.DispatchPrimaryReferenceType != PrimaryReferenceType.Customer)
				{
					continue;
				}

				var indent = Indent.GetByPrimaryIdOnServer(lieferschein.IndentId);

				// The Lieferschein ID is recorded on the invoice before the customer check below,
				// but a mismatch throws out of the whole command anyway.
				var invoice = GetOrCreateInvoice(indent, lieferschein);
				invoice.LieferscheinIdsList.Add(lieferschein.PrimaryId);
				// Used together with the dispatch country and the invoice's post address in
				// AddPosition to decide whether sales tax applies.
				var storageLocationCountryId = StorageLocation.GetStorageLocationCountry(indent.StorageLocationId);

				// CanCombine compares number range and invoice address but not the customer, so
				// this check stops two customers from sharing one invoice; the exception aborts
				// the entire run.
				if (invoice.CustomerId != indent.CustomerId)
				{
					throw new NotSupportedException("CustomersNotEqual");
				}

				//NumberRangeId does not need to be checked, because this will be done in GetOrCreateInvoice

				invoice.IndentNumbers.Add(indent.PrimaryId, indent.IndentNumberFull, indent.DateInsert,
				                          indent.CustomerText);

				// Without the company right, production articles are never detected, and all
				// positions go through the ordinary loop below.
				var hasProductionArticle = false;
				if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.CanUseProductionArticle))
				{
					foreach (IndentPosition indentPosition in indent.IndentPositions)
					{
						if (indentPosition.IsProductionArticle)
						{
							hasProductionArticle = true;
							break;
						}
					}
				}

				//could been a lieferschein with already added indent, in this case expense position must not be add a second time
				if (!indentsDone.Contains(indent.IndentId))
				{
					foreach (IndentPosition indentPosition in indent.IndentPositions)
					{
						if (indentPosition.IsExpense)
						{
							// An expense is held back only when the indent has a production
							// article and the expense belongs to one;
							// AddProductionArticleAndBelongsToArticles handles those. With
							// hasProductionArticle false, every expense is offered.
							if (!hasProductionArticle || !indentPosition.BelongsToProductionArticle)
							{
								AddExpensePositionToInvoice(invoice, indentPosition, indent.IndentId);
							}
						}
					}
					indentsDone.Add(indent.IndentId);
				}

				//must be set before adding legal to invoice, so legals can belong to production article
				var belongsToAdded = new List<long>();
				// Collects each production article's PrimaryId; the Lieferschein loop below skips
				// positions whose RootId is in this list because they were already added with
				// their production article.
				if (hasProductionArticle)
				{
					foreach (IndentPosition indentPosition in indent.IndentPositions)
					{
						if (indentPosition.IsProductionArticle)
						{
							belongsToAdded.Add(indentPosition.PrimaryId);
							AddProductionArticleAndBelongsToArticles(invoice, indent, indentPosition, lieferschein, storageLocationCountryId);
						}
					}
				}

				// Each Lieferschein position becomes one invoice position, with the quantity taken
				// from the Lieferschein and not from the indent.
				foreach (var lieferscheinPosition in lieferschein.LieferscheinPositions)
				{
					var indentPosition = indent.IndentPositions.GetIndentPosition(lieferscheinPosition.IndentPositionId);

					//could be null, if indent position had been deleted
					if (indentPosition == null)
					{
						continue;
					}

					// => will be done in AddProductionArticleAndBelongsToArticles
					if (indentPosition.IsProductionArticle)
					{
						continue;
					}

					// RootId marks a position as part of a production-article group; only groups
					// added above are skipped, so parts of groups that were not added still go in
					// as ordinary positions.
					if (indentPosition.RootId != null)
					{
						if (belongsToAdded.Contains(indentPosition.RootId.Value))
						{
							continue;
						}
					}

					// SaleTaxIsActiv is first derived from the invoice post address, the dispatch
					// country and the storage country; the tax-free check below can override it.
					var invoicePosition = AddPosition(invoice, indentPosition, lieferscheinPosition, lieferschein.Address.DispatchAddress.CountryId, storageLocationCountryId);
					
					invoicePosition.IndentId = lieferschein.IndentId;
					invoicePosition.JobReference = indent.JobReference;
					invoicePosition.DeliveryNotice = indent.DeliveryNotice;
					invoicePosition.ContactNotice = indent.ContactNotice;
					invoicePosition.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;

					// A tax-free flag on either the Lieferschein or the indent wins over the
					// computed tax state for this position.
					if (lieferschein.SaleTaxFree || indent.SaleTaxFree)
					{
						invoicePosition.SaleTaxFree = true;
						invoicePosition.SaleTaxIsActiv = false;
					}
					
				}
			}

			// Indents passed without a Lieferschein only contribute expense candidates, and every
			// expense is offered here regardless of production articles.
			foreach (var indentId in _indentIds)
			{
				if (indentsDone.Contains(indentId))
				{
					continue;
				}
				var indent = Indent.GetByPrimaryIdOnServer(indentId);
				// This overload joins an invoice only if that invoice already lists the indent;
				// otherwise a new invoice is started for it.
				var invoice = GetOrCreateInvoice(indent);
				invoice.IndentNumbers.Add(indent.PrimaryId, indent.IndentNumberFull, indent.DateInsert,
				                          indent.CustomerText);

				foreach (IndentPosition indentPosition in indent.IndentPositions)
				{
					if (indentPosition.IsExpense)
					{
						AddExpensePositionToInvoice(invoice, indentPosition, indent.IndentId);
					}
				}
			}

			// Finishing runs only after all positions and expense candidates are in place, because
			// each step below reads the complete invoice.
			foreach (var createdInvoice in _createdInvoices)
			{
				foreach (var invoiceCostAssignItem in createdInvoice.PossibleInvoiceExpenses)
				{
					foreach (var invoicePosition in createdInvoice.InvoicePositions)
					{
						// Each expense candidate takes the SalePercent of an invoice position with
						// the same SaleTaxId; if several match, the last one wins, and with no
						// match the copied value stays.
						if (invoicePosition.SaleTaxId == invoiceCostAssignItem.CostPosition.SaleTaxId)
						{
							invoiceCostAssignItem.CostPosition.SalePercent = invoicePosition.SalePercent;
						}
					}
				}
				createdInvoice.PossibleInvoicePaymentModeIndents.CreateSelectionLists();
				// When CreateSelectionLists leaves no payment mode that is missing from some
				// indent, the common modes go straight onto the invoice and the candidate lists
				// are cleared; otherwise they stay for the user to choose from.
				if (createdInvoice.PossibleInvoicePaymentModeIndents.PaymentModesNotInAllIndents.Count == 0)
				{
					createdInvoice.InvoicePaymentModes.AddRange(
						createdInvoice.PossibleInvoicePaymentModeIndents.PaymentModesInAllIndents);
					createdInvoice.PossibleInvoicePaymentModeIndents.ClearAll();
				}

				createdInvoice.CalculatePaymentDueDate();
				createdInvoice.CheckValidationRules();
				createdInvoice.CalculateSellingPrice();
				createdInvoice.CalculateBuyingPrice();
				createdInvoice.CreateRootIds();
			}

			//remove empty invoice, because all quantities are already calculated
			var toRemove = new List<Invoice>();
			foreach (var createdInvoice in _createdInvoices)
			{
				// An invoice is dropped only when it has neither positions nor expense candidates,
				// for example when every Lieferschein position pointed to a deleted indent
				// position and all expenses were already fully calculated.
				if (createdInvoice.InvoicePositions.Count == 0 && createdInvoice.PossibleInvoiceExpenses.Count == 0)
				{
					toRemove.Add(createdInvoice);
				}
			}
			foreach (var toRemoveInvoice in toRemove)
			{
				_createdInvoices.Remove(toRemoveInvoice);
			}

			if (_createdInvoices.Count == 0)
			{
				// Also reached when both ID lists are empty or every Lieferschein was skipped; the
				// message key is the only result the caller gets.
				throw new NotSupportedException("NothingToCalculate");
			}
		}

		//enthält für generate invoice ps
		/// <summary>
		/// Can always combine, because this is used, if no lieferschein is passed in.
		/// This will generate invoice only from an indent.
		/// Gutschrift generation will always use passing in lieferscheine => default from customer
		/// </summary>
		private Invoice GetOrCreateInvoice(Indent indent)
		{
			// Matches only by indent ID, ignoring number range and address. When an invoice is
			// reused, the indent's payment modes are still offered, which AddPossiblePaymentModes
			// turns into a no-op if they are already present.
			foreach (var invoice in _createdInvoices)
			{
				foreach (var indentNumberItem in invoice.IndentNumbers)
				{
					if (indentNumberItem.IndentId == indent.IndentId)
					{
						AddPossiblePaymentModes(invoice, indent);
						return invoice;
					}
				}
			}

			var newInvoice = Invoice.NewInvoice();
			CopyIndentData(newInvoice, indent);
			_createdInvoices.Add(newInvoice);
			return newInvoice;
		}

		/// <summary>
		/// Returns the first invoice in _createdInvoices that CanCombine accepts, so the order in
		/// which Lieferscheine were processed decides which invoice a later one joins.
		/// </summary>
		private Invoice GetOrCreateInvoice(Indent indent, Lieferschein lieferschein)
		{
			foreach (var invoice in _createdInvoices)
			{
				if (CanCombine(invoice, indent, lieferschein))
				{
					AddPossiblePaymentModes(invoice, indent);
					return invoice;
				}
			}

			var newInvoice = Invoice.NewInvoice();
			CopyIndentData(newInvoice, indent);
			_createdInvoices.Add(newInvoice);
			return newInvoice;
		}

		/// <summary>
		/// Returns true right away when the invoice already lists this Lieferschein's indent under
		/// the same number range. Otherwise the number range must match, and the indent's invoice
		/// address must compare equal to the invoice's post address.
		/// </summary>
		private bool CanCombine(Invoice createdInvoice, Indent indent, Lieferschein lieferschein)
		{
			//Vorlage auftrag bestimmt nummern folge
			foreach (var indentNumberItem in createdInvoice.IndentNumbers)
			{
				if (indentNumberItem.IndentId == lieferschein.IndentId &&
				    indent.NumberRangeId == createdInvoice.NumberRangeId)
				{
					return true;
				}
			}
			// Reached when the indent is not yet on the invoice, or is on it under a different
			// number range; either way, different ranges never share an invoice.
			if (indent.NumberRangeId != createdInvoice.NumberRangeId)
			{
				return false;
			}

			// CompareData records each difference into this list; any single entry, however minor,
			// prevents combining.
			var changedDataItems = new BindingList<ChangedDataItem>();
			indent.TenderIndentAddress.InvoiceAddress.CompareData(createdInvoice.Address.PostAddress, changedDataItems,
			                                                      string.Empty);
			//if changed data is something important (tax etc), has to be decided later
			if (changedDataItems.Count == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adds a production article from the Lieferschein together with its child positions
		/// (RootId equal to the article's IndentPositionId). It then links every invoice position
		/// to its parent via a map from indent-position ID to invoice PrimaryId. Nothing is added
		/// when the Lieferschein has no position for the article.
		/// </summary>
		private static void AddProductionArticleAndBelongsToArticles(Invoice invoice, Indent indent,
			IndentPosition basePosition, Lieferschein lieferschein, int storageLocationCountryId)
		{
			var basePositionLieferschein =
				lieferschein.LieferscheinPositions.GetItemByIndentPositionId(basePosition.IndentPositionId);
			if (basePositionLieferschein == null)
			{
				//will be generated when creating full invoice, this will be next indent / lieferschein that is combined
				//only set, if stock management is useable, else always 0 (so always printet)
				return;
			}
			var baseInvocePosition = AddPosition(invoice, basePosition, basePositionLieferschein,
			                         lieferschein.Address.DispatchAddress.CountryId, storageLocationCountryId);
			baseInvocePosition.IndentId = lieferschein.IndentId;
			baseInvocePosition.JobReference = indent.JobReference;
			baseInvocePosition.DeliveryNotice = indent.DeliveryNotice;
			baseInvocePosition.ContactNotice = indent.ContactNotice;
			baseInvocePosition.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;

			// Seeded with the production article itself; AddPosition set its IndentPositionId from
			// the indent position's PrimaryId. Each added child is recorded too, so the final loop
			// can resolve BelongsToPosition references.
			var rootIdToPrimaryIdDict = new Dictionary<long, long>();
			rootIdToPrimaryIdDict.Add(baseInvocePosition.IndentPositionId, baseInvocePosition.PrimaryId);

			foreach (IndentPosition childIndentPosition in indent.IndentPositions)
			{
				if (childIndentPosition.RootId == basePosition.IndentPositionId && childIndentPosition.RootId != null)
				{
					//have to use manually added expenses 
					if (childIndentPosition.IsExpense)
					{
						var childLieferschein =
							lieferschein.LieferscheinPositions.GetItemByIndentPositionId(
							                                                             childIndentPosition.IndentPositionId);
						if (childLieferschein == null)
						{
							// no lieferschein, so position has not been used at all
							if (childIndentPosition.BelongsToQuantityType ==
							    QuantityTypeEnum.Unique)
							{
								// For Unique children, the quantity already invoiced is fetched
								// from the server. Example: indent quantity 10 with 10 invoiced
								// gives 0, so the position is skipped; with 4 invoiced it is added
								// with 10 - 4 = 6.
								var command = new InvoicePositionGetCalculatedQuantityByIndentPositionIdCommand(
								                                                                                childIndentPosition.PrimaryId);
								command.ExecuteOnServer();
								//if quantity is completly used, do not show in list
								if (command.Result != null)
								{
									if ((childIndentPosition.Quantity - command.Result).Amount <= 0)
									{
										continue;
									}
								}

								//check if this root id position has already been added to invoice (maybe calculating from same indent)
								bool foundExistingAdded = false;
								// Prevents the same child expense from being added twice when
								// several Lieferscheine of one indent land on the same invoice.
								foreach (InvoicePosition invoicePosition in invoice.InvoicePositions)
								{
									if (invoicePosition.IndentPositionId == childIndentPosition.IndentPositionId)
									{
										foundExistingAdded = true;
										break;
									}
								}
								if (foundExistingAdded)
								{
									continue;
								}

								//adding the indent position to the invoice, and adjusting the quantity to only unused quantity
								var childInvoicePosition = AddPosition(invoice, childIndentPosition);
								childInvoicePosition.IndentId = indent.IndentId;
								childInvoicePosition.Quantity = Quantity.SaveSub(childInvoicePosition.Quantity,
								                                                 command.Result);
								childInvoicePosition.JobReference = indent.JobReference;
								childInvoicePosition.DeliveryNotice = indent.DeliveryNotice;
								childInvoicePosition.ContactNotice = indent.ContactNotice;
								childInvoicePosition.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;
								rootIdToPrimaryIdDict.Add(childInvoicePosition.IndentPositionId, childInvoicePosition.PrimaryId);

							}
							else
							{
								var childInvoicePosition = AddPosition(invoice, childIndentPosition);
								childInvoicePosition.IndentId = indent.IndentId;
								// For other quantity types, the child's quantity is derived from
								// the production article's delivered quantity, so it scales with
								// what was actually shipped.
								childInvoicePosition.Quantity =
									POPositionBase<IndentPosition>.GetChildQuantityForParentQuantity(childIndentPosition,
									                                                  baseInvocePosition.Quantity);
								childInvoicePosition.JobReference = indent.JobReference;
								childInvoicePosition.DeliveryNotice = indent.DeliveryNotice;
								childInvoicePosition.ContactNotice = indent.ContactNotice;
								childInvoicePosition.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;
								rootIdToPrimaryIdDict.Add(childInvoicePosition.IndentPositionId, childInvoicePosition.PrimaryId);
							}

						}
						else
						{
							var invoicePosition = AddPosition(invoice, childIndentPosition, childLieferschein,
							                                 lieferschein.Address.DispatchAddress.CountryId,
							                                 storageLocationCountryId);
							invoicePosition.IndentId = lieferschein.IndentId;
							invoicePosition.JobReference = indent.JobReference;
							invoicePosition.DeliveryNotice = indent.DeliveryNotice;
							invoicePosition.ContactNotice = indent.ContactNotice;
							invoicePosition.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;
							rootIdToPrimaryIdDict.Add(invoicePosition.IndentPositionId, invoicePosition.PrimaryId);
						}
					}
					else
					{
						// Non-expense children are invoiced only when the Lieferschein contains
						// them.
						var childLieferschein =
							lieferschein.LieferscheinPositions.GetItemByIndentPositionId(
							                                                             childIndentPosition.IndentPositionId);
						if (childLieferschein == null)
						{
							continue;
						}
						var invoicePosition = AddPosition(invoice, childIndentPosition, childLieferschein,
						                                 lieferschein.Address.DispatchAddress.CountryId,
						                                 storageLocationCountryId);
						invoicePosition.IndentId = lieferschein.IndentId;
						invoicePosition.JobReference = indent.JobReference;
						invoicePosition.DeliveryNotice = indent.DeliveryNotice;
						invoicePosition.ContactNotice = indent.ContactNotice;
						invoicePosition.IndentAdministrativeUserId = indent.IndentAdministrativeUserId;
						rootIdToPrimaryIdDict.Add(invoicePosition.IndentPositionId, invoicePosition.PrimaryId);
					}
				}
			}

			// Scans all positions on the invoice, including ones added earlier, and fills
			// BelongsToPosition only where it is still 0 and a parent indent position is set.
			foreach (var invoicePosition in invoice.InvoicePositions)
			{
				if (invoicePosition.BelongsToIndentPostionId != 0 && invoicePosition.BelongsToPosition == 0)
				{
					invoicePosition.BelongsToPosition =
						rootIdToPrimaryIdDict[invoicePosition.BelongsToIndentPostionId];
				}
			}
		}

		/// <summary>
		/// Creates an invoice position from an indent position plus its Lieferschein position.
		/// Content, sub-articles and betterments come from the indent. Quantity and SalePercent
		/// come from the Lieferschein. The tax state of the position itself comes from
		/// PriceCalculator, while that of its sub-articles and betterments comes from the
		/// Lieferschein position.
		/// </summary>
		private static InvoicePosition AddPosition(Invoice invoice, IndentPosition indentPosition,
			LieferscheinPosition lieferscheinPosition,
			int deliveryCountryId, int storageCountryId)
		{
			var invoicePosition = invoice.InvoicePositions.AddNew();
			invoicePosition.CopyContent(indentPosition, invoicePosition);
			invoicePosition.IndentPositionId = indentPosition.PrimaryId;
			invoicePosition.LieferscheinPositionId = lieferscheinPosition.PrimaryId;
			// Count already includes the new item, so numbering starts at 1: the first position
			// gets 1, the third gets 3.
			invoicePosition.SortNumber = invoice.InvoicePositions.Count;
			invoicePosition.SaleTaxIsActiv = PriceCalculator.HadToCalculateSaleTax(invoice.Address.PostAddress.SalesTax,
			                                                                       deliveryCountryId, storageCountryId);
			invoicePosition.BelongsToIndentPostionId = indentPosition.BelongsToPosition;
			invoicePosition.AutoAddWithUseProductSupplier = indentPosition.AutoAddWithUseProductSupplier;
			invoicePosition.SalePercent = lieferscheinPosition.SalePercent;

			foreach (var subArticle in indentPosition.IndentSubArticles)
			{
				var invoiceSubArticle = invoicePosition.InvoiceSubArticles.AddNew();
				invoiceSubArticle.CopyContent(subArticle, invoiceSubArticle);
				invoiceSubArticle.SaleTaxIsActiv = lieferscheinPosition.SaleTaxIsActiv;
			}

			foreach (var betterment in indentPosition.IndentBetterments)
			{
				var invoiceBetterment = invoicePosition.InvoiceBetterments.AddNew();
				invoiceBetterment.CopyContent(betterment, invoiceBetterment);
				invoiceBetterment.SaleTaxIsActiv = lieferscheinPosition.SaleTaxIsActiv;
			}
			// Assigned after CopyContent so the invoice carries the delivered quantity.
			invoicePosition.Quantity = lieferscheinPosition.Quantity;
			return invoicePosition;
		}

		/// <summary>
		/// Indent-only variant: tax state and quantity come from the indent position, no
		/// LieferscheinPositionId is set, and no sub-articles or betterments are copied. Callers
		/// adjust Quantity afterwards.
		/// </summary>
		private static InvoicePosition AddPosition(Invoice invoice, IndentPosition indentPosition)
		{
			var invoicePosition = invoice.InvoicePositions.AddNew();
			invoicePosition.CopyContent(indentPosition, invoicePosition);
			invoicePosition.IndentPositionId = indentPosition.PrimaryId;
			invoicePosition.SortNumber = invoice.InvoicePositions.Count;
			invoicePosition.SaleTaxIsActiv = indentPosition.SaleTaxIsActiv;
			invoicePosition.BelongsToIndentPostionId = indentPosition.BelongsToPosition;
			invoicePosition.AutoAddWithUseProductSupplier = indentPosition.AutoAddWithUseProductSupplier;
			invoicePosition.Quantity = indentPosition.Quantity;
			return invoicePosition;
		}

		/// <summary>
		/// Offers an expense as a candidate in PossibleInvoiceExpenses, not as a real position. The
		/// already-calculated amount is the larger of the server's invoiced quantity and
		/// ExpenseQuantityUsed. Example: indent 5, invoiced 2, used 3 gives already 3 and now 2.
		/// With 5 already, nothing is added.
		/// </summary>
		private static void AddExpensePositionToInvoice(Invoice result, IndentPosition indentPosition, long indentId)
		{
			var command = new InvoicePositionGetCalculatedQuantityByIndentPositionIdCommand(indentPosition.PrimaryId);
			command.ExecuteOnServer();
			Quantity alreadyCalculated;
			if (command.Result != null)
			{
				if (indentPosition.ExpenseQuantityUsed == null || command.Result > indentPosition.ExpenseQuantityUsed)
				{
					alreadyCalculated = command.Result;
				}
				else
				{
					alreadyCalculated = indentPosition.ExpenseQuantityUsed;
				}
			}
			else
			{
				alreadyCalculated = indentPosition.ExpenseQuantityUsed;
			}

			Quantity quantityNowToCalculate = Quantity.SaveSub(indentPosition.Quantity, alreadyCalculated);
			if (quantityNowToCalculate.Amount <= 0)
			{
				return;
			}

			// The candidate's unit follows the remaining quantity. SortNumber is the current
			// position count, so the candidate sorts after the positions added so far.
			var costInvoicePosition = InvoiceCostAssignItem.CreateNew(quantityNowToCalculate.Unit);
			result.PossibleInvoiceExpenses.Add(costInvoicePosition);
			costInvoicePosition.CostPosition.CopyContent(indentPosition, costInvoicePosition.CostPosition);
			costInvoicePosition.CostPosition.IndentId = indentId;
			costInvoicePosition.CostPosition.IndentPositionId = indentPosition.PrimaryId;
			costInvoicePosition.CostPosition.SortNumber = result.InvoicePositions.Count;
			costInvoicePosition.CostPosition.SaleTaxIsActiv = indentPosition.SaleTaxIsActiv;
			costInvoicePosition.CostPosition.AutoAddWithUseProductSupplier = indentPosition.AutoAddWithUseProductSupplier;
			costInvoicePosition.CostPosition.BelongsToPosition = indentPosition.BelongsToPosition;
			costInvoicePosition.CostPosition.Quantity = quantityNowToCalculate;
			costInvoicePosition.AlreadyCalculatedQuantity = alreadyCalculated;
			costInvoicePosition.IndentQuantity = indentPosition.Quantity;
			costInvoicePosition.QuantityNowToCalculate = quantityNowToCalculate;
		}

		/// <summary>
		/// Fills a new invoice header from the indent. The indent's invoice address becomes the
		/// post address, which CanCombine later compares against and AddPosition uses for the tax
		/// decision. Alternate debtor data come from the customer record, and the indent's payment
		/// modes are offered.
		/// </summary>
		private void CopyIndentData(Invoice invoice, Indent indent)
		{
			invoice.CopyContent(indent, invoice);
			invoice.Address.PostAddress.SetContent(indent.TenderIndentAddress.InvoiceAddress);
			invoice.DispatchSalesTax = indent.TenderIndentAddress.InvoiceAddress.SalesTax;
			var customer = Customer.GetCustomer(indent.CustomerId);
			invoice.AlternatePaymentDebitorNumber = customer.AlternatePaymentDebitorNumber;
			invoice.AlternatePaymentDebitorSalesTaxNumber = customer.AlternatePaymentDebitorSalesTaxNumber;

			AddPossiblePaymentModes(invoice, indent);
		}

		/// <summary>
		/// Registers each indent at most once per invoice, wrapping every indent payment mode as an
		/// invoice payment mode candidate for CreateSelectionLists to evaluate later.
		/// </summary>
		private static void AddPossiblePaymentModes(Invoice invoice, Indent indent)
		{
			if (invoice.PossibleInvoicePaymentModeIndents.ContainsIndent(indent.IndentId))
			{
				return;
			}
			var possibleIndent = invoice.PossibleInvoicePaymentModeIndents.AddIndent(indent);

			foreach (IndentPaymentMode paymentMode in indent.IndentPaymentModes)
			{
				possibleIndent.InvoicePaymentModes.Add(
					AssignedPaymentMode<InvoicePaymentMode>.CreateNewObject(paymentMode));
			}
		}

		/// <summary>
		/// On the client, the command travels through the data portal, which returns a new
		/// instance, hence the reassignment before reading _createdInvoices. DataPortalException is
		/// unwrapped so callers see the business exception, such as the NothingToCalculate
		/// NotSupportedException. On the server, the command runs in place.
		/// </summary>
		public static List<Invoice> Execute(List<long> lieferscheinIds)
		{
			var result = new CreateInvoiceCommand(lieferscheinIds);
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					result = DataPortal.Execute<CreateInvoiceCommand>(result);
				}
				catch (DataPortalException ex)
				{
					throw ex.BusinessException;
				}
			}
			else
			{
				result.DataPortal_Execute();
			}
			return result._createdInvoices;
		}
		
		//wird verwendet bei  > generate invoice PS 
		public static List<Invoice> Execute(List<long> lieferscheinIds,List<long> indentIds)
		{
			var result = new CreateInvoiceCommand(lieferscheinIds,indentIds);
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					result = DataPortal.Execute<CreateInvoiceCommand>(result);
				}
				catch (DataPortalException ex)
				{
					throw ex.BusinessException;
				}
			}
			else
			{
				result.DataPortal_Execute();
			}
			return result._createdInvoices;
		}
	}
}
