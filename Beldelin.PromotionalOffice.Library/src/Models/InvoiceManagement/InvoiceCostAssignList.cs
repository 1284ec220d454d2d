/*
 * A bindable list of InvoiceCostAssignItem children with no behaviour beyond its disposable CSLA
 * list base.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable]
    public class InvoiceCostAssignList : DisposableBusinessListBase<InvoiceCostAssignList, InvoiceCostAssignItem>
    {
        public InvoiceCostAssignList()
        {
           
        }
    }
}
