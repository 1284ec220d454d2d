/*
 * Holds one article of the article combination dialog as an editable CSLA object, with its name,
 * id, type, base unit and a list of color/size entries created on first read. The items form a
 * three-level tree: each color/size entry has CombinationGroups, and each group's Links are
 * ArticleCombinationDialogCombinationItem objects. The two internal lookups walk that tree to find
 * a single combination item. UpdateSpecialColorSizes passes a refresh down to every color/size
 * entry.
 */
using System;
using System.Linq;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
    [Serializable]
    public class ArticleCombinationDialogItem : BusinessBase<ArticleCombinationDialogItem>
    {
        #region Properties

        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        private static readonly PropertyInfo<PrimaryReferenceType> ArticleTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.ArticleType);
        private static readonly PropertyInfo<ArticleCombinationDialogColorSizeList> ColorSizesProperty = RegisterProperty<ArticleCombinationDialogColorSizeList>(p => p.ColorSizes);
        private static readonly PropertyInfo<Unit> ArticleBaseUnitProperty = RegisterProperty<Unit>(p => p.ArticleBaseUnit);

        #endregion

        public Unit ArticleBaseUnit
        {
            get { return GetProperty(ArticleBaseUnitProperty); }
            set { SetProperty(ArticleBaseUnitProperty, value); }
        }

        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        public ArticleCombinationDialogColorSizeList ColorSizes
        {
            get
            {
                // LoadProperty creates the empty list without marking the object dirty, so
                // ColorSizes is never null for callers.
                if (!FieldManager.FieldExists(ColorSizesProperty))
                    LoadProperty(ColorSizesProperty, new ArticleCombinationDialogColorSizeList());
                return GetProperty(ColorSizesProperty);
            }
        }

        public PrimaryReferenceType ArticleType
        {
            get { return GetProperty(ArticleTypeProperty); }
            set { SetProperty(ArticleTypeProperty, value); }
        }

        /// <summary>
        /// Calls each color/size entry in list order. With an empty list it does nothing, though it
        /// still creates the list if it was missing.
        /// </summary>
        public void UpdateSpecialColorSizes()
        {
            foreach (var item in ColorSizes)
            {
                item.UpdateSpecialColorSizes();
            }
        }

        internal ArticleCombinationDialogCombinationItem GetItemByArticleCombinationId(long articleCombinationId)
        {
            // Searches color sizes, then their groups, then their links in order and returns the
            // first match, or null if none matches. Items whose ArticleCombinationId is null never
            // equal the given id and are skipped.
            return (from colorSize in ColorSizes from combinationGroup in colorSize.CombinationGroups from combination in combinationGroup.Links where combination.ArticleCombinationId == articleCombinationId select combination).FirstOrDefault();
        }

        internal ArticleCombinationDialogCombinationItem GetItemByArticleCombinationDialogCombinationItemId(long id)
        {
            // Matches on the dialog id set in the item's constructor, so items that have not been
            // saved yet can also be found by their negative temporary ids.
            return (from colorSize in ColorSizes from combinationGroup in colorSize.CombinationGroups from combination in combinationGroup.Links where combination.ArticleCombinationDialogCombinationItemId == id select combination).FirstOrDefault();
        }
    }
}
