// Common
using System;

// Common
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

// Internal
using Beldelin.PromotionalOffice.Library.Properties;
using Beldelin.PromotionalOffice.Library.Translation;

// External
using Csla;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination {
    [Serializable]
    public class ArticleCombinationDialogColorSizeItem : BusinessBase<ArticleCombinationDialogColorSizeItem> {
        #region ---- Properties  ----

        /// <summary>
        /// Nullable color key. When both ColorId and SizeId are null, ColorSizeName shows the
        /// AllCombinations text. When both are 1, it shows the NoColorSize text. A ColorId of 1
        /// also leaves the color out of the composed name.
        /// </summary>
        private static readonly PropertyInfo<long?> ColorIdProperty = RegisterProperty<long?>(p => p.ColorId);
        public long? ColorId {
            get {
                return GetProperty(ColorIdProperty);
            }
            set {
                SetProperty(ColorIdProperty, value);
            }
        }

        private static readonly PropertyInfo<String> ColorNameProperty = RegisterProperty<String>(p => p.ColorName);
        public String ColorName {
            get {
                return GetProperty(ColorNameProperty);
            }
            set {
                SetProperty(ColorNameProperty, value);
            }
        }

        /// <summary>
        /// Nullable size key. ColorSizeName treats it the same way as ColorId: null or 1 leaves
        /// SizeName out of the composed name.
        /// </summary>
        private static readonly PropertyInfo<long?> SizeIdProperty = RegisterProperty<long?>(p => p.SizeId);
        public long? SizeId {
            get {
                return GetProperty(SizeIdProperty);
            }
            set {
                SetProperty(SizeIdProperty, value);
            }
        }

        private static readonly PropertyInfo<String> SizeNameProperty = RegisterProperty<String>(p => p.SizeName);
        public String SizeName {
            get {
                return GetProperty(SizeNameProperty);
            }
            set {
                SetProperty(SizeNameProperty, value);
            }
        }

        /// <summary>
        /// Derived display text with no backing field. The special cases are checked first, then
        /// color and size are joined with " / ". For example, ColorId 5 ("Red") with SizeId 7
        /// ("XL") gives "Red / XL". ColorId 1 with SizeId 7 gives just "XL", because appending to a
        /// null string in C# behaves like appending to an empty one. ColorId 5 with SizeId null
        /// gives "Red". ColorId null with SizeId 1 matches no case and returns null.
        /// </summary>
        public String ColorSizeName {
            get {
                if (ColorId == null && SizeId == null) {
                    return TranslatorClass.GetLanguageString("AllCombinations");
                }
                if (ColorId != null && ColorId == 1 && SizeId != null && SizeId == 1) {
                    return TranslatorClass.GetLanguageString("NoColorSize");
                }
                String colorSizeName = null;
                if (ColorId != null && ColorId != 1) {
                    colorSizeName = ColorName;
                }
                if (SizeId != null && SizeId != 1) {
                    if (colorSizeName != null) {
                        colorSizeName += " / ";
                    }
                    colorSizeName += SizeName;
                }
                return colorSizeName;
            }
        }

        /// <summary>
        /// Read-only and created lazily on first access. LoadProperty is used so that creating the
        /// empty list does not mark this object dirty or run rules. UpdateSpecialColorSizes walks
        /// the groups held here.
        /// </summary>
        private static readonly PropertyInfo<ArticleCombinationDialogCombinationGroupList> CombinationGroupsProperty = RegisterProperty<ArticleCombinationDialogCombinationGroupList>(p => p.CombinationGroups);
        public ArticleCombinationDialogCombinationGroupList CombinationGroups {
            get {
                if (!FieldManager.FieldExists(CombinationGroupsProperty)) {
                    LoadProperty(CombinationGroupsProperty, new ArticleCombinationDialogCombinationGroupList());
                }
                return GetProperty(CombinationGroupsProperty);
            }
        }

        private static readonly PropertyInfo<long?> LinkArticleColorSizeIdProperty = RegisterProperty<long?>(p => p.LinkArticleColorSizeId);
        public long? LinkArticleColorSizeId {
            get {
                return GetProperty(LinkArticleColorSizeIdProperty);
            }
            set {
                SetProperty(LinkArticleColorSizeIdProperty, value);
            }
        }

        /// <summary>
        /// When true, child changes still bubble up through base.OnChildChanged, but the
        /// recomputation of special entries is skipped. Only code inside this assembly can set it.
        /// </summary>
        internal bool SuppressUpdateSpecialColorSizesOnChildChange { get; set; }

        #endregion

        #region ---- Constructors  ----

        /// <summary>
        /// The item is a CSLA child, so it lives inside a parent list and is saved through that
        /// parent rather than on its own.
        /// </summary>
        public ArticleCombinationDialogColorSizeItem() {
            MarkAsChild();
        }

        #endregion
        
        #region ---- PropertyChanged  ----

        /// <summary>
        /// Re-entrancy guard for OnChildChanged. Any child change raised while an update and its
        /// base notification are running is dropped entirely: it is neither recomputed nor
        /// forwarded to the parent.
        /// </summary>
        private bool updateSpecialColorSizesrunning;

        protected override void OnChildChanged(ChildChangedEventArgs e) {
            // Changes to CSLA status properties are ignored, so that validity or dirty-state
            // notifications do not trigger a full recomputation. Events that carry no
            // property-change arguments, such as list changes, pass this filter.
            if (e.PropertyChangedArgs != null) {
                List<String> forbiddenProperties = new List<String>() { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                if (forbiddenProperties.Contains(e.PropertyChangedArgs.PropertyName)) {
                    return;
                }
            }
            // The recompute runs before base.OnChildChanged. Listeners further up therefore see
            // the special entries already updated when the notification reaches them.
            if (!updateSpecialColorSizesrunning) {
                updateSpecialColorSizesrunning = true;
                if (!SuppressUpdateSpecialColorSizesOnChildChange) {
                    UpdateSpecialColorSizes();
                }
                base.OnChildChanged(e);
                updateSpecialColorSizesrunning = false;
            }
        }
        /// <summary>
        /// Runs in two passes over every link in every group. The first pass sorts links by
        /// ArticleType into per-type color lists and size lists. A link is kept only where its
        /// PossibleColors or PossibleSizes does not have IsUseOtherDefinition set. The second pass
        /// gives each link the list matching its type, along with its own id. Collecting must
        /// finish before any link is updated, so that each one sees the candidates from all groups.
        /// Links of any other ArticleType are ignored in both passes.
        /// </summary>
        public void UpdateSpecialColorSizes() {
            List<ArticleCombinationDialogCombinationItem> cmdbColorLinks = new List<ArticleCombinationDialogCombinationItem>();
            List<ArticleCombinationDialogCombinationItem> cimgColorLinks = new List<ArticleCombinationDialogCombinationItem>();
            List<ArticleCombinationDialogCombinationItem> outbColorLinks = new List<ArticleCombinationDialogCombinationItem>();
            List<ArticleCombinationDialogCombinationItem> cmdbSizeLinks = new List<ArticleCombinationDialogCombinationItem>();
            List<ArticleCombinationDialogCombinationItem> cimgSizeLinks = new List<ArticleCombinationDialogCombinationItem>();
            List<ArticleCombinationDialogCombinationItem> outbSizeLinks = new List<ArticleCombinationDialogCombinationItem>();
            foreach (ArticleCombinationDialogCombinationGroupItem studGroup in CombinationGroups) {
                foreach (ArticleCombinationDialogCombinationItem link in studGroup.Links) {
                    switch (link.ArticleType) {
                        // Example: Article link A uses its own colors but another size definition,
                        // and Article link B uses its own colors and sizes. Then cmdbColorLinks is
                        // [A, B] and cmdbSizeLinks is [B].
                        case (PrimaryReferenceType.Article):
                            if (!link.PossibleColors.IsUseOtherDefinition) {
                                cmdbColorLinks.Add(link);
                            }
                            if (!link.PossibleSizes.IsUseOtherDefinition) {
                                cmdbSizeLinks.Add(link);
                            }
                            break;
                        case (PrimaryReferenceType.Betterment):
                            if (!link.PossibleColors.IsUseOtherDefinition) {
                                cimgColorLinks.Add(link);
                            }
                            if (!link.PossibleSizes.IsUseOtherDefinition) {
                                cimgSizeLinks.Add(link);
                            }
                            break;
                        case (PrimaryReferenceType.Expense):
                            if (!link.PossibleColors.IsUseOtherDefinition) {
                                outbColorLinks.Add(link);
                            }
                            if (!link.PossibleSizes.IsUseOtherDefinition) {
                                outbSizeLinks.Add(link);
                            }
                            break;
                    }
                }
            }
            // Each link receives the whole list for its type, which may include the link itself.
            // Its own ArticleCombinationDialogCombinationItemId is passed alongside so it can tell
            // itself apart from the other entries.
            foreach (ArticleCombinationDialogCombinationGroupItem studGroup in CombinationGroups) {
                foreach (ArticleCombinationDialogCombinationItem link in studGroup.Links) {
                    switch (link.ArticleType) {
                        case (PrimaryReferenceType.Article):
                            link.PossibleColors.UpdateSpecialEntries(cmdbColorLinks, link.ArticleCombinationDialogCombinationItemId);
                            link.PossibleSizes.UpdateSpecialEntries(cmdbSizeLinks, link.ArticleCombinationDialogCombinationItemId);
                            break;
                        case (PrimaryReferenceType.Betterment):
                            link.PossibleColors.UpdateSpecialEntries(cimgColorLinks, link.ArticleCombinationDialogCombinationItemId);
                            link.PossibleSizes.UpdateSpecialEntries(cimgSizeLinks, link.ArticleCombinationDialogCombinationItemId);
                            break;
                        case (PrimaryReferenceType.Expense):
                            link.PossibleColors.UpdateSpecialEntries(outbColorLinks, link.ArticleCombinationDialogCombinationItemId);
                            link.PossibleSizes.UpdateSpecialEntries(outbSizeLinks, link.ArticleCombinationDialogCombinationItemId);
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
