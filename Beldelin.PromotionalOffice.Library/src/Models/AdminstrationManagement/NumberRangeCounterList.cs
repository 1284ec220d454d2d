/*
 * Holds a child collection of number range counter items, created through the CSLA data portal and
 * saved with its parent. Saving runs in three passes: removed items, then dirty items without a
 * UseOtherRangeId, then items still dirty.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement
{
    [Serializable]
    public class NumberRangeCounterList : BusinessBindingListBase<NumberRangeCounterList, NumberRangeCounterItem>
    {
        #region Factory Methods

        public static NumberRangeCounterList Create()
        {
            return DataPortal.CreateChild<NumberRangeCounterList>();
        }
        #endregion
        protected override void Child_Update(params object[] parameters)
        {
            // The current setting is kept so the finally block restores it even when a child
            // update throws.
            var raiseState = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                //handle deletes first 
                foreach (var item in DeletedList)
                    DataPortal.UpdateChild(item, parameters);
                DeletedList.Clear();
                foreach (NumberRangeCounterItem item in this)
                    if (item.IsDirty && !item.UseOtherRangeId.HasValue)
                        DataPortal.UpdateChild(item, parameters);
                // Items with UseOtherRangeId set reach the data portal only here, after those
                // without one.
                foreach (NumberRangeCounterItem item in this)
                    if (item.IsDirty)
                        DataPortal.UpdateChild(item, parameters);
            }
            finally
            {
                RaiseListChangedEvents = raiseState;
            }
        }
    }
}
