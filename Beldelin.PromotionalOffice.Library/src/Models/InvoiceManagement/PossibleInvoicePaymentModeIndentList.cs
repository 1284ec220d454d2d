using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// liste der möglichen Zahlungsmethoden die bei dieser Rechnung angeboten werden. (zB auswahl zwischen paypal und Rechnung möglich)
    /// </summary>
    [Serializable]
    public class PossibleInvoicePaymentModeIndentList : List<PossibleInvoicePaymentModeIndentItem>
    {
        /// <summary>
        /// Wird verwendet um ein Indent zu dieser Liste hinzuzufügen.
        /// </summary>
        /// <param name="indent">Indent, das mit allen seinen Zahlungsarten hinzugefügt wird</param>
        /// <returns></returns>
        public PossibleInvoicePaymentModeIndentItem AddIndent(Indent indent) {
            // The new item starts with no payment modes; the caller fills InvoicePaymentModes
            // through the returned item.
            var itemIndent = new PossibleInvoicePaymentModeIndentItem();
            itemIndent.IndentNumber = indent.IndentNumber;
            itemIndent.IndentId = indent.IndentId;

            Add(itemIndent);
            return itemIndent;
        }

        /// <summary>
        /// Generiert eine Liste die die jeweiligen Möglichkeiten bestimmt bei welchen die Indents alle die Zahlungsmodes anbieten
        /// sind nicht alle Indents gleicher Meinung ist dies nicht möglich
        /// </summary>
        public void CreateSelectionLists()
        {
            // Each payment mode is sorted once into one of the two result lists;
            // paymentModesChecked stops it being checked again when several indents carry it.
            List<InvoicePaymentMode> paymentModesChecked = new List<InvoicePaymentMode>();
            // Both result lists are built from scratch on every call, so they only reflect the
            // indents present at that time.
            PaymentModesNotInAllIndents = new List<InvoicePaymentMode>();
            PaymentModesInAllIndents = new List<InvoicePaymentMode>();

            foreach (var possibleInvoicePaymentModeIndentItem in this)
            {
                foreach (var invoicePaymentMode in possibleInvoicePaymentModeIndentItem.InvoicePaymentModes)
                {
                    if(!PaymentModeInList(paymentModesChecked, invoicePaymentMode))
                    {
                        paymentModesChecked.Add(invoicePaymentMode);
                        // Example: indents with {A,B} and {A} give A in all indents and B not in
                        // all.
                        if (PaymentModeIsInAllIndents(invoicePaymentMode))
                        {
                            PaymentModesInAllIndents.Add(invoicePaymentMode);
                        }
                        else
                        {
                            PaymentModesNotInAllIndents.Add(invoicePaymentMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With an empty list this returns true, though CreateSelectionLists then has nothing to
        /// test.
        /// </summary>
        private bool PaymentModeIsInAllIndents(InvoicePaymentMode invoicePaymentModeToSearch)
        {
            foreach (var possibleInvoicePaymentModeIndentItem in this)
            {
                bool fund = false;
                foreach (var invoicePaymentMode in possibleInvoicePaymentModeIndentItem.InvoicePaymentModes)
                {
                    // Payment modes are compared with ==, so matching depends on how
                    // InvoicePaymentMode defines equality.
                    if (invoicePaymentMode == invoicePaymentModeToSearch)
                    {
                        fund = true;
                        break;
                    }
                }
                if(!fund)
                {
                    return false;
                }
            }
            return true;
        }

        private bool PaymentModeInList(List<InvoicePaymentMode> paymentModesChecked, InvoicePaymentMode invoicePaymentMode)
        {
            foreach (var paymentMode in paymentModesChecked)
            {
                if (paymentMode == invoicePaymentMode)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// gibt die Paymentmodes zurück, die nicht in allen Indents enthalten sind.
        /// Diese Paymentmodes welche deshalb nicht in dieser Liste erscheinen, da diese in allen Indents erhältlich sind.
        /// </summary>
        public List<InvoicePaymentMode> PaymentModesNotInAllIndents { get; private set; }

        /// <summary>
        /// gibt jene PaymentModes zurück welche in allen Indents in der Rechung enthalten sind.
        /// </summary>
        public List<InvoicePaymentMode> PaymentModesInAllIndents { get; private set; }

        /// <summary>
        /// Prüft ob das Indent mit der Id im Listenitem bereits in der Liste Enthalten ist
        /// </summary>
        /// <param name="indentId"></param>
        /// <returns></returns>
        public bool ContainsIndent(long indentId)
        {
            foreach (var possibleInvoicePaymentModeIndentItem in this)
            {
                if (possibleInvoicePaymentModeIndentItem.IndentId == indentId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes all elements from the list
        /// </summary>
        public void ClearAll()
        {
            Clear();
            // The result lists are set to null, not emptied, so readers must handle null until
            // CreateSelectionLists runs again.
            PaymentModesNotInAllIndents = null;
            PaymentModesInAllIndents = null;
        }
    }
}
