/*
 * Models one color-size variant of an article in the special-price dialog, together with the list
 * that holds such variants. Each item carries its identifying ids and display names, filled once
 * through FetchItem and Child_Fetch. It also owns two child lists, one of companies and one of
 * price groups, each created empty on first access. The list creates new items for AddNewCore and
 * finds items either by their LacsId or by a color and size pair, returning null when nothing
 * matches.
 */
using Beldelin.PromotionalOffice.Common;
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    /// <summary>
    /// A CSLA child object whose private constructor forces creation through CreateNew or
    /// FetchItem, so the data portal runs the matching child method.
    /// </summary>
    [System.Serializable]
    public class ArticleAssignedSpecialPriceDialogColorSizeItem : DisposableBusinessBase<ArticleAssignedSpecialPriceDialogColorSizeItem>
    {
        #region basic Properties

        #region LacsId Property

        private static readonly PropertyInfo<long> LacsIdProperty = RegisterProperty<long>(p => p.LacsId);

        public long LacsId
        {
            get { return GetProperty(LacsIdProperty); }
            set { SetProperty(LacsIdProperty, value); }
        }

        #endregion

        #region ColorId Property

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);

        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        #endregion

        #region SizeId Property

        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);

        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        #endregion

        #region ColorName Property

        private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);

        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            set { SetProperty(ColorNameProperty, value); }
        }

        #endregion

        #region SizeName Property

        private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);

        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            set { SetProperty(SizeNameProperty, value); }
        }

        #endregion


        #endregion

        #region complex properties

        #region CompanyList Property

        /// <summary>
        /// Registered as lazy-loaded, so the field does not exist until the getter below first
        /// creates it.
        /// </summary>
        private static readonly PropertyInfo<ArticleAssignedSpecialPriceDialogCompanyList> CompanyListProperty =
            RegisterProperty<ArticleAssignedSpecialPriceDialogCompanyList>(p => p.CompanyList, RelationshipTypes.LazyLoad);

        public ArticleAssignedSpecialPriceDialogCompanyList CompanyList
        {
            get
            {
                // On first read an empty company list is loaded into the field, and later reads
                // return that same list, so companies the caller adds stay attached to this
                // variant.
                if (!FieldManager.FieldExists(CompanyListProperty))
                {
                    LoadProperty(CompanyListProperty, ArticleAssignedSpecialPriceDialogCompanyList.CreateNew());
                }

                return GetProperty(CompanyListProperty);
            }
        }

        #endregion

        #region PriceGroupList Property

        private static readonly PropertyInfo<ArticleAssignedSpecialPriceDialogPriceGroupList> PriceGroupListProperty =
            RegisterProperty<ArticleAssignedSpecialPriceDialogPriceGroupList>(p => p.PriceGroupList, RelationshipTypes.LazyLoad);

        public ArticleAssignedSpecialPriceDialogPriceGroupList PriceGroupList
        {
            get
            {
                // Same lazy pattern as CompanyList: an empty price group list is created once and
                // then reused.
                if (!FieldManager.FieldExists(PriceGroupListProperty))
                {
                    LoadProperty(PriceGroupListProperty, ArticleAssignedSpecialPriceDialogPriceGroupList.CreateNew());
                }

                return GetProperty(PriceGroupListProperty);
            }
        }

        #endregion

        #endregion

        #region constructors

        private ArticleAssignedSpecialPriceDialogColorSizeItem()
        { 
            /* require use of factory method */ 
        }

        /// <summary>
        /// The 'as' cast yields null when the item has no parent or the parent is of another type.
        /// </summary>
        private ArticleAssignedSpecialPriceDialogColorSizeList MyList
        {
            get { return Parent as ArticleAssignedSpecialPriceDialogColorSizeList; }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Invoked by the data portal for FetchItem, with the five arguments arriving in the order
        /// FetchItem packs them.
        /// </summary>
        private void Child_Fetch(long lacsId, long colorId, string colorName, long sizeId, string sizeName)
        {
            // Property checks are bypassed so these initial values are stored without running
            // authorization or business rules on each assignment.
            using (BypassPropertyChecks)
            {
                LacsId = lacsId;
                ColorId = colorId;
                ColorName = colorName;
                SizeId = sizeId;
                SizeName = sizeName;
            }
        }

        public static ArticleAssignedSpecialPriceDialogColorSizeItem CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogColorSizeItem>();
        }

        public static ArticleAssignedSpecialPriceDialogColorSizeItem FetchItem(long lacsId,
                                                                               long colorId, string colorName,
                                                                               long sizeId, string sizeName)
        {
            // The array elements are passed to Child_Fetch by position, so their order must stay
            // lacsId, colorId, colorName, sizeId, sizeName.
            return DataPortal.FetchChild<ArticleAssignedSpecialPriceDialogColorSizeItem>(new object[]
                                                                                             {
                                                                                                 lacsId, colorId,
                                                                                                 colorName, sizeId,
                                                                                                 sizeName
                                                                                             });
        }

        #endregion
    }

    [System.Serializable]
    public class ArticleAssignedSpecialPriceDialogColorSizeList : DisposableBusinessListBase<ArticleAssignedSpecialPriceDialogColorSizeList, ArticleAssignedSpecialPriceDialogColorSizeItem>
    {
        /// <summary>
        /// Supplies items for data-binding adds: the new item is created through the data portal
        /// and appended before it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = ArticleAssignedSpecialPriceDialogColorSizeItem.CreateNew();
            Add(item);
            return item;
        }

        /// <summary>
        /// A linear scan that returns the first item with the given LacsId, or null when none
        /// matches, such as for a price whose variant is not in the list.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogColorSizeItem GetItem(long lacsId)
        {
            foreach (var item in this)
            {
                if (item.LacsId == lacsId)
                {
                    return item;
                }
            }
            return null;
        }


        public static ArticleAssignedSpecialPriceDialogColorSizeList CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogColorSizeList>();
        }

        /// <summary>
        /// Returns the first item whose ColorId and SizeId both equal those of the given objects,
        /// or null. The color object is read for each item, and the size object only when the color
        /// matches.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogColorSizeItem GetColorSizeCombination(IColor colorId, ISize sizeId)
        {
            foreach (var item in this)
            {
                if (item.ColorId == colorId.ColorId)
                {
                    if (item.SizeId == sizeId.SizeId)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
