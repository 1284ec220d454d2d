using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Bietet informationen über Zahlungsmethoden auf dem Indent
    /// </summary>
    [Serializable]
    public class PossibleInvoicePaymentModeIndentItem
    {
        /// <summary>
        /// Zahlungsmethoden des Indents
        /// </summary>
        private readonly List<InvoicePaymentMode> _invoicePaymentModes = new List<InvoicePaymentMode>();

        /// <summary>
        /// Zahlungsmethoden die info bereitstellt
        /// </summary>
        public List<InvoicePaymentMode> InvoicePaymentModes
        {
            // Only a getter: callers change the list's contents but cannot replace the list
            // itself.
            get { return _invoicePaymentModes; }
        }

        /// <summary>
        /// Indentnummer bezeichnet das Indent bei
        /// </summary>
        public long IndentNumber { get; set; }

        /// <summary>
        /// Indentprimarykey id
        /// </summary>
        public long IndentId { get; set; }
    }
}
