// Common
using System;

// Common

// Internal
using Beldelin.PromotionalOffice.Library.Properties;

// External
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination {
    [Serializable]
    public class ArticleCombinationDialogCombinationGroupList : BusinessBindingListBase<ArticleCombinationDialogCombinationGroupList, ArticleCombinationDialogCombinationGroupItem> {
        #region ---- Methodes  ----

        /// <summary>
        /// Returns the first group whose type and number both match; a null number matches a null
        /// number. If none matches, a new group is created with those values and appended, so
        /// repeated calls with the same key return the same instance.
        /// </summary>
        public ArticleCombinationDialogCombinationGroupItem GetOrCreateGroup(CombinationTypeEnum combinationType, long? combinationNumber) {
            foreach (ArticleCombinationDialogCombinationGroupItem group in this) {
                if (group.CombinationType == combinationType && group.CombinationNumber == combinationNumber) {
                    return group;
                }
            }
            var newGroup = new ArticleCombinationDialogCombinationGroupItem();
            newGroup.CombinationType = combinationType;
            newGroup.CombinationNumber = combinationNumber;
            Add(newGroup);
            return newGroup;
        }

        /// <summary>
        /// Numbers new groups across all combination types, not per type. Null numbers are skipped,
        /// and because the maximum starts at 0, numbers of 0 or below never raise it. For example,
        /// existing numbers 2, null and 5 give the new group 6, and an empty list gives 1.
        /// </summary>
        public void AddGroup(CombinationTypeEnum combinationType) {
            long maxNumber = 0;
            foreach (ArticleCombinationDialogCombinationGroupItem group in this) {
                if (group.CombinationNumber != null) {
                    if (group.CombinationNumber > maxNumber) {
                        maxNumber = (long)group.CombinationNumber;
                    }
                }
            }
            maxNumber++;
            var newGroup = new ArticleCombinationDialogCombinationGroupItem();
            newGroup.CombinationType = combinationType;
            newGroup.CombinationNumber = maxNumber;
            Add(newGroup);
        }

        #endregion
    }
}
