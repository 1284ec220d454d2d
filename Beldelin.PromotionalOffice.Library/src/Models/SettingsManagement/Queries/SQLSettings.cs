/*
 * Holds the command definitions for the settings data, each wrapped in SQLParams with its command
 * type. GetSettings is a text query over all rows of SettingsView, and Update names a stored
 * procedure.
 */
#region

using System.Data;

using Beldelin.PromotionalOffice.Library.Helpers;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement.Queries
{
    /// <summary>
    ///     Describes the <see cref="SQLSettings" /> class.
    /// </summary>
    internal class SQLSettings
    {
        #region Methods
        /// <summary>
        /// WITH (NOLOCK) reads without shared locks, so the result can include rows that are not
        /// yet committed.
        /// </summary>
        internal static SQLParams GetSettings =
            SQLParams.Create(
                @"SELECT [SettingsView].[GeneralCharacterId],[SettingsView].[Group] ,[SettingsView].[Value] ,[SettingsView].[ValueType] ,[SettingsView].[GeneralsettingsId] ,[SettingsView].[SettingsValue] ,[SettingsView].[TIMESTAMP] FROM [SettingsView] WITH (NOLOCK)"
                , CommandType.Text);
        /// <summary>
        /// nameof gives only the member name, so the procedure in the database must carry exactly
        /// that name.
        /// </summary>
        internal static SQLParams Update = SQLParams.Create(nameof(TableEnums.StoredProcedures.CSLA_Generalsettings_Update), CommandType.StoredProcedure);
        #endregion
    }
}
