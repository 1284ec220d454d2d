/*
 * Builds the model behind a dialog for picking invoice positions to put on a credit note. Create
 * goes through the CSLA data portal to DataPortal_Create, which loads the invoice, stores its
 * number and turns each position without a RootId into one item. Each position with a RootId is
 * appended to the InvoicePositions list of the item whose InvoicePositionId matches, so a root
 * must come before its children in invoice.InvoicePositions. RemoveInvalidPositions then drops
 * items whose invoice position already appears on a given credit note. Once an item's
 * IsAlreayInCreditNote is true, changes to its credit-note quantity and selection flag are
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Quantity = Beldelin.PromotionalOffice.Common.Quantity;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class CreditNoteAddPositionDialogObject : BusinessBase<CreditNoteAddPositionDialogObject>
    {
        /// <summary>
        /// Registered as a child relationship, so the collection's state counts as part of this
        /// object's state; the getter below creates it on first access.
        /// </summary>
        private static readonly PropertyInfo<CreditNoteAddPositionDialogPositionCollection>
            CreditNoteAddPositionDialogPositionsProperty =
                RegisterProperty<CreditNoteAddPositionDialogPositionCollection>(
                    p => p.CreditNoteAddPositionDialogPositions, RelationshipTypes.Child);

        public CreditNoteAddPositionDialogPositionCollection CreditNoteAddPositionDialogPositions
        {
            get
            {
                // Lazy creation: LoadProperty stores the empty collection without running business
                // rules, so the first read never returns null.
                if (!FieldManager.FieldExists(CreditNoteAddPositionDialogPositionsProperty))
                {
                    LoadProperty(CreditNoteAddPositionDialogPositionsProperty,
                        CreditNoteAddPositionDialogPositionCollection.CreateNew());
                }
                return GetProperty(CreditNoteAddPositionDialogPositionsProperty);
            }
        }

        /// <summary>
        /// Copied from the loaded invoice in DataPortal_Create and not changed anywhere else in
        /// this class.
        /// </summary>
        public long InvoiceNumber { get; private set; }

        /// <summary>
        /// Called by DataPortal.Create in the Create factory, with the invoice id as the criteria.
        /// </summary>
        private void DataPortal_Create(long invoiceId)
        {
            var invoice = Invoice.GetByPrimaryId(invoiceId);
            this.InvoiceNumber = invoice.InvoiceNumber;

            foreach (var invoicePosition in invoice.InvoicePositions)
            {
                // A position without RootId is a root and becomes its own dialog item. IndentId is
                // copied here because Child_Create does not set it.
                if (!invoicePosition.RootId.HasValue)
                {
                    CreditNoteAddPositionDialogPositionItem item =
                        CreditNoteAddPositionDialogPositionItem.Create(invoicePosition);
                    item.IndentId = invoicePosition.IndentId;

                    CreditNoteAddPositionDialogPositions.Add(item);
                }
                else
                {
                    // Searches only the items built so far. For example, with position 1 (no root)
                    // and position 2 (RootId 1), position 2 is appended to item 1, whose list
                    // becomes [1, 2]. If position 2 came first, no item would match and the
                    // exception below would stop the creation.
                    bool appendedAt = false;
                    foreach (var rootPosition in CreditNoteAddPositionDialogPositions)
                    {
                        if (rootPosition.InvoicePositionId == invoicePosition.RootId.Value)
                        {
                            // The item's list already holds the root position itself (see
                            // Child_Create), so children are appended after it.
                            rootPosition.InvoicePositions.Add(invoicePosition);
                            appendedAt = true;
                            break;
                        }
                    }
                    if (!appendedAt)
                    {
                        // The child's root was not found among the earlier positions, so the
                        // dialog cannot be built.
                        throw new InvalidDataException("ParentNotFound");
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for callers; they do not construct the dialog object directly.
        /// </summary>
        public static CreditNoteAddPositionDialogObject Create(long invoiceId)
        {
            return DataPortal.Create<CreditNoteAddPositionDialogObject>(invoiceId);
        }

        /// <summary>
        /// Call after Create to hide positions that are already on the given credit note.
        /// </summary>
        public void RemoveInvalidPositions(CreditNote creditNote)
        {
            this.CreditNoteAddPositionDialogPositions.RemoveInvalidPositions(creditNote);
        }
    }

    [Serializable]
    public class CreditNoteAddPositionDialogPositionCollection :
        BusinessBindingListBase<CreditNoteAddPositionDialogPositionCollection,
            CreditNoteAddPositionDialogPositionItem>
    {
        /// <summary>
        /// Created as a child object so it can be owned by CreditNoteAddPositionDialogObject.
        /// </summary>
        public static CreditNoteAddPositionDialogPositionCollection CreateNew()
        {
            return DataPortal.CreateChild<CreditNoteAddPositionDialogPositionCollection>();
        }

        /// <summary>
        /// Credit note positions without an InvoicePositionId are skipped. Only an item's own
        /// InvoicePositionId is compared, so child positions held in an item's InvoicePositions
        /// list never cause a removal.
        /// </summary>
        public void RemoveInvalidPositions(CreditNote creditNote)
        {
            foreach (var creditNotePositionItem in creditNote.CreditNotePositions)
            {
                if (creditNotePositionItem.InvoicePositionId.HasValue)
                {
                    this.RemoveInvoicePositionIfExists(creditNotePositionItem.InvoicePositionId.Value);
                }
            }
        }

        private void RemoveInvoicePositionIfExists(long invoicePositionId)
        {
            // Matches are collected first and removed afterwards, because removing from the list
            // while the foreach enumerates it would break the enumeration. Every matching item is
            // removed, not only the first.
            var itemsToRemove = new List<CreditNoteAddPositionDialogPositionItem>();
            foreach (var creditNoteAddPositionDialogPositionItem in this)
            {
                if (creditNoteAddPositionDialogPositionItem.InvoicePositionId == invoicePositionId)
                {
                    itemsToRemove.Add(creditNoteAddPositionDialogPositionItem);
                }
            }
            foreach (var item in itemsToRemove)
            {
                this.Remove(item);
            }
        }
    }

    [Serializable]
    public class CreditNoteAddPositionDialogPositionItem : BusinessBase<CreditNoteAddPositionDialogPositionItem>
    {
        private static readonly PropertyInfo<Quantity> QuantityTotalProperty =
            RegisterProperty<Quantity>(p => p.QuantityTotal);

        private static readonly PropertyInfo<Quantity> QuantityForCreditNoteProperty =
            RegisterProperty<Quantity>(p => p.QuantityForCreditNote);

        private static readonly PropertyInfo<string> ArticleNumberProperty =
            RegisterProperty<string>(p => p.ArticleNumber);

        private static readonly PropertyInfo<bool> PutToCreditNoteProperty =
            RegisterProperty<bool>(p => p.PutToCreditNote);

        /// <summary>
        /// Child_Create never sets this flag, so it stays false unless a caller sets it.
        /// </summary>
        private static readonly PropertyInfo<bool> IsAlreayInCreditNoteProperty =
            RegisterProperty<bool>(p => p.IsAlreayInCreditNote);

        private static readonly PropertyInfo<long> InvoicePositionIdProperty =
            RegisterProperty<long>(p => p.InvoicePositionId);

        private static readonly PropertyInfo<List<InvoicePosition>> InvoicePositionsProperty =
            RegisterProperty<List<InvoicePosition>>(p => p.InvoicePositions);

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);

        public Quantity QuantityTotal
        {
            get { return this.GetProperty(QuantityTotalProperty); }
            set { this.SetProperty(QuantityTotalProperty, value); }
        }

        public Quantity QuantityForCreditNote
        {
            get { return this.GetProperty(QuantityForCreditNoteProperty); }
            // While the position is already in a credit note, an assignment is silently ignored
            // rather than rejected with an error.
            set
            {
                if (this.IsAlreayInCreditNote)
                {
                    return;
                }
                this.SetProperty(QuantityForCreditNoteProperty, value);
            }
        }

        public string ArticleNumber
        {
            get { return this.GetProperty(ArticleNumberProperty); }
            set { this.SetProperty(ArticleNumberProperty, value); }
        }

        public bool PutToCreditNote
        {
            get { return this.GetProperty(PutToCreditNoteProperty); }
            // Same guard as for QuantityForCreditNote: the selection cannot change for a position
            // that is already credited.
            set
            {
                if (this.IsAlreayInCreditNote)
                {
                    return;
                }
                this.SetProperty(PutToCreditNoteProperty, value);
            }
        }

        public bool IsAlreayInCreditNote
        {
            get { return this.GetProperty(IsAlreayInCreditNoteProperty); }
            set { this.SetProperty(IsAlreayInCreditNoteProperty, value); }
        }

        public long InvoicePositionId
        {
            get { return this.GetProperty(InvoicePositionIdProperty); }
            set { this.SetProperty(InvoicePositionIdProperty, value); }
        }

        public List<InvoicePosition> InvoicePositions
        {
            get { return this.GetProperty(InvoicePositionsProperty); }
            set { this.SetProperty(InvoicePositionsProperty, value); }
        }

        public long IndentId
        {
            get { return this.GetProperty(IndentIdProperty); }
            set { this.SetProperty(IndentIdProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityAlreadyRedeliveredProperty =
            RegisterProperty<Quantity>(p => p.QuantityAlreadyRedelivered);

        public Quantity QuantityAlreadyRedelivered
        {
            get { return this.GetProperty(QuantityAlreadyRedeliveredProperty); }
            set { this.SetProperty(QuantityAlreadyRedeliveredProperty, value); }
        }

        private static readonly PropertyInfo<decimal> AmountAlreadyCreditedProperty =
            RegisterProperty<decimal>(p => p.AmountAlreadyCredited);

        public decimal AmountAlreadyCredited
        {
            get { return this.GetProperty(AmountAlreadyCreditedProperty); }
            set { this.SetProperty(AmountAlreadyCreditedProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SellingPriceForCreditNoteMaxProperty =
            RegisterProperty<decimal>(p => p.SellingPriceForCreditNoteMax);

        public decimal SellingPriceForCreditNoteMax
        {
            get { return this.GetProperty(SellingPriceForCreditNoteMaxProperty); }
            set { this.SetProperty(SellingPriceForCreditNoteMaxProperty, value); }
        }

        /// <summary>
        /// Fills the item from the root invoice position. QuantityForCreditNote defaults to the
        /// invoice quantity minus what is already on credit notes. SellingPriceForCreditNoteMax is
        /// the selling price minus the amount already credited, so a price of 100 with 40 credited
        /// gives 60. The guarded setters take effect here because IsAlreayInCreditNote is still
        /// false.
        /// </summary>
        private void Child_Create(InvoicePosition invoicePosition)
        {
            this.QuantityTotal = invoicePosition.Quantity;
            this.QuantityForCreditNote = invoicePosition.Quantity - invoicePosition.QuantityOnCreditNotes;

            // Every new item starts out selected for the credit note.
            this.PutToCreditNote = true;
            this.InvoicePositionId = invoicePosition.PrimaryId;
            this.ArticleNumber = invoicePosition.MyArticleNumber;

            this.QuantityAlreadyRedelivered = invoicePosition.QuantityOnCreditNotes;
            this.AmountAlreadyCredited = invoicePosition.AmountOnCreditNotes;
            this.SellingPriceForCreditNoteMax = invoicePosition.SellingPrice - invoicePosition.AmountOnCreditNotes;

            // The list starts with the root position itself; DataPortal_Create appends that root's
            // child positions later.
            this.InvoicePositions = new List<InvoicePosition>();
            this.InvoicePositions.Add(invoicePosition);
        }

        /// <summary>
        /// Child factory; the invoice position is passed through to Child_Create.
        /// </summary>
        public static CreditNoteAddPositionDialogPositionItem Create(InvoicePosition invoicePosition)
        {
            return DataPortal.CreateChild<CreditNoteAddPositionDialogPositionItem>(invoicePosition);
        }
    }
}
