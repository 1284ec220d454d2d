/*
 * Books a payment against an advanced invoice by raising its already-paid amount. DoCommand
 * reloads the invoice and checks three things: the paid amount still equals the value the caller
 * saw, the new total does not exceed the price with tax, and no storno invoice exists. It then
 * writes the total, the closed flag and the payment date in one batch that also runs an indent
 * stored procedure for the invoice's indent. The customer's credit limit is recalculated last.
 */
using System;

using Csla.Data;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
  [Serializable]
  class PayAdvancedInvoiceCommand : POCommandBase<PayAdvancedInvoiceCommand>
  {
    private readonly long _advancedInvoiceId;
    private readonly decimal _oldValue;
    private readonly decimal _changeValue;
    private readonly bool _closeInvoiceAfterBooking;
    private readonly DateTime _paymentDate;

    internal protected PayAdvancedInvoiceCommand(long advancedInvoiceId, decimal oldValue, decimal changeValue, bool closeInvoiceAfterBooking, DateTime paymentDate)
    {
      _advancedInvoiceId = advancedInvoiceId;
      _oldValue = oldValue;
      _changeValue = changeValue;
      _closeInvoiceAfterBooking = closeInvoiceAfterBooking;
      _paymentDate = paymentDate;
    }

    /// <summary>
    /// DataPortal_Execute carries the TransactionScope attribute, and a SqlException from DoCommand
    /// is rethrown as a DataLayerException that keeps only the message.
    /// </summary>
    [Csla.Transactional(Csla.TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Execute()
    {
      try
      {
        DoCommand();
      }
      catch (SqlException ex)
      {
        throw new DataLayerException(ex.Message);
      }
    }

    private void DoCommand()
    {
      var invoice = AdvancedInvoice.GetByPrimaryId(_advancedInvoiceId);
      // The caller passes the paid amount it last saw. If another booking happened in between, the
      // values differ and nothing is written.
      if (_oldValue != invoice.InvoiceBereitsBezahlt)
      {
        throw new InvalidOperationException("SomeoneElseChangedInvoice");
      }

      // Example: old 100, change 50 and a price with tax of 150 give 150, which equals the price
      // and closes the invoice. A change of 60 gives 160 and throws.
      decimal paymentValue = _oldValue + _changeValue;

      if (paymentValue > invoice.InvoiceSellingPriceWithTax)
      {
        throw new InvalidOperationException("SellingPriceNotSoHigh");
      }
      if (invoice.StornoInvoiceId != 0)
      {
        throw new InvalidOperationException("AlreadyCanceled");
      }
      // A total below the full price still closes the invoice when the caller asks for it.
      bool closeInvoice = paymentValue == invoice.InvoiceSellingPriceWithTax || _closeInvoiceAfterBooking;

      using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
      {
        using (var cmd = cm.CreateCommand())
        {
          cmd.CommandType = System.Data.CommandType.Text;
          cmd.CommandText = @"
UPDATE [AdvancedInvoice] 
SET 
    [InvoiceBereitsBezahlt] = @InvoiceBereitsBezahlt,
    [IsClosed] = @IsClosed,
    [LastPaymentDate] = @PaymentDate
WHERE
    [AdvancedInvoiceId] = @AdvancedInvoiceId;

EXEC [Indent_CalculateDepositBlocked] @indentId ";

          cmd.Parameters.Add("AdvancedInvoiceId", SqlType.BigInt).Value = invoice.PrimaryId;
          cmd.Parameters.Add("IsClosed", SqlType.Bit).Value = closeInvoice;
          cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = invoice.IndentId;
          var param = cmd.Parameters.Add("@InvoiceBereitsBezahlt", SqlType.Decimal);
          param.Precision = 14;
          // The new paid total is sent as a decimal with precision 14 and scale 4.
          param.Scale = 4;
          param.Value = paymentValue;
          cmd.Parameters.Add("PaymentDate", SqlType.DateTime).Value = _paymentDate;
          cmd.ExecuteNonQuery();
        }
      }

      Customer.CalculateCreditLimit(invoice.CustomerId);

    }
  }
}
