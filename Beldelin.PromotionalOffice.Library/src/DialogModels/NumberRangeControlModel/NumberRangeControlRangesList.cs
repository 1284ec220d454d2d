/*
 * Binding list of range entries for the number range dialog. It creates entries on demand for
 * bound editors and reports the ids of removed entries, which the parent uses on save and for link
 * repair.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.NumberRangeControlModel
{
    [Serializable]
    public class NumberRangeControlRangesList : BusinessBindingListBase<NumberRangeControlRangesList,NumberRangeControlRangesItem>
    {

        public static NumberRangeControlRangesList CreateList()
        {
            return DataPortal.CreateChild<NumberRangeControlRangesList>();
        }

        protected override object AddNewCore()
        {
            var newItem = NumberRangeControlRangesItem.CreateNew();
            Add(newItem);
            return newItem;
        }
        
        /// <summary>
        /// Reads CSLA's DeletedList, so only removals tracked there are reported.
        /// </summary>
        public List<Guid> GetDeletedRangeIds()
        {
            List<Guid> deletedIds = new List<Guid>();
            foreach (var item in DeletedList)
            {
                deletedIds.Add(item.NumberRangeId);
            }
            return deletedIds;
        }
    
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }
    }
}
