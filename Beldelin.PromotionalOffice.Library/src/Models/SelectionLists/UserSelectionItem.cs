/*
 * Read-only row for one user, with the login name, names and short name, plus the flags the
 * selection lists filter on: agent, login allowed and system account. FetchItem builds it from the
 * reader's current row, and FullName is derived from the two name parts on each read.
 */
#region

using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Helpers;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    /// <summary>
    ///   Summary description for UserSelectionItem.
    /// </summary>
    [Serializable]
    public class UserSelectionItem : ReadOnlyBase<UserSelectionItem>
    {
        #region Properties

        public long UserId { get; private set; }

        public string LoginName { get; private set; }

        public string LastName { get; private set; }

        public string FirstName { get; private set; }

        public bool IsAgent { get; private set; }

        public bool LoginAllowed { get; private set; }

        public bool IsSystemAccount { get; private set; }

        public string ShortName { get; private set; }

        public string FullName
        {
            // Not stored; StringHelper combines the first and last name every time the property is
            // read.
            get { return StringHelper.CreateFullNameWithoutComma(FirstName, LastName); }
        }

        #endregion

        #region Constructors

        private UserSelectionItem(Csla.Data.SafeDataReader reader) { Fetch(reader); }

        #endregion

        #region Datenkapselung

        /// <summary>
        /// Reads eight columns by position, so the SELECT in UserSelectionList must keep this
        /// order; SafeDataReader returns nulls as empty strings or false.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader reader)
        {
            UserId = reader.GetInt64(0);
            LoginName = reader.GetString(1);
            FirstName = reader.GetString(2);
            LastName = reader.GetString(3);
            IsAgent = reader.GetBoolean(4);
            LoginAllowed = reader.GetBoolean(5);
            IsSystemAccount = reader.GetBoolean(6);
            ShortName = reader.GetString(7);
        }

        #endregion

        public static UserSelectionItem FetchItem(Csla.Data.SafeDataReader reader)
        {
            return new UserSelectionItem(reader);
        }
    }
}
