/*
 * Editable collection of external file viewer settings. GetList loads all rows from
 * ExternalFileViewerSettings. Items added through data binding are made by
 * ExternalFileViewerSettingsItem.Create. Saving runs the child inserts, updates and deletes inside
 * one transaction scope.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;

using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    public class ExternalFileViewerSettingsCollection : DisposableBusinessListBase<ExternalFileViewerSettingsCollection, ExternalFileViewerSettingsItem>
    {
        /// <summary>
        /// Data binding calls this for a new row. The item is added to the list before it is
        /// returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = ExternalFileViewerSettingsItem.Create();
            Add(item);
            return item;
        }

        /// <summary>
        /// Private, so instances come only through the data portal. It turns on edit, add and
        /// remove so bound grids can change the list.
        /// </summary>
        private ExternalFileViewerSettingsCollection()
        {
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }

        /// <summary>
        /// Loads a <see cref="ExternalFileViewerSettingsCollection"/> collection from the database.
        /// </summary>
        public static ExternalFileViewerSettingsCollection GetList()
        {
            return DataPortal.Fetch<ExternalFileViewerSettingsCollection>();
        }

        /// <summary>
        /// Loads a <see cref="ExternalFileViewerSettingsCollection"/> collection from the database.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var cmgr = Database.GetConnectionManager())
            {
                using (var cmd = cmgr.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The query has no WHERE clause, so settings for every UserId are loaded.
                    cmd.CommandText = @"     
SELECT 
    [ExternalFileViewerSettings].[ExternalFileViewerSettingsId],
    [ExternalFileViewerSettings].[Name],
    [ExternalFileViewerSettings].[FilePath],
    [ExternalFileViewerSettings].[HasHeaderLine],
    [ExternalFileViewerSettings].[UserId],
    [ExternalFileViewerSettings].[TIMESTAMP]
FROM [ExternalFileViewerSettings]";

                    using (var sdr = cmd.ExecuteSafeReader())
                    {
                        while (sdr.Read())
                        {
                            this.Add(ExternalFileViewerSettingsItem.Fetch(sdr));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The TransactionScope attribute makes the data portal run the whole update in one
        /// transaction. If one child update throws, the changes already made by the others are
        /// rolled back.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;

            // The connection manager stays open while base.Child_Update saves the child items.
            using (var cmgr = Database.GetConnectionManager())
            {
                base.Child_Update();
            }
            this.RaiseListChangedEvents = true;
        }
    }
}
