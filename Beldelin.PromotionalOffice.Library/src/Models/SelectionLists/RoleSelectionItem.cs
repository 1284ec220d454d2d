/*
 * Read-only row for one role, holding its id, stored name and system-role flag, filled from a
 * reader row by FetchItem. The display name is looked up through the translator service each time
 * it is read.
 */
#region

using System;
using Csla;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Translator;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    /// <summary>
    ///   Summary description for RoleSelectionItem.
    /// </summary>
    [Serializable]
    public class RoleSelectionItem : ReadOnlyBase<RoleSelectionItem>
    {
        #region Properties

        public int RoleId { get; private set; }

        public string RoleName { get; private set; }

        public string RoleNameTranslated
        {
            // Resolves the translator module from the service provider on every read and passes
            // the stored role name as the lookup key.
            get { return POServiceProvider.GetService<ITranslatorModule>().GetLanguageString(RoleName); }
        }

        public bool IsSystemRole { get; private set; }

        #endregion

        #region Constructors

        private RoleSelectionItem(Csla.Data.SafeDataReader reader) { Fetch(reader); }

        #endregion

        #region Datenkapselung

        /// <summary>
        /// Ordinals 0 to 2 must be RoleId, RoleName and IsSystemRole, the order in which
        /// RoleSelectionList selects them.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader reader)
        {
            RoleId = reader.GetInt32(0);
            RoleName = reader.GetString(1);
            IsSystemRole = reader.GetBoolean(2);
        }

        #endregion

        public static RoleSelectionItem FetchItem(Csla.Data.SafeDataReader reader)
        {
            return new RoleSelectionItem(reader);
        }
    }
}
