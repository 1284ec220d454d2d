/*
 * Stamps documents of four kinds (Invoice, AdvancedInvoice, Gutschrift, Lieferschein) as exported
 * and stores their export numbers. The static Execute sends the command through the data portal on
 * the client and calls DataPortal_Execute directly elsewhere. DataPortal_Execute makes two passes
 * over the same list of markers. The first groups ids by kind into comma-separated lists and
 * issues one UPDATE for each non-empty list. The second writes each marker's export number with
 * its own parameterised UPDATE, and all statements share one connection manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
	class MarkAsExportedCommand : POCommandBase<MarkAsExportedCommand>
    {

        /// <summary>
        /// Markers to process; each carries a kind, a primary id and an optional export number. The
        /// list reference is held as passed in, so later changes by the caller are visible here.
        /// </summary>
        private readonly List<ExportedMarkerItem> _items;

        public MarkAsExportedCommand(List<ExportedMarkerItem> items)
        {
            _items = items;
        }

        public static void Execute(List<ExportedMarkerItem> exportedMarkerItems)
        {
            var command = new MarkAsExportedCommand(exportedMarkerItems);

            // On the client a failure arrives wrapped in DataPortalException, and its
            // BusinessException, the exception raised by the business code, is rethrown so that
            // callers see that error directly.
            if (Csla.ApplicationContext.ExecutionLocation == Csla.ApplicationContext.ExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
                command.DataPortal_Execute();
        }

        /// <summary>
        /// When the data portal runs this method it wraps it in a TransactionScope, so the updates
        /// of both passes commit together or are all rolled back if any statement throws.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            StringBuilder invoiceIds = new StringBuilder();
            StringBuilder advancedInvoiceIds = new StringBuilder();
            StringBuilder gutschriftIds = new StringBuilder();
            StringBuilder lieferscheinIds = new StringBuilder();

            foreach (ExportedMarkerItem marker in _items)
            {

                // Markers with a zero or negative id are skipped in both passes. A marker of any
                // kind other than the four handled throws here, before any SQL has run.
                if (marker.PrimaryId > 0L)
                {
                    switch (marker.PrimaryReferenceTypeId)
                    {
                        case PrimaryReferenceType.Invoice:
                            // A comma goes before every id except the first, and invariant culture
                            // keeps the id text independent of the current culture. Example:
                            // markers Invoice 5, Invoice 7 and Gutschrift 3 give invoiceIds "5,7"
                            // and gutschriftIds "3", so one Invoice and one Gutschrift UPDATE run
                            // and the other two are skipped.
                            if (invoiceIds.Length != 0) invoiceIds.Append(",");
                            invoiceIds.Append(marker.PrimaryId.ToString(CultureInfo.InvariantCulture));
                            break;
                        case PrimaryReferenceType.AdvancedInvoice:
                            if (advancedInvoiceIds.Length != 0) advancedInvoiceIds.Append(",");
                            advancedInvoiceIds.Append(marker.PrimaryId.ToString(CultureInfo.InvariantCulture));
                            break;
                        case PrimaryReferenceType.Gutschrift:
                            if (gutschriftIds.Length != 0) gutschriftIds.Append(",");
                            gutschriftIds.Append(marker.PrimaryId.ToString(CultureInfo.InvariantCulture));
                            break;
                        case PrimaryReferenceType.Lieferschein:
                            if (lieferscheinIds.Length != 0) lieferscheinIds.Append(",");
                            lieferscheinIds.Append(marker.PrimaryId.ToString(CultureInfo.InvariantCulture));
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Undefined to Mark as Exported: {0}", marker.PrimaryReferenceTypeId));
                    }
                }

            }

            using (var ctx = Database.GetConnectionManager())
            {
                // Each UPDATE runs only when its list is non-empty, because an empty IN () would
                // not be valid SQL; an empty marker list therefore runs no statement at all. A
                // duplicate id only repeats inside IN and still updates its row once.
                if (invoiceIds.Length != 0)
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = string.Format(@"UPDATE [Invoice] SET [ExportDate] = CURRENT_TIMESTAMP, [ExportMessage] = '', [ExportState] = 'Completed' WHERE [InvoiceId] IN ({0})", invoiceIds);
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                if (advancedInvoiceIds.Length != 0)
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = string.Format(@"UPDATE [AdvancedInvoice] SET [ExportDate] = CURRENT_TIMESTAMP, [ExportMessage] = '', [ExportState] = 'Completed' WHERE [AdvancedInvoiceId] IN ({0})", advancedInvoiceIds);
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                if (gutschriftIds.Length != 0)
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = string.Format(@"UPDATE [Gutschrift] SET [ExportDate] = CURRENT_TIMESTAMP, [ExportMessage] = '', [ExportState] = 'Completed' WHERE [GutschriftId] IN ({0})", gutschriftIds);
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                if (lieferscheinIds.Length != 0)
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        // Lieferschein rows get only the export date; unlike the other three
                        // kinds, their ExportMessage and ExportState are left unchanged.
                        cmd.CommandText = string.Format(@"UPDATE [Lieferschein] SET [ExportDate] = CURRENT_TIMESTAMP WHERE [Lieferschein].[LieferscheinId] IN ({0})", lieferscheinIds);
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }

                // Only markers with a positive id and a non-empty export number are written here,
                // one statement per marker. When several markers name the same document, the last
                // one's export number is the value that remains.
                foreach (ExportedMarkerItem marker in _items)
                {
                    if (marker.PrimaryId > 0L && !string.IsNullOrEmpty(marker.ExportNumber))
                    {
                        switch (marker.PrimaryReferenceTypeId)
                        {
                            // Lieferschein export numbers are not stored; such markers are passed
                            // over.
                            case PrimaryReferenceType.Lieferschein: break;
                            case PrimaryReferenceType.Invoice:
                                using (var cmd = ctx.CreateCommand())
                                {
                                    cmd.CommandText = "UPDATE [Invoice] SET [ExportNumber] = @ExportNumber WHERE [InvoiceId] = @InvoiceId";
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.Add("Exportnumber", Devart.Data.SqlServer.SqlType.NVarChar, 50).Value = marker.ExportNumber;
                                    cmd.Parameters.Add("InvoiceId", Devart.Data.SqlServer.SqlType.BigInt).Value = marker.PrimaryId;
                                    cmd.ExecuteNonQuery();
                                }
                                break;
                            case PrimaryReferenceType.AdvancedInvoice:
                                using (var cmd = ctx.CreateCommand())
                                {
                                    cmd.CommandText = "UPDATE [AdvancedInvoice] SET [ExportNumber] = @ExportNumber WHERE [AdvancedInvoiceId] = @AdvancedInvoiceId";
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.Add("Exportnumber", Devart.Data.SqlServer.SqlType.NVarChar, 50).Value = marker.ExportNumber;
                                    cmd.Parameters.Add("AdvancedInvoiceId", Devart.Data.SqlServer.SqlType.BigInt).Value = marker.PrimaryId;
                                    cmd.ExecuteNonQuery();
                                }
                                break;
                            case PrimaryReferenceType.Gutschrift:
                                using (var cmd = ctx.CreateCommand())
                                {
                                    cmd.CommandText = "UPDATE [Gutschrift] SET [ExportNumber] = @ExportNumber WHERE [GutschriftId] = @GutschriftId";
                                    cmd.CommandType = System.Data.CommandType.Text;
                                    cmd.Parameters.Add("Exportnumber", Devart.Data.SqlServer.SqlType.NVarChar, 50).Value = marker.ExportNumber;
                                    cmd.Parameters.Add("GutschriftId", Devart.Data.SqlServer.SqlType.BigInt).Value = marker.PrimaryId;
                                    cmd.ExecuteNonQuery();
                                }
                                break;
                            default:
                                throw new NotImplementedException(string.Format("Undefined to Mark as Exported: {0}", marker.PrimaryReferenceTypeId));
                        }
                    }
                }
            }
        }
    }
}
