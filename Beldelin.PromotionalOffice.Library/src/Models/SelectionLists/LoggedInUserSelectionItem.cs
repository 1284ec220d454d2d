/*
 * Read-only row for one user, holding the id, login name, and first and last name, built from a
 * SafeDataReader positioned on a row. FetchItem is the only way to create it, and
 * LoggedInUserSelectionList calls it once per row of its query.
 */
#region

using System;
using Csla;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    /// <summary>
    ///   Description résumée pour LoggedInUserSelectionItem.
    /// </summary>
    [Serializable]
    public class LoggedInUserSelectionItem : ReadOnlyBase<LoggedInUserSelectionItem>
    {
        #region Properties

        public long UserId { get; private set; }

        public string LoginName { get; private set; }

        public string LastName { get; private set; }

        public string FirstName { get; private set; }

        #endregion

        #region Constructors

        private LoggedInUserSelectionItem(Csla.Data.SafeDataReader reader) { Fetch(reader); }

        #endregion

        #region Datenkapselung

        /// <summary>
        /// Reads by ordinal, so the query must return id, login name, first name and last name in
        /// that order; SafeDataReader turns nulls into empty strings and zero.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader reader)
        {
            UserId = reader.GetInt64(0);
            LoginName = reader.GetString(1);
            FirstName = reader.GetString(2);
            LastName = reader.GetString(3);
        }

        #endregion

        public static LoggedInUserSelectionItem FetchItem(Csla.Data.SafeDataReader reader)
        {
            return new LoggedInUserSelectionItem(reader);
        }
    }
}
