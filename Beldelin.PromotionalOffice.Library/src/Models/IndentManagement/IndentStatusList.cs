/*
 * Loads all indent statuses with the SQLIndentStatus.GetList command and serves them as a
 * read-only list that always starts with the no-status entry; lookups by id scan the list.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable()]
    public class IndentStatusList : ReadOnlyListBase<IndentStatusList, IndentStatus>
    {

        #region Factory Methods

        public static IndentStatusList GetList()
        {
            return Csla.DataPortal.Fetch<IndentStatusList>();
        }
        #endregion

        #region Data Access

        /// <summary>
        /// Load a <see cref="IndentStatusList"/> collection with no filters from the database.
        /// </summary>
        protected void DataPortal_Fetch()
        {

            // Connection, command and reader are each disposed when the fetch finishes or throws.
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    SQLIndentStatus.GetList.PrepareSqlCommand(cmd);
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a <see cref="IndentStatus"/> collection from data in a data reader.
        /// </summary>
        /// <param name="dr">The data reader.</param>
        private void Fetch(SafeDataReader dr)
        {
            // IsReadOnly is lifted only for the load; the no-status entry is added first, so index
            // 0 always holds it.
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            Add(IndentStatus.GetNoStatusItem());
            while (dr.Read())
            {
                Add(IndentStatus.GetIndentStatus(dr));
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
        public IndentStatus GetItem(Int64 indentStatusId)
        {
            foreach (IndentStatus indentStatus in this)
            {
                // Returns the first match, so id 0 yields the no-status entry even if a row also
                // has id 0; an unknown id gives null.
                if (indentStatus.IndentStatusId == indentStatusId)
                {
                    return indentStatus;
                }
            }
            return null;
        }
        #endregion
    }

}
