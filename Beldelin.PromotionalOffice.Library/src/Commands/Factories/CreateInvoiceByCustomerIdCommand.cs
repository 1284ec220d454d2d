/*
 * Creates invoices for the delivery notes whose dispatch target is one given customer.
 * DataPortal_Execute runs an unrestricted delivery note search and keeps only the notes with a
 * customer reference type and a matching target id. It passes their primary ids to
 * CreateInvoiceCommand.Execute and stores the result in CreatedInvoices, which is null until
 * execution has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable()]
    internal class CreateInvoiceByCustomerIdCommand : POCommandBase<CreateInvoiceByCustomerIdCommand>
    {
        #region Constructor

        public CreateInvoiceByCustomerIdCommand(long customerId)
        {
            _customerId = customerId;
        }
        #endregion

        #region Result   
       
        public List<Invoice> CreatedInvoices
        {
            get { return _createdInvoices; }
        }
        #endregion

        #region Server-side code
        protected override void DataPortal_Execute()
        {
            var search = DeliveryNoteSearchResultList.Search(DeliveryNoteSearchArgument.CreateNonRestricted());

            // The customer filter runs in memory over the full search result, and no InvoiceId
            // condition is applied. If nothing matches, an empty list is passed on.
            List<long> primaryIds = search
                            .Where(
                                item =>
                                    item.DispatchPrimaryReferenceType ==
                                    PrimaryReferenceType.Customer &&
                                    item.DispatchTargetId == _customerId)
                            .Select(item => item.PrimaryId)
                            .ToList();

            _createdInvoices = CreateInvoiceCommand.Execute(primaryIds);

        }

        #endregion

        #region Properties
        private readonly long _customerId;
        private List<Invoice> _createdInvoices;

        #endregion
    }
}
