/*
 * Models one customer's entry in the special-price dialog: a customer id and name plus a child
 * list of price rows. Instances come from CreateNew or FetchItem through the CSLA child data
 * portal, and Child_Fetch fills the id and name. CopyRelaysFromArticle climbs from this item to
 * its company list and then to that list's color/size item. It loads that variant's relay list by
 * LacsId and replaces the prices with one row per selling relay.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;


namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogCompanyItem : DisposableBusinessBase<ArticleAssignedSpecialPriceDialogCompanyItem>
    {
        private static readonly PropertyInfo<ArticleAssignedSpecialPriceDialogPriceList> PricesProperty =
            RegisterProperty<ArticleAssignedSpecialPriceDialogPriceList>(p => p.Prices, RelationshipTypes.Child);

        private static readonly PropertyInfo<long> CustomerIdProperty =
            RegisterProperty<long>(p => p.CustomerId);

        private static readonly PropertyInfo<string> CustomerNameProperty =
            RegisterProperty<string>(p => p.CustomerName);

        /// <summary>
        /// Created on first read, so an item that never had prices loaded still returns an empty
        /// list instead of null.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogPriceList Prices
        {
            get
            {
                if (!FieldManager.FieldExists(PricesProperty))
                {
                    LoadProperty(PricesProperty, ArticleAssignedSpecialPriceDialogPriceList.CreateNew());
                }
                return GetProperty(PricesProperty);
            }
        }

        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
            set { SetProperty(CustomerIdProperty, value); }
        }

        public string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); }
            set { SetProperty(CustomerNameProperty, value); }
        }

        private ArticleAssignedSpecialPriceDialogCompanyItem()
        { }

        public void Child_Fetch(long customerId, string customerName)
        {
            // Assigns through the public setters while skipping the checks SetProperty normally
            // runs during a fetch.
            using (BypassPropertyChecks)
            {
                CustomerId = customerId;
                CustomerName = customerName;
            }
        }

        public static ArticleAssignedSpecialPriceDialogCompanyItem CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogCompanyItem>();
        }

        
        public static ArticleAssignedSpecialPriceDialogCompanyItem FetchItem(long customerId, string customerName)
        {
            return DataPortal.FetchChild<ArticleAssignedSpecialPriceDialogCompanyItem>(customerId, customerName);
        }

        public void CopyRelaysFromArticle()
        {
            // Returns without touching the prices when the item is not in a company list, or that
            // list has no color/size item as parent.
            var parent = Parent as ArticleAssignedSpecialPriceDialogCompanyList;
            if (parent == null)
                return;

            var parentParent = parent.GetParent();
            if (parentParent == null)
                return;

            RelayList relayList = RelayList.GetList(parentParent.LacsId);
            // An empty relay list returns before Clear, so existing prices survive. If relays
            // exist but none is selling, the prices are cleared and left empty.
            if (relayList.Count == 0)
                return;
            Prices.Clear();

            foreach (var relay in relayList)
            {
                // Only selling relays become rows: three relays, two of them selling, give two
                // price rows.
                if(!relay.IsSellingRelay)
                    continue;

                var price = Prices.AddNew();
                price.Quantity = relay.AmountOfUnits;
                price.Price = relay.Price;
                price.IsCompletePrice = relay.IsCompletePrice;
            }
        }
    }
}
