// Common
using System;

// Common

// Internal
using Beldelin.PromotionalOffice.Library.Properties;

// External
using Csla;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination {
    [Serializable]
    public class ArticleCombinationDialogCombinationGroupItem : BusinessBase<ArticleCombinationDialogCombinationGroupItem> {
        #region ---- Properties  ----

        /// <summary>
        /// CombinationType and CombinationNumber together form the key that GetOrCreateGroup
        /// matches on.
        /// </summary>
        private static readonly PropertyInfo<CombinationTypeEnum> CombinationTypeProperty = RegisterProperty<CombinationTypeEnum>(p => p.CombinationType);
        public CombinationTypeEnum CombinationType {
            get {
                return GetProperty(CombinationTypeProperty);
            }
            set {
                SetProperty(CombinationTypeProperty, value);
            }
        }

        /// <summary>
        /// Created lazily through LoadProperty, so first access does not mark the group dirty.
        /// UpdateSpecialColorSizes enumerates these links for every group.
        /// </summary>
        private static readonly PropertyInfo<ArticleCombinationDialogCombinationList> LinksProperty = RegisterProperty<ArticleCombinationDialogCombinationList>(p => p.Links);
        public ArticleCombinationDialogCombinationList Links {
            get {
                if (!FieldManager.FieldExists(LinksProperty)) {
                    LoadProperty(LinksProperty, new ArticleCombinationDialogCombinationList());
                }
                return GetProperty(LinksProperty);
            }
        }

        /// <summary>
        /// Nullable. AddGroup fills it with one more than the highest number already in the list.
        /// GetOrCreateGroup takes whatever value the caller supplies, including null.
        /// </summary>
        private static readonly PropertyInfo<long?> CombinationNumberProperty = RegisterProperty<long?>(p => p.CombinationNumber);
        public long? CombinationNumber {
            get {
                return GetProperty(CombinationNumberProperty);
            }
            set {
                SetProperty(CombinationNumberProperty, value);
            }
        }

        #endregion

        #region ---- Constructors  ----

        /// <summary>
        /// Marked as a child so that it is owned and saved by the containing
        /// ArticleCombinationDialogCombinationGroupList.
        /// </summary>
        public ArticleCombinationDialogCombinationGroupItem() {
            MarkAsChild();
        }

        #endregion
    }
}
