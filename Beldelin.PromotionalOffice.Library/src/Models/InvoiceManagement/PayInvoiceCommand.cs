/*
 * Books a payment against one invoice by running a single stored procedure with values fixed at
 * construction. The constructor stores the invoice id, the old and new amounts, the close flag and
 * the payment date. DataPortal_Execute opens a connection, and PrepareCommand binds those values
 * as typed parameters. The procedure then runs with no rows read back.
 */
using System;
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// ChangePaidState object.
    /// </summary>
    [Serializable]
    internal class PayInvoiceCommand : POCommandBase<PayInvoiceCommand>
    {
        /// <summary>
        /// All five fields are readonly and set only in the constructor, so one instance carries
        /// one fixed set of values. Because the class is serializable, those values travel with the
        /// command through the data portal.
        /// </summary>
        private readonly Int64 _invoiceId;
        private readonly decimal _oldValue;
        private readonly decimal _changeValue;
        private readonly bool _closeInvoiceAfterBooking;
        private readonly DateTime _paymentDate;


        protected internal PayInvoiceCommand(Int64 invoiceId, decimal oldValue, decimal changeValue, bool closeInvoiceAfterBooking, DateTime paymentDate)
        {
            _invoiceId = invoiceId;
            _oldValue = oldValue;
            _changeValue = changeValue;
            _closeInvoiceAfterBooking = closeInvoiceAfterBooking;
            _paymentDate = paymentDate;
        }

        /// <summary>
        /// Creates a command.
        /// </summary>
        /// <param name="cm">command</param>
        private void PrepareCommand(SqlCommand cm)
        {
            cm.CommandType = CommandType.StoredProcedure;
            cm.CommandText = "CSLA_InvoiceBezahlen_Update";

            cm.Parameters.Add("InvoiceId", SqlType.BigInt).Value = _invoiceId;

            //invoice / payment/ status check
            SqlParameter p = cm.Parameters.Add("OldBereitsBezahlt", SqlType.Decimal);
            // Precision 14 with scale 4 leaves ten digits before the point and four after, so a
            // value such as 1234567890.1234 fits.
            p.Precision = 14;
            p.Scale = 4;
            p.Value = _oldValue;

            p = cm.Parameters.Add("AmountToBook", SqlType.Decimal);
            p.Precision = 14;
            p.Scale = 4;
            p.Value = _changeValue;

            cm.Parameters.Add("CloseInvoiceAfterBooking", SqlType.Bit).Value = _closeInvoiceAfterBooking;
            cm.Parameters.Add("PaymentDate", SqlType.DateTime).Value = _paymentDate;
        }



        /// <summary>
        /// Books the payment on the invoice
        /// </summary>
        protected override void DataPortal_Execute()
        {
            try
            {
                using (var conMan = Database.GetConnectionManager())
                {
                    using (SqlCommand cm = conMan.CreateCommand())
                    {
                        PrepareCommand(cm);
                        try
                        {
                            // Errors raised by the procedure are rethrown as
                            // InvalidOperationException with the original kept as the inner
                            // exception. The outer handler does not catch that type, so it reaches
                            // the caller as is.
                            cm.ExecuteNonQuery();

                        }
                        catch (SqlException e)
                        {
                            throw new InvalidOperationException(e.Message, e);
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                // Only SqlExceptions raised outside the inner try end up here, such as those from
                // getting the connection manager or creating the command. They become a
                // DataLayerException that carries just the message.
                throw new DataLayerException(ex.Message);
            }
        }

    }
}
