/*
 * Models one storage area within a stock-receipt booking: a managed, user-editable quantity to
 * book, plus plain fields describing the area, its current stock and whether it is reserved for
 * the article. The list fills the descriptive fields and then calls MarkAsOld, after which
 * StorageAreaName can no longer change. The item marks itself as a child, so it is saved only
 * through its parent list.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog
{
    [System.Serializable()]
    public class BookStockReceiptWithoutOrderDialogStorageAreaItem :
        DisposableBusinessBase<BookStockReceiptWithoutOrderDialogStorageAreaItem>
    {
        // properties
        private static readonly PropertyInfo<Quantity> QuantityToBookProperty = Csla.BusinessBase<BookStockReceiptWithoutOrderDialogStorageAreaItem>.RegisterProperty<Quantity>(p => p.QuantityToBook);

        // editable, quantity to book
        public Quantity QuantityToBook
        {
            get
            {
                return GetProperty<Quantity>(QuantityToBookProperty);
            }
            set
            {
                // Writes are silently ignored while Usable is false, so the dialog can lock an
                // area without the binding raising an error.
                if (!Usable) return;

                SetProperty<Quantity>(QuantityToBookProperty, value);
            }
        }


        // non-editable	properties
        private int storageAreaId;
        /// <summary>
        /// These descriptive values live in plain fields rather than registered properties, so
        /// setting them raises no PropertyChanged and does not make the item dirty.
        /// </summary>
        public int StorageAreaId
        {
            get
            {
                return storageAreaId;
            }
            internal set
            {
                storageAreaId = value;
            }
        }

        private string storageAreaName;
        public string StorageAreaName
        {
            get
            {
                return storageAreaName;
            }
            set
            {
                // The name is accepted only while the item is new; once MarkAsOld has run,
                // assignments are dropped without notice.
                if (!IsNew) return;
                storageAreaName = value;
            }
        }

        private Quantity quantityOnArea;
        public Quantity QuantityOnArea
        {
            get
            {
                return quantityOnArea;
            }
            internal set
            {
                quantityOnArea = value;
            }
        }

        private bool isReservedForThisArticle;
        public bool IsReservedForThisArticle
        {
            get
            {
                return isReservedForThisArticle;
            }
            internal set
            {
                isReservedForThisArticle = value;
            }
        }

        // usable for editing
        private bool usable = true;
        public bool Usable
        {
            get { return usable; }
            set { usable = value; }
        }

        private string notice;
        public string Notice
        {
            get { return notice; }
            set { notice = value; }
        }


        // constructor
        public BookStockReceiptWithoutOrderDialogStorageAreaItem()
        {
            MarkAsChild();
        }


        // this is needed for de-/serialization
        protected override object GetIdValue()
        {
            return StorageAreaId;
        }

        public void BindEventHandler()
        {
            // no property changed handlers needed
        }

        public void MarkAsOld()
        {
            // Exposes the protected MarkOld so the filling list can make a freshly added item
            // count as existing and unchanged.
            MarkOld();
        }
    }
}
