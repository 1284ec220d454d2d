/*
 * Builds a new, unsaved advanced invoice prefilled from an indent. Execute either sends the
 * command through the CSLA data portal when called on the client or runs DataPortal_Execute in the
 * same process, then returns the invoice held in _result. DataPortal_Execute resolves the active
 * indent and rejects closed or deleted indents and those in calculated-position state 14. It then
 * copies number, customer, payment mode, address, agent and bank data onto the invoice, adds the
 * current user as creator, loads the customer record and queries the indent's existing invoices.
 */
using System;

using Csla;

using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
  [Serializable]
  class CreateAdvancedInvoiceFromIndentCommand : POCommandBase<CreateAdvancedInvoiceFromIndentCommand>
  {
    #region Fields

    /// <summary>
    /// Starts as the id the caller passed and is replaced by the active indent id at the start of
    /// execution.
    /// </summary>
    long _indentId;
    /// <summary>
    /// Set only by DataPortal_Execute and read by Execute once the command has run.
    /// </summary>
    AdvancedInvoice _result;

    #endregion

    #region Constructor

    private CreateAdvancedInvoiceFromIndentCommand(long indentId)
    {
      _indentId = indentId;
    }

    #endregion

    #region Methods

    protected override void DataPortal_Execute()
    {

      // All later reads, including the invoice search further down, use the id returned here
      // rather than the one passed in.
      _indentId = Indent.GetActiveIndentId(_indentId);
      var sourceIndent = Indent.GetByPrimaryId(_indentId);
      if (sourceIndent.IsClosed)
      {
        throw new InvalidOperationException("CanNotCreateAdvancedInvoiceForClosedIndent");
      }
      if (sourceIndent.IsDeleted)
      {
        throw new InvalidOperationException("IndentDeleted");
      }
      // Checked after the closed and deleted tests, so a closed indent in this state reports as
      // closed.
      if (sourceIndent.IndentCalculatedPositionStateId == 14)
      {
        throw new InvalidOperationException("IndentCompleteCalculated");
      }

      _result = AdvancedInvoice.NewObject();
      
      _result.IndentId = sourceIndent.PrimaryId;
      _result.IndentNumberPrefix = sourceIndent.IndentNumberPrefix;
      _result.IndentNumber = sourceIndent.IndentNumber;
      _result.IndentNumberSuffix = sourceIndent.IndentNumberSuffix;
      _result.CustomerTaxId = sourceIndent.CustomerTaxId;
      _result.NumberRangeId = sourceIndent.NumberRangeId;

      foreach (IndentPaymentMode pm in sourceIndent.IndentPaymentModes)
      {
        // A payment mode is copied unless it has a deposit but neither skonto nor a payment
        // target. For example, deposit 500 with skonto 0 and target 0 is skipped, while deposit
        // 500 with skonto 2, or any mode with deposit 0, is copied.
        if (pm.Deposit == 0m || pm.Skonto != 0 || pm.PaymentTarget != 0)
        {
          _result.PaymentModeArray.Add(AdvancedInvoicePaymentMode.CreateNewObject(pm));
        }
      }
      _result.CalculatePaymentDueDate();

      _result.IndentSellingPrice = sourceIndent.SellingPrice;
      decimal salePercent = 0m;
      // The invoice tax percent is the highest SalePercent among the indent positions. Positions
      // at 7 and 19 give 19; with no positions, or none above zero, it stays 0.
      foreach (IndentPosition ip in sourceIndent.IndentPositions)
      {
        if (ip.SalePercent > salePercent)
        {
          salePercent = ip.SalePercent;
        }
      }
      _result.InvoiceSaleTaxPercent = salePercent;
      _result.CustomerId = sourceIndent.CustomerId;
      _result.CustomerDebitorNumber = sourceIndent.DebitorNumber;
      _result.CustomerName = sourceIndent.CustomerName;
      _result.CustomerNameAffex = sourceIndent.CustomerNameAffex;
      _result.CustomerLanguageId = sourceIndent.CustomerLanguageId;
      _result.CustomerPhoneContactDetailId = sourceIndent.PhoneContactDetailId;
      _result.CustomerPhoneContactDetailValue = sourceIndent.PhoneValue;
      _result.CustomerSalesTax = sourceIndent.SalesTax;
      _result.CustomerText = sourceIndent.CustomerText;
      _result.CustomerCurrencyId = sourceIndent.CustomerCurrencyId;
      _result.CustomerCurrencyFactor = sourceIndent.CustomerCurrencyFactor;
      // The alternate payment debitor fields come from a separate customer load keyed by the
      // indent's customer id.
      var customer = Customer.GetCustomer(sourceIndent.CustomerId);
      _result.AlternatePaymentDebitorNumber = customer.AlternatePaymentDebitorNumber;
      _result.AlternatePaymentDebitorSalesTaxNumber = customer.AlternatePaymentDebitorSalesTaxNumber;

      // The whole invoice address is taken from the indent's invoice address, but only the country
      // id comes from the dispatch address.
      _result.Address.PostAddress.SetContent(sourceIndent.TenderIndentAddress.InvoiceAddress);
      _result.DeliveryCountryId = sourceIndent.TenderIndentAddress.DispatchAddress.CountryId;
      _result.StorageLocationId = sourceIndent.StorageLocationId;

      // Creator fields come from the user running the command, while the agent fields below come
      // from the indent.
      _result.CreatorId = PromotionalOfficePrincipalBase.User.Id;
      _result.CreatorFirstName = PromotionalOfficePrincipalBase.User.FirstName;
      _result.CreatorLastName = PromotionalOfficePrincipalBase.User.LastName;
      _result.AgentId = sourceIndent.AgentId;
      _result.AgentFirstName = sourceIndent.AgentFirstName;
      _result.AgentLastName = sourceIndent.AgentLastName;
      // Set after the post address content is filled, so the payment mode list uses that address's
      // language.
      _result.PaymentModeArray.ShowLanguage = _result.Address.PostAddress.Language;

      // existing advanced invoices
      var invoicesForIndent = InvoiceSearchArgument.CreateIndentRestricted(_indentId, String.Empty);
      var result = InvoiceSearchResultList.Search(invoicesForIndent);
      foreach (var invoice in result)
      {
        if (!invoice.IsStorno && !invoice.IsCanceled)
        { 
          _result.IndentExistingAdvancedInvoiceSellingPriceSum += invoice.SellingPrice;
        }
      }
      _result.IndentExistingAdvancedInvoiceSellingPriceSum = sourceIndent.CalculatedSellingPrice;

      _result.JobReference = sourceIndent.JobReference;
      _result.DeliveryNotice = sourceIndent.DeliveryNotice;
      _result.ContactNotice = sourceIndent.ContactNotice;
      _result.IndentAdministrativeUserId = sourceIndent.IndentAdministrativeUserId;
      _result.BankAccountOwner = sourceIndent.BankAccountOwner;
      _result.BankAccountIBAN = sourceIndent.BankAccountIBAN;
      _result.BankAccountBIC = sourceIndent.BankAccountBIC;
    }

    #endregion

    #region Factory Methods

    /// <summary>
    /// On the client the command goes through the data portal, and the returned instance replaces
    /// the local one because _result is read from it. A DataPortalException is unwrapped to its
    /// business exception. Elsewhere DataPortal_Execute runs in place.
    /// </summary>
    internal static AdvancedInvoice Execute(long indentId)
    {
      var command = new CreateAdvancedInvoiceFromIndentCommand(indentId);
      if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
      {
        try
        {
          command = DataPortal.Execute(command);
        }
        catch (DataPortalException ex)
        {
          throw ex.BusinessException;
        }
      }
      else
      {
        command.DataPortal_Execute();
      }

      return command._result;
    }

    #endregion
		
	}
}
