/*
 * Performs a fast booking for one indent in a fixed order. It checks that fast booking is
 * possible, reserves all still-undelivered quantities, builds and saves a packing list with every
 * offered expense, creates a Lieferschein from that saved packing list and, when asked, creates
 * and saves an invoice. Each step needs data saved by the step before it. Ids and numbers of the
 * created records are collected in a DoFastBookingResult, which Execute returns after running the
 * command through the data portal or in-process.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement {
	[Serializable]
	internal class DoFastBookingCommand : CommandBase<DoFastBookingCommand> {
		private readonly long _indentId;
		private readonly bool _withInvoice;

		/// <summary>
		/// Filled during DataPortal_Execute; on the client it is read from the command instance
		/// that the data portal returns.
		/// </summary>
		private DoFastBookingResult _result;

		private DoFastBookingCommand(long indentId, bool withInvoice) {
			_indentId = indentId;
			_withInvoice = withInvoice;
		}

		protected override void DataPortal_Execute() {
			_result = new DoFastBookingResult();
			_result.IndentId = _indentId;

			var result = IndentFactory.CheckFastBookingPossible(_indentId);

			if (!result.Possible) {
				// Nothing is created when the check fails.
				throw new InvalidOperationException("IndentNotFastBookable");
			}

			//Create Indent-Reservation
			NewIndentReservationList reservations = IndentReservationFactory.CreateIndentReservationList(_indentId);

			foreach (var ir in reservations) {
				// Reserves everything not yet delivered. For example, a total of 100 with 30
				// delivered gives a new reservation of 70.
				ir.QuantityReservatedNew = ir.QuantityTotal - ir.QuantityDelivered;
			}

			IndentReservationFactory.SaveReservations(reservations);


			//Create Packing-list
			PackingList packingList = PackingListFactory.CreateFromIndent(_indentId);

			foreach (var packingListExpenseItem in packingList.PossiblePackingListExpenseList) {
				packingListExpenseItem.AddNow = true;
			}

			packingList.InsertExpensesFromPossibleExpensesList();

			foreach (var plp in packingList.PackingListPositions) {
				// For a position spread over two or more storage areas whose assignment is
				// invalid, all assignments are reset to zero and then refilled greedily in list
				// order. Each area takes the smaller of its free amount and what is still left to
				// remove, and the loop stops once nothing remains. For example, a removal of 10
				// over areas with 4 and 8 free assigns 4, then 6.
				if (plp.StorageAreaList.Count >= 2 && !plp.IsValid) {
					foreach (var sa in plp.StorageAreaList) {
						sa.AssignedValue = plp.RemovalQuantity.CreateZero();
					}
					Quantity quantityLeft = plp.RemovalQuantity;
					foreach (var sa in plp.StorageAreaList) {
						Quantity q = sa.AmountFreeToUse < quantityLeft ? sa.AmountFreeToUse : quantityLeft;
						sa.AssignedValue = q;
						sa.NewQuantity = q;
						quantityLeft = quantityLeft - q;
						if (quantityLeft == quantityLeft.CreateZero()) {
							break;
						}
					}
				}
			}

			// Save returns the saved object, which must replace the local reference so that its
			// PrimaryId can be used for the Lieferschein.
			packingList = packingList.Save();

			_result.PackingListId = packingList.PrimaryId;

			//Create Lieferschein
			Lieferschein lieferschein = Lieferschein.CreateFromPackingList(packingList.PrimaryId, null);

			lieferschein = lieferschein.Save();

			_result.LieferscheinId = lieferschein.PrimaryId;


			//Create Invoice
			if (_withInvoice) {
				var invoicePositionCollection = InvoiceFactory.ConvertIndentToInvoice(_indentId);
				// Only the first invoice produced by the conversion is used.
				var invoice = invoicePositionCollection[0];

				foreach (var expense in invoice.PossibleInvoiceExpenses) {
					expense.CalculateNow = true;
				}

				invoice.InsertExpensesFromPossibleExpensesList();

				invoice = invoice.Save();

				_result.InvoiceId = invoice.PrimaryId;
				_result.InvoiceNumber = invoice.InvoiceNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
				_result.NumberRangeId = invoice.NumberRangeId;
			}
		}

		public static DoFastBookingResult Execute(long indentId, bool withInvoice) {
			var cmd = new DoFastBookingCommand(indentId, withInvoice);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client) {
				try {
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex) {
					// The DataPortalException is unwrapped so callers see the business exception
					// thrown inside DataPortal_Execute.
					throw ex.BusinessException;
				}
			}
			else {
				cmd.DataPortal_Execute();
			}
			return cmd._result;
		}
	}


	/// <summary>
	/// Without an invoice, InvoiceId, InvoiceNumber and NumberRangeId keep their defaults of 0,
	/// null and Guid.Empty.
	/// </summary>
	[Serializable]
	public class DoFastBookingResult {
		public long PackingListId { get; set; }

		public long LieferscheinId { get; set; }

		public long InvoiceId { get; set; }

		public long IndentId { get; set; }

		public string InvoiceNumber { get; set; }

		public Guid NumberRangeId { get; set; }
	}
}
