/*
 * Holds the state of a dialog for adding an article color/size combination and recalculates tier
 * prices whenever something in it changes. Setting SelectedColorSize, or any change in a child,
 * reaches OnChildChanged, which ignores status-only notifications, blocks re-entry and then runs
 * CalculatePrices over QuantityPriceList. QuantityPriceList is not created lazily, so
 * InitQuantityPriceList has to run before a color size is selected. GetCopy builds a new dialog
 * object in that order and copies only the quantities of the price items.
 */
using System;
using System.Collections.Generic;
using Csla.Core;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    [Serializable()]
    public class AddCombinationDialogObject : BusinessBase<AddCombinationDialogObject>
    {
        #region Properties
        /// <summary>
        /// Created on first read, so this getter never returns null.
        /// </summary>
        private static readonly PropertyInfo<PossibleColorSizeList> PossibleColorSizesProperty = RegisterProperty<PossibleColorSizeList>(c => c.PossibleColorSizes);
        public PossibleColorSizeList PossibleColorSizes
        {
            get
            {
                if (!FieldManager.FieldExists(PossibleColorSizesProperty))
                {
                    LoadProperty(PossibleColorSizesProperty, new PossibleColorSizeList());
                }
                return GetProperty(PossibleColorSizesProperty);
            }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(c => c.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<PossibleColorSize> SelectedColorSizeProperty = RegisterProperty<PossibleColorSize>(c => c.SelectedColorSize);
        public PossibleColorSize SelectedColorSize
        {
            get { return GetProperty(SelectedColorSizeProperty); }
            set
            {
                SetProperty(SelectedColorSizeProperty, value);
                // Passing null skips the property-name filter and forces a price recalculation for
                // the new selection.
                OnChildChanged(null);
            }
        }

        private static readonly PropertyInfo<bool> IsProductionArticleProperty = RegisterProperty<bool>(c => c.IsProductionArticle);
        public bool IsProductionArticle
        {
            get { return GetProperty(IsProductionArticleProperty); }
            set { SetProperty(IsProductionArticleProperty, value); }
        }

        private static readonly PropertyInfo<QuantityPriceItemList> QuantityPriceListProperty = RegisterProperty<QuantityPriceItemList>(c => c.QuantityPriceList);
        public QuantityPriceItemList QuantityPriceList
        {
            get { return GetProperty(QuantityPriceListProperty); }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(c => c.ArticleId);
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleGroupStringProperty = RegisterProperty<string>(c => c.ArticleGroupString);
        public string ArticleGroupString
        {
            get { return GetProperty(ArticleGroupStringProperty); }
            set { SetProperty(ArticleGroupStringProperty, value); }
        }
        #endregion

        #region SellingPriceBaseQuantity
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(c => c.SellingPriceBaseQuantity);
        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Set while a recalculation runs, so that price changes raised from inside CalculatePrices
        /// do not start another nested recalculation.
        /// </summary>
        bool childChangeInProgress;
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            // Changes to status properties such as IsDirty or IsValid do not alter prices and are
            // ignored.
            if (e != null && e.PropertyChangedArgs != null && !string.IsNullOrEmpty(e.PropertyChangedArgs.PropertyName))
            {
                List<string> dontHandleProperties = new List<string> { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                if (dontHandleProperties.Contains(e.PropertyChangedArgs.PropertyName))
                {
                    return;
                }
            }
            if (!childChangeInProgress)
            {
                childChangeInProgress = true;
                base.OnChildChanged(e);
                CalculatePrices(QuantityPriceList);
                childChangeInProgress = false;
            }
        }

        /// <summary>
        /// Does nothing without a selected color size. Each item's total price is built per base
        /// quantity, child elements are then given the list, and finally the total is turned back
        /// into a price per base quantity. For example, a quantity of 500 with a base of 100 gives
        /// 5 units; a relay price of 2 gives a total of 10, which is then divided back by 5.
        /// </summary>
        private void CalculatePrices(QuantityPriceItemList quantityList)
        {
            PossibleColorSize pcs = SelectedColorSize;
            if (pcs == null)
            {
                return;
            }
            foreach (QuantityPriceItem item in quantityList)
            {
                // Menge nach Verkaufspreisbasis ausgerichtet
                decimal baseQuantity = item.Quantity / pcs.SellingPriceBaseQuantity;
                // Relay sucht absolut ausgerichtete items
                decimal price = pcs.ArticleSellingRelays.GetPrice(baseQuantity, true);
                // Preis umrechnen auf Staffelmenge
                item.Price = price * baseQuantity;
            }

            foreach (ChildElement child in pcs.Childs)
            {
                // Children receive a quantity of 1, in the unit of this object's
                // SellingPriceBaseQuantity, for both quantity arguments.
                child.CalculatePrice(quantityList, new Quantity(1, SellingPriceBaseQuantity.Unit), new Quantity(1, SellingPriceBaseQuantity.Unit));
            }
            foreach (QuantityPriceItem item in quantityList)
            {
                // Items with a zero quantity are skipped to avoid dividing by zero, and they keep
                // their total price.
                if (item.Quantity.Amount != 0)
                {
                    item.Price = item.Price / (item.Quantity / pcs.SellingPriceBaseQuantity);
                }
            }
        }
        #endregion

        public AddCombinationDialogObject GetCopy()
        {
            AddCombinationDialogObject result = new AddCombinationDialogObject();
            result.ArticleId = ArticleId;
            result.ArticleName = ArticleName;
            result.IsProductionArticle = IsProductionArticle;
            result.SellingPriceBaseQuantity = SellingPriceBaseQuantity;
            // Must come before SelectedColorSize is set, because that setter recalculates over
            // QuantityPriceList.
            result.InitQuantityPriceList(QuantityPriceList.InitialUnit);
            result.SelectedColorSize = SelectedColorSize;
            result.PossibleColorSizes.CopyFrom(PossibleColorSizes);
            foreach (QuantityPriceItem quantityPriceItem in QuantityPriceList)
            {
                QuantityPriceItem newItem = result.QuantityPriceList.AddNew();
                // Only the quantity is copied; prices are not carried over.
                newItem.Quantity = quantityPriceItem.Quantity;
            }
            return result;
        }

        /// <summary>
        /// Replaces any existing price list with an empty one in the given unit.
        /// </summary>
        public void InitQuantityPriceList(Unit articleBaseUnit)
        {
            LoadProperty(QuantityPriceListProperty, new QuantityPriceItemList(articleBaseUnit));
        }
    }
}
