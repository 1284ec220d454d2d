/*
 * Represents one stored configuration value for one user and one key. FetchItem builds it through
 * the child data portal, which calls Child_Fetch with the parent's reader row. The parent's save
 * reaches Child_Update, which writes the value back with a single UPDATE keyed by key and user id.
 */
#region

using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    internal class UserSettingsItem : DisposableBusinessBase<UserSettingsItem>
    {
        internal static readonly PropertyInfo<UserSettingsEnum> ConfigurationKeyProperty = RegisterProperty(p => p.ConfigurationKey);

        public UserSettingsEnum ConfigurationKey
        {
            get { return GetProperty(ConfigurationKeyProperty); }
            set { SetProperty(ConfigurationKeyProperty, value); }
        }

        internal static readonly PropertyInfo<long> UserIdProperty = RegisterProperty(p => p.UserId);

        public long UserId
        {
            get { return GetProperty(UserIdProperty); }
            set { SetProperty(UserIdProperty, value); }
        }

        /// <summary>
        /// The value is held as object, so whatever type the reader returns is kept unchanged until
        /// it is read or written.
        /// </summary>
        internal static readonly PropertyInfo<object> ConfigurationValueProperty = RegisterProperty(p => p.SettingsValue);

        public object SettingsValue
        {
            get { return GetProperty(ConfigurationValueProperty); }
            set { SetProperty(ConfigurationValueProperty, value); }
        }

        #region Data Persistence
    
        private void Child_Fetch(SafeDataReader dr)
        {
            // Columns are read by position: 0 is the key, 1 is the user id and 2 is the value,
            // matching the order of the parent's SELECT. LoadProperty leaves a freshly fetched
            // item clean.
            LoadProperty(ConfigurationKeyProperty, (UserSettingsEnum)dr.GetValue(0));
            LoadProperty(UserIdProperty, dr.GetInt64(1));
            LoadProperty(ConfigurationValueProperty, dr.GetValue(2));
        }

        private void Child_Update()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var command = cm.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // This only updates an existing row. When no row matches the key and user,
                    // nothing is inserted, and the affected-row count from ExecuteNonQuery is not
                    // checked.
                    command.CommandText =
@"
                        UPDATE 
                            [UserConfiguration]
                        SET 
                            [ConfigurationValue] = @ConfigurationValue
                        WHERE
                                [UserConfiguration].[ConfigurationKeyId] = @ConfigurationKey
                            AND
                                [UserConfiguration].[UserId] = @UserId";
                    command.Parameters.Add("UserId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(UserIdProperty);
                    // The enum key is sent as a BigInt parameter.
                    command.Parameters.Add("ConfigurationKey", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(ConfigurationKeyProperty);
                    // The value is sent as a VarChar parameter with a size of 1024.
                    command.Parameters.Add("ConfigurationValue", Devart.Data.SqlServer.SqlType.VarChar, 1024).Value = ReadProperty(ConfigurationValueProperty);
                     
                    command.ExecuteNonQuery();
                }
            }
        }
        public static UserSettingsItem FetchItem(SafeDataReader dr)
        {
            return DataPortal.FetchChild<UserSettingsItem>(dr);
        }

        #endregion
    }
}
