/*
 * Represents one storage area in the stock receipt dialog: the quantity to book there and the
 * quantity already on it. QuantityToBook is the only managed property, so it alone takes part in
 * rules and change tracking. Setting it is silently ignored while Usable is false. Create builds a
 * new item through the data portal in a given unit, starts both quantities at zero, and gives the
 * item a negative temporary id.
 */
using System;
using Csla;
using JetBrains.Annotations;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable]
    public class StockReceiptDialogStorageAreaItem : DisposableBusinessBase<StockReceiptDialogStorageAreaItem>
    {
        private static readonly PropertyInfo<Quantity> QuantityToBookProperty =
            RegisterProperty(p => p.QuantityToBook);
        public Quantity QuantityToBook
        {
            get { return GetProperty(QuantityToBookProperty); }
            set
            {
                // The value is ignored, not rejected: no rule runs and no change is raised while
                // Usable is false.
                if(!Usable)
                    return;
                SetProperty(QuantityToBookProperty, value);
            }
        }

        private int _storageAreaId;
        public int StorageAreaId
        {
            get { return _storageAreaId; }
            internal set { _storageAreaId = value; }
        }

        private string _storageAreaName;
        public string StorageAreaName
        {
            get { return _storageAreaName; }
            internal set { _storageAreaName = value; }
        }

        private Quantity _quantityOnArea;
        public Quantity QuantityOnArea
        {
            get { return _quantityOnArea; }
            internal set { _quantityOnArea = value; }
        }
        private bool _isReservedForThisArticle;
        public bool IsReservedForThisArticle
        {
            get { return _isReservedForThisArticle; }
            internal set { _isReservedForThisArticle = value; }
        }

        /// <summary>
        /// Plain field, so toggling it raises no change notification; it only gates the
        /// QuantityToBook setter.
        /// </summary>
        private bool _usable = true;
        public bool Usable
        {
            get { return _usable; }
            set { _usable = value; }
        }


        private StockReceiptDialogStorageAreaItem() { }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToBookProperty) {Priority = 0});
        }

        /// <summary>
        /// Static, so it is shared by every instance. Each Child_Create decrements it, giving new
        /// items ids of -1, -2, -3 and so on within the process.
        /// </summary>
        private static int _lastNewId;

        public static StockReceiptDialogStorageAreaItem Create([NotNull] Unit initialUnit)
        {
            return DataPortal.CreateChild<StockReceiptDialogStorageAreaItem>(initialUnit);
        }

        /// <summary>
        /// QuantityToBook is set through its public setter, which works here because Usable starts
        /// true. Both quantities are set before base.Child_Create runs.
        /// </summary>
        protected void Child_Create([NotNull] Unit initialUnit)
        {
            QuantityToBook = new Quantity(0, initialUnit);
            QuantityOnArea = new Quantity(0, initialUnit);
            _lastNewId--;
            _storageAreaId = _lastNewId;
            base.Child_Create();
        }
    }
}
