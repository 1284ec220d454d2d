/*
 * Collects the links that can still be created for an indent's advanced invoices.
 * DataPortal_Execute searches the invoices restricted to the indent and keeps those that are
 * neither canceled nor storno and whose primary reference type is an advanced invoice. It loads
 * each one and adds the link it returns, skipping nulls. Execute runs this through the data portal
 * on the client or directly elsewhere. An indent with no matching invoices yields an empty list.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;

using Csla;


namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
  [Serializable]
  class GetPossibleLinkInvoiceAdvancedInvoiceListCommand : CommandBase<GetPossibleLinkInvoiceAdvancedInvoiceListCommand>
  {
    #region Fields
    private readonly long _indentId;

    private LinkInvoiceAdvancedInvoiceList _resultList;

    #endregion

    #region Constructor

    private GetPossibleLinkInvoiceAdvancedInvoiceListCommand(long indentId)
    {
      _indentId = indentId;
    }

    #endregion

    #region Methods

    protected override void DataPortal_Execute()
    {
      _resultList = LinkInvoiceAdvancedInvoiceList.CreateList();
      var result = InvoiceSearchResultList.Search(InvoiceSearchArgument.CreateIndentRestricted(_indentId, String.Empty));
      foreach (var item in result)
      {
        if (item.IsCanceled == false && item.IsStorno == false && item.PrimaryReferenceType == PrimaryReferenceType.AdvancedInvoice)
        {
          // Each matching search hit costs a separate full load of its advanced invoice.
          var invoice = AdvancedInvoice.GetByPrimaryId(item.PrimaryId);
          var link = invoice.GetNewLinkInvoiceAdvancedInvoice();
          if (link != null)
          {
            _resultList.Add(link);
          }
        }
      }
    }

    #endregion
		
    #region Factory Methods
    
	  internal static LinkInvoiceAdvancedInvoiceList Execute(long indentId)
    {
      var command = new GetPossibleLinkInvoiceAdvancedInvoiceListCommand(indentId);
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
      return command._resultList;
    }
    #endregion
  }
}
