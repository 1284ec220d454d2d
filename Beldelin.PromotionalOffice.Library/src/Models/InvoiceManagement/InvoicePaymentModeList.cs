/*
 * An invoice's list of assigned payment modes; InvoicePaymentMode inserts need it as parent and
 * take the invoice id from its owner.
 */
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using Csla;
using Csla.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable]
    public class InvoicePaymentModeList : AssignedPaymentModeList<InvoicePaymentModeList, InvoicePaymentMode>
    {
        public InvoicePaymentModeList()
        {
        }
    }
}
