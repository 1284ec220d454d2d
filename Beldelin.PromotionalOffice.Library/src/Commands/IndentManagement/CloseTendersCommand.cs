/*
 * Closes a set of tenders in one batch, setting each tender's closed flag, general status and
 * rejection reason, and can also complete their open scheduled events. The two static Execute
 * overloads build the command from either search rows or a single id. They send it through the
 * CSLA data portal when running on the client and call DataPortal_Execute directly otherwise.
 * DataPortal_Execute turns SQL errors into DataLayerException, and Execute wraps any failure in
 * ClosingTendersException built from its inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Devart.Data.SqlServer;
using Microsoft.Practices.ObjectBuilder2;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.SearchModels.Tender;
using ArgumentException = System.ArgumentException;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement {
	[Serializable]
	public class CloseTendersCommand : CommandBase<CloseTendersCommand> {
		/// <summary>
		/// Ids of the tenders to close; they are written directly into the IN list of both updates.
		/// </summary>
		private readonly List<long> _tenderIdList;
		private readonly long _tenderStateId;
		private readonly bool _closeEvents;
		private readonly long? _rejectionReasonId;
		private readonly string _rejectionReasonNotice;

		private CloseTendersCommand(List<long> tenderIdLIst, long tenderStateId, bool closeEvents, long? rejectionReasonId, string rejectionReasonNotice) {
			_tenderIdList = tenderIdLIst;
			_tenderStateId = tenderStateId;
			_closeEvents = closeEvents;
			_rejectionReasonId = rejectionReasonId;
			_rejectionReasonNotice = rejectionReasonNotice;
		}
		
		/// <summary>
		/// The attribute asks the data portal to run the call inside a TransactionScope, so the
		/// tender update and the event update commit or fail together. Only the SQL error message
		/// is carried into DataLayerException.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Execute() {
			try {
				ExecuteCommand();
			}
			catch (SqlException e) {
				throw new DataLayerException(e.Message);
			}
		}

		private void ExecuteCommand() {
			using (var connection = Database.GetConnectionManager()) {

				using (var cmdCloseTenders = connection.CreateCommand()) {
					cmdCloseTenders.CommandType = System.Data.CommandType.Text;
					cmdCloseTenders.CommandText = " " +
												  "\r\nUPDATE " +
												  "\r\n\t[Tender] " +
												  "\r\nSET " +
												  "\r\n\t[IsClosed] = 1, " +
												  "\r\n\t[TenderGeneralStatusId] = @TenderGeneralStatusId,"+
												  "\r\n\t[RejectionReasonId] = @RejectionReasonId,"+
												  "\r\n\t[RejectionReasonNotice] = @RejectionReasonNotice"+
												  "\r\nWHERE [Tender].[TenderId] IN (TenderIdReplaceList);";

					// The ids are joined with commas and replace the TenderIdReplaceList marker,
					// because an IN list cannot be bound as a single parameter. For example, [12,
					// 40, 7] becomes "12,40,7".
					var joinedValues = _tenderIdList.JoinStrings(",");

					cmdCloseTenders.CommandText = cmdCloseTenders.CommandText.Replace("TenderIdReplaceList", joinedValues);
					cmdCloseTenders.Parameters.Add("TenderGeneralStatusId", SqlType.BigInt).Value = _tenderStateId;
					// A missing rejection reason or notice is written as NULL, so any earlier
					// value is overwritten rather than kept.
					cmdCloseTenders.Parameters.Add("RejectionReasonId", SqlType.BigInt).Value = _rejectionReasonId ?? (object) DBNull.Value;
					cmdCloseTenders.Parameters.Add("RejectionReasonNotice", SqlType.VarChar, 255).Value = _rejectionReasonNotice ?? (object) DBNull.Value;

					cmdCloseTenders.ExecuteNonQuery();
					// The same command object is reused for the event update, so the parameters of
					// the first statement are removed first.
					cmdCloseTenders.Parameters.Clear();


					// Only events that have a due date and are still open are marked complete,
					// stamped with the server's current time; other events keep their state.
					if (_closeEvents) {
						cmdCloseTenders.CommandText = "UPDATE [TenderAssignedCustomEvent] SET [IsComplete] = 1, [DateOfCompletition] = CURRENT_TIMESTAMP " +
													  "WHERE [TenderAssignedCustomEvent].[ShouldBeCompletedDate] IS NOT NULL " +
													  "AND [TenderAssignedCustomEvent].[IsComplete] = 0 " +
													  "AND [TenderAssignedCustomEvent].[TenderId] IN (TenderIdReplaceList)";

						cmdCloseTenders.CommandText = cmdCloseTenders.CommandText.Replace("TenderIdReplaceList", joinedValues);
						cmdCloseTenders.ExecuteNonQuery();
					}
				}
			}
		}



		public static void Execute(List<TenderSearchResultItem> selectedRows, long tenderStateId, bool closeEvents, long? rejectionReasonId, string rejectionReasonNotice) {
			try {
				var cmd = new CloseTendersCommand(selectedRows.Select(c => c.TenderId).ToList(), tenderStateId, closeEvents, rejectionReasonId, rejectionReasonNotice);

				// On the client the command is serialized to the data portal; elsewhere it runs
				// in-process.
				if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client) {
					DataPortal.Execute(cmd);
				}
				else {
					cmd.DataPortal_Execute();
				}
			}
			catch (Exception e) {
				// Any exception, including DataLayerException, is rethrown as
				// ClosingTendersException built from the selected rows and the closeEvents flag.
				throw ClosingTendersException.Create(selectedRows, closeEvents, e);
			}
		}

		/// <summary>
		/// Same flow as the list overload, with the single id wrapped in a one-element list and
		/// passed to the error on failure.
		/// </summary>
		public static void Execute(long tenderId, long tenderStateId, bool closeEvents, long? rejectionReasonId, string rejectionReasonNotice) {
			try {
              CloseTendersCommand cmd = new CloseTendersCommand(new List<long> {tenderId}, tenderStateId, closeEvents, rejectionReasonId, rejectionReasonNotice);

				if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client) {
					DataPortal.Execute(cmd);
				}
				else {
					cmd.DataPortal_Execute();
				}
			}
			catch (Exception e) {
				throw ClosingTendersException.Create(tenderId, closeEvents, e);
			}
		}
	}
}
