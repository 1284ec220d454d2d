/*
 * Acts as the root of the special-price dialog for one article. It holds a tree of color/size
 * variants, each with company and price-group lists of price rows. Beside the tree sits a flat
 * SpecialPriceList mirroring the stored records, plus id-keyed name lookups. Save first pushes
 * tree edits into the flat list, then saves that list and reloads the whole object by article id.
 * UseForAllColorSizes copies one variant's customer prices onto every other variant.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogObject : DisposableBusinessBase<ArticleAssignedSpecialPriceDialogObject>
    {
        private static readonly PropertyInfo<ArticleAssignedSpecialPriceDialogColorSizeList> ColorSizeListProperty =
            RegisterProperty<ArticleAssignedSpecialPriceDialogColorSizeList>(p => p.ColorSizeList, RelationshipTypes.Child);

        private static readonly PropertyInfo<SpecialPriceList> SpecialPricesProperty =
            RegisterProperty<SpecialPriceList>(p => p.SpecialPrices, RelationshipTypes.Child);

        /// <summary>
        /// These lookups all start empty in the constructor. Their setters are private, so other
        /// code in the assembly can add entries but not replace the dictionaries.
        /// </summary>
        internal Dictionary<long, CustomerItem> CustomerNameList { get; private set; }
        internal Dictionary<long, string> PriceGroupNameList { get; private set; }
        internal Dictionary<long, string> SizeNameList { get; private set; }
        internal Dictionary<long, string> ColorNameList { get; private set; }
        internal Dictionary<long, LacsItem> LacsList { get; private set; }

        /// <summary>
        /// Save reloads by this id, so it must be set before saving.
        /// </summary>
        public long ArticleId { get; internal set; }
        public string ArticleName { get; internal set; }

        public ArticleAssignedSpecialPriceDialogColorSizeList ColorSizeList
        {
            get
            {
                if (!FieldManager.FieldExists(ColorSizeListProperty))
                {
                    LoadProperty(ColorSizeListProperty, ArticleAssignedSpecialPriceDialogColorSizeList.CreateNew());
                }
                return GetProperty(ColorSizeListProperty);
            }
        }

        public SpecialPriceList SpecialPrices
        {
            get
            {
                if (!FieldManager.FieldExists(SpecialPricesProperty))
                {
                    LoadProperty(SpecialPricesProperty, SpecialPriceList.CreateNew());
                }
                return GetProperty(SpecialPricesProperty);
            }
        }

        private ArticleAssignedSpecialPriceDialogObject()
        {
            CustomerNameList = new Dictionary<long, CustomerItem>();
            SizeNameList = new Dictionary<long, string>();
            ColorNameList = new Dictionary<long, string>();
            LacsList = new Dictionary<long, LacsItem>();
            PriceGroupNameList = new Dictionary<long, string>();
        }


        /// <summary>
        /// Skips the variant whose LacsId matches the source, so the source is never cleared. Every
        /// other variant's company list is emptied and rebuilt from copies made with AddNew, so the
        /// copies are new rows. PrepareForTransfer then adds them as new records, and the cleared
        /// rows' records become unreachable and are deleted. Price groups are not copied.
        /// </summary>
        public void UseForAllColorSizes(ArticleAssignedSpecialPriceDialogColorSizeItem sourceColorSizeItem)
        {
            foreach (var item in ColorSizeList)
            {
                if(item.LacsId == sourceColorSizeItem.LacsId)
                    continue;
                item.CompanyList.Clear();
                foreach (var customer in sourceColorSizeItem.CompanyList)
                {
                    var newCustomer = item.CompanyList.AddNew();
                    newCustomer.CustomerId = customer.CustomerId;
                    newCustomer.CustomerName = customer.CustomerName;
                    foreach (var price in customer.Prices)
                    {
                        var newPrice = newCustomer.Prices.AddNew();
                        newPrice.Quantity = price.Quantity;
                        newPrice.Price = price.Price;
                        newPrice.IsCompletePrice = price.IsCompletePrice;
                        newPrice.ValidFrom = price.ValidFrom;
                        newPrice.ValidTill = price.ValidTill;
                    }
                }
            }
        }

        #region Factory

        public static ArticleAssignedSpecialPriceDialogObject GetByArticleId(long articleId, Language language)
        {
            return ArticleAssignedSpecialPriceDialogObjectGetByArticleIdCommand.Execute(articleId, language);
        }

        /// <summary>
        /// PrepareForTransfer must run before SpecialPrices.Save, or tree edits are lost. The
        /// returned object is a fresh load in the default language, whatever language was used
        /// before; callers should switch to it.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogObject Save()
        {
            PrepareForTransfer();
            SpecialPrices.Save();
            return GetByArticleId(ArticleId, Language.DefaultLanguage);
        }

        private void PrepareForTransfer()
        {
            // Collects the SpecialPriceIds of stored rows still in the tree; the removal loop
            // below keeps exactly these.
            var oldItems = new List<long>();
            foreach (var colorSizeItem in ColorSizeList)
            {
                foreach (var companyItem in colorSizeItem.CompanyList)
                {
                    foreach (var price in companyItem.Prices)
                    {
                        // A new row becomes a new record carrying the customer and the variant's
                        // LacsId; the nullable dates are cast to PODate.
                        if (price.IsNew)
                        {
                            var newPrice = SpecialPrices.AddNew();
                            newPrice.CustomerId = companyItem.CustomerId;
                            newPrice.LacsId = colorSizeItem.LacsId;
                            newPrice.Price = price.Price;
                            newPrice.Quantity = price.Quantity;
                            newPrice.IsCompletePrice = price.IsCompletePrice;
                            newPrice.ValidFrom = (PODate) price.ValidFrom;
                            newPrice.ValidTill = (PODate) price.ValidTill;
                            continue;
                        }
                        // Each existing row is recorded even when unchanged so its record is not
                        // deleted. Only dirty rows are copied onto the record found by
                        // SpecialPriceId, e.g. an edited price on row 42 updates record 42.
                        oldItems.Add(price.SpecialPriceId);
                        if (!price.IsDirty)
                            continue;
                        var oldPrice = SpecialPrices.GetItem(price.SpecialPriceId);
                        oldPrice.Price = price.Price;
                        oldPrice.Quantity = price.Quantity;
                        oldPrice.IsCompletePrice = price.IsCompletePrice;
                        oldPrice.ValidFrom = (PODate) price.ValidFrom;
                        oldPrice.ValidTill = (PODate) price.ValidTill;
                    }
                }
                // Same as the customer loop, but new records carry PriceGroupSignId instead of
                // CustomerId.
                foreach (var priceGroup in colorSizeItem.PriceGroupList)
                {
                    foreach (var price in priceGroup.Prices)
                    {
                        if (price.IsNew)
                        {
                            var newPrice = SpecialPrices.AddNew();
                            newPrice.PriceGroupSignId = priceGroup.PriceGroupSignId;
                            newPrice.LacsId = colorSizeItem.LacsId;
                            newPrice.Price = price.Price;
                            newPrice.Quantity = price.Quantity; 
                            newPrice.IsCompletePrice = price.IsCompletePrice;
                            newPrice.ValidFrom = (PODate) price.ValidFrom;
                            newPrice.ValidTill = (PODate)price.ValidTill;
                            continue;
                        }
                        oldItems.Add(price.SpecialPriceId);
                        if (!price.IsDirty)
                            continue;
                        var oldPrice = SpecialPrices.GetItem(price.SpecialPriceId);
                        oldPrice.Price = price.Price;
                        oldPrice.Quantity = price.Quantity;
                        oldPrice.IsCompletePrice = price.IsCompletePrice;
                        oldPrice.ValidFrom = (PODate)price.ValidFrom;
                        oldPrice.ValidTill = (PODate)price.ValidTill;
                    }
                }
            }

            // Runs backwards so removals do not shift indexes still to be visited. Stored records
            // no longer reachable from the tree are removed, and saving the list then deletes
            // them. Records added above are new and so skipped, and so are the prices of variants not in
            // the list, which the tree does not show.
            for (int i = SpecialPrices.Count - 1; i >= 0; i--)
            {
                var item = SpecialPrices[i];
                if (item.IsNew)
                    continue;
                if (oldItems.Contains(item.SpecialPriceId))
                    continue;
                if (ColorSizeList.GetItem(item.LacsId) == null)
                    continue;
                SpecialPrices.Remove(item);
            }
        }
        
        /// <summary>
        /// Exposes CSLA's MarkOld to code in the assembly, flagging the object as not new and not
        /// dirty.
        /// </summary>
        internal void MarkAsOld()
        {
            MarkOld();
        }

        /// <summary>
        /// Creates a root object through DataPortal.Create, unlike the child items, which use
        /// CreateChild.
        /// </summary>
        public static ArticleAssignedSpecialPriceDialogObject CreateNew()
        {
            return DataPortal.Create<ArticleAssignedSpecialPriceDialogObject>();
        }
        #endregion

        /// <summary>
        /// Pairs a color id with a size id; stored as the values of LacsList.
        /// </summary>
        [Serializable]
        internal class LacsItem
        {
            public LacsItem(long colorId, long sizeId)
            {
                ColorId = colorId;
                SizeId = sizeId;
            }

            public long SizeId { get; private set; }
            public long ColorId { get; private set; }
        }

        [Serializable]
        internal class CustomerItem
        {
            public CustomerItem(string name)
            {
                Name = name;
            }
            public string Name { get; private set; }
        }
    }
}
