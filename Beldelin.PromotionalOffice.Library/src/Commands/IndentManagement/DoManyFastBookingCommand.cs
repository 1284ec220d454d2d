/*
 * Runs fast booking for a list of indent search rows one at a time and returns one result per row,
 * in input order. Each row is checked with IndentFactory.CheckFastBookingPossible. Rows that pass
 * are booked through IndentFactory.DoFastBooking and receive copies of the created ids. Rows that
 * fail keep only the check's outcome and message. Execute uses the same client/server dispatch as
 * the single fast booking command.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement {
	[Serializable]
	internal class DoManyFastBookingCommand : CommandBase<DoManyFastBookingCommand> {
		private readonly List<IndentSearchResultItem> _indentSearchResultItems;
		private readonly bool _withInvoice;

		private List<DoManyFastBookingResult> _result;

		private DoManyFastBookingCommand(List<IndentSearchResultItem> indentSearchResultItems, bool withInvoice) {
			_indentSearchResultItems = indentSearchResultItems;
			_withInvoice = withInvoice;
		}

		protected override void DataPortal_Execute() {
			_result = new List<DoManyFastBookingResult>();

			foreach (var searchItem in _indentSearchResultItems) {
				var bookingResult = new DoManyFastBookingResult();

				// The result is added before the check, so rows that cannot be booked still
				// appear, with Possible false and the check's message.
				_result.Add(bookingResult);
				bookingResult.IndentId = searchItem.IndentId;
				bookingResult.IndentNumberFull = searchItem.IndentNumberFull;

				var check = IndentFactory.CheckFastBookingPossible(searchItem.IndentId);

				bookingResult.Possible = check.Possible;
				bookingResult.Message = check.Result;

				if (check.Possible) {
					// An exception here ends the loop and reaches the caller, and no result list
					// is returned.
					var fastBookingResult = IndentFactory.DoFastBooking(searchItem.IndentId, _withInvoice);

					bookingResult.PackingListId = fastBookingResult.PackingListId;
					bookingResult.LieferscheinId = fastBookingResult.LieferscheinId;
					bookingResult.InvoiceId = fastBookingResult.InvoiceId;
					bookingResult.IndentId = fastBookingResult.IndentId;
					bookingResult.InvoiceNumber = fastBookingResult.InvoiceNumber;
					bookingResult.NumberRangeId = fastBookingResult.NumberRangeId;
				}
			}
		}

		public static List<DoManyFastBookingResult> Execute(List<IndentSearchResultItem> indentSearchResultItems, bool withInvoice) {
			var cmd = new DoManyFastBookingCommand(indentSearchResultItems, withInvoice);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client) {
				try {
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex) {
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
	/// Extends the single booking fields with the row's display number and the outcome of the
	/// check.
	/// </summary>
	[Serializable]
	public class DoManyFastBookingResult : DoFastBookingResult {

		public string IndentNumberFull { get; set; }

		public bool Possible { get; set; }

		public string Message { get; set; }

	}

}
