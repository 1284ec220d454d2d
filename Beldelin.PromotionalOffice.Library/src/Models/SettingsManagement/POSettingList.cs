/*
 * Loads every row of the settings query into an editable list of POSettingItem children and writes
 * changed items back on save. GetList runs the fetch through the data portal, and GetItem finds
 * one item by group and type.
 */
#region

using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement.Queries;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    /// <summary>
    ///     Describes the <see cref="POSettingList" /> class.
    /// </summary>
    [Serializable]
    public class POSettingList : BusinessBindingListBase<POSettingList, POSettingItem>
    {
        /// <summary>
        ///     Implements data access for the <see cref="POSettingList" />.
        /// </summary>
        [Transactional(TransactionalTypes.Manual)]
        private void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var command = cm.CreateCommand())
                {
                    SQLSettings.GetSettings.PrepareSqlCommand(command);
                    // Each row becomes one child through POSettingItem.GetObject, in the order the
                    // reader returns them.
                    using (var dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        while (dr.Read())
                            Add(POSettingItem.GetObject(dr));
                    }
                }
            }
        }

        [Transactional(TransactionalTypes.Manual)]
        protected override void DataPortal_Update()
        {
            // List-changed events are switched off while the children save and switched back on
            // afterwards, so bound views get no notifications during the update.
            RaiseListChangedEvents = false;
            // The connection manager stays open for the whole Child_Update call.
            using (var cm = Database.GetConnectionManager())
                Child_Update();
            RaiseListChangedEvents = true;
        }

        public static POSettingList GetList()
        {
            try
            {
                return DataPortal.Fetch<POSettingList>();
            }
            catch (DataPortalException e)
            {
                // Callers get the inner business exception rather than the data portal wrapper.
                throw e.BusinessException;
            }
        }

        public POSettingItem GetItem(string @group, string type)
        {
            foreach (var item in this)
            {
                // The comparison is ordinal and case-sensitive, and the first match wins. For
                // example, group "A" does not match "a". When no item matches, the method returns
                // null.
                if (item.SettingsGroup == @group && item.SettingsType == type)
                    return item;
            }
            return null;
        }
    }
}
