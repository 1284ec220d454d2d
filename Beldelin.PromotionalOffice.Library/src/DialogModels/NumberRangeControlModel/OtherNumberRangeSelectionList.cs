/*
 * Keeps a bindable CSLA list of other-range choices and lets callers look one up by its range id.
 */
using Csla;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.NumberRangeControlModel
{
    [Serializable]
    public class OtherNumberRangeSelectionList : BusinessBindingListBase<OtherNumberRangeSelectionList,OtherNumberRangeSelectionItem>
    {
        /// <summary>
        /// Creates an empty list through the data portal as a child object.
        /// </summary>
        public static OtherNumberRangeSelectionList CreateList()
        {
            return DataPortal.CreateChild<OtherNumberRangeSelectionList>();
        }

        /// <summary>
        /// Searches the list from the start and returns the first item whose RangeId matches. It
        /// returns null when nothing matches.
        /// </summary>
        public OtherNumberRangeSelectionItem GetItemById(Guid rangeId)
        {
            foreach(OtherNumberRangeSelectionItem item in this)
            {
                if (item.RangeId == rangeId) return item;
            }

            return null;
        }
    }
}
