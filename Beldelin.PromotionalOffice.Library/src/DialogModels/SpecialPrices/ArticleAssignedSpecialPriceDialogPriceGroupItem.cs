/*
 * Represents one price group inside the special price dialog, identified by a sign id and name and
 * owning a child list of prices. FetchItem fills id and name through Child_Fetch, while CreateNew
 * makes an empty item. CopyRelaysFromArticle walks up through the owning group list to its
 * color/size item, loads that item's relays and rebuilds Prices from the selling ones.
 */
using System;
using Csla.Core;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Extensions;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogPriceGroupItem : DisposableBusinessBase<ArticleAssignedSpecialPriceDialogPriceGroupItem>
    {
        /// <summary>
        /// The list is created on first read through LoadProperty, which stores it without running
        /// the setter's change checks.
        /// </summary>
        private static PropertyInfo<ArticleAssignedSpecialPriceDialogPriceList> PricesProperty = RegisterProperty<ArticleAssignedSpecialPriceDialogPriceList>(p => p.Prices, RelationshipTypes.Child);
        public ArticleAssignedSpecialPriceDialogPriceList Prices
        {
            get 
            {
                if (!FieldManager.FieldExists(PricesProperty)) 
                    LoadProperty(PricesProperty, ArticleAssignedSpecialPriceDialogPriceList.CreateNew());
                return GetProperty(PricesProperty); 
            }
        }

        private static PropertyInfo<long> PriceGroupSignIdProperty = RegisterProperty<long>(p => p.PriceGroupSignId);
        public long PriceGroupSignId
        {
            get { return GetProperty(PriceGroupSignIdProperty); }
            set { SetProperty(PriceGroupSignIdProperty, value); }
        }

        private static PropertyInfo<string> PriceGroupSignNameProperty = RegisterProperty<string>(p => p.PriceGroupSignName);
        public string PriceGroupSignName
        {
            get { return GetProperty(PriceGroupSignNameProperty); }
            set { SetProperty(PriceGroupSignNameProperty, value); }
        }

        /// <summary>
        /// Private, so instances come only from the data portal factory methods below.
        /// </summary>
        private ArticleAssignedSpecialPriceDialogPriceGroupItem()
        {
        }

        /// <summary>
        /// Called by FetchChild in FetchItem; property checks are bypassed while the two values are
        /// stored.
        /// </summary>
        public void Child_Fetch(long priceGroupSignId, string priceGroupSignName)
        {
            using (BypassPropertyChecks)
            {
                PriceGroupSignId = priceGroupSignId;
                PriceGroupSignName = priceGroupSignName;
            }
        }

        public static ArticleAssignedSpecialPriceDialogPriceGroupItem CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogPriceGroupItem>();
        }

        public static ArticleAssignedSpecialPriceDialogPriceGroupItem FetchItem(long priceGroupSignId, string priceGroupSignName)
        {
            return DataPortal.FetchChild<ArticleAssignedSpecialPriceDialogPriceGroupItem>(priceGroupSignId, priceGroupSignName);
        }

        /// <summary>
        /// Does nothing unless this item sits in a price group list whose parent is a color/size
        /// item.
        /// </summary>
        public void CopyRelaysFromArticle()
        {
            var parentList = this.Parent as ArticleAssignedSpecialPriceDialogPriceGroupList;
            if (parentList != null)
            {
                var parent = parentList.GetParent();
                if (parent != null)
                {
                    var articleRelays = RelayList.GetList(parent.LacsId);
                    // Existing prices are kept when the article has no relays. If relays exist but
                    // none are selling relays, Prices ends up empty.
                    if (articleRelays.Count > 0)
                    {
                        this.Prices.Clear();
                        foreach (var articleRelay in articleRelays)
                        {
                            // Only selling relays are copied, each giving one new price with its
                            // quantity, price and complete-price flag.
                            if (articleRelay.IsSellingRelay)
                            {
                                var newImport = this.Prices.AddNew();
                                newImport.Quantity = articleRelay.AmountOfUnits;
                                newImport.Price = articleRelay.Price;
                                newImport.IsCompletePrice = articleRelay.IsCompletePrice;
                            }
                        }
                    }
                }
            }
        }
    }
}
