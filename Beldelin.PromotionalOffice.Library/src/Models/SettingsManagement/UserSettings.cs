/*
 * Loads one user's stored configuration values into a dictionary keyed by UserSettingsEnum and
 * lets callers read and set them as strings. GetSettings passes the user id to DataPortal_Fetch,
 * which adds one UserSettingsItem per row. On save, DataPortal_Update sends each item through the
 * child data portal. IsDirty also checks the dictionary's items, because they live in a plain
 * dictionary and are not registered children.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    internal class UserSettings : DisposableBusinessBase<UserSettings>
    {
        #region Properties
        internal static readonly PropertyInfo<Dictionary<UserSettingsEnum, UserSettingsItem>> GeneralSettingsProperty =
            RegisterProperty(
                p => p.GeneralSettings);
        public Dictionary<UserSettingsEnum, UserSettingsItem> GeneralSettings
        {
            get
            {
                // The dictionary is created empty on first access, so the fetch can add to it and
                // readers never get null. LoadProperty does not mark the object dirty.
                if (!FieldManager.FieldExists(GeneralSettingsProperty))
                    LoadProperty(GeneralSettingsProperty, new Dictionary<UserSettingsEnum, UserSettingsItem>());
                return GetProperty(GeneralSettingsProperty);
            }
        }

        public override bool IsDirty
        {
            get
            {
                // Without this check, a change made only through SetSettingsValue would leave the
                // object clean, and Save would not reach DataPortal_Update.
                return base.IsDirty || GeneralSettingsIsDirty;
            }
        }

        protected bool GeneralSettingsIsDirty
        {
            get
            {
                // Returns true at the first dirty item. An empty dictionary gives false.
                foreach (var item in GeneralSettings)
                {
                    if (item.Value.IsDirty)
                        return true;
                }

                return false;
            }
        }

        #endregion

        #region Methods

        protected void DataPortal_Fetch(long userId)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var command = cm.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // The WHERE condition on UserConfiguration.UserId removes the null rows that
                    // the LEFT OUTER JOIN yields for keys this user has no value for. As a result,
                    // only keys with a stored row come back, and the rest later raise
                    // ConfigurationErrorsException in GetSettingsValue and SetSettingsValue.
                    command.CommandText =
@"
                        SELECT 
                            [ConfigurationKey].[ConfigurationKeyId] ,
                            [UserConfiguration].[UserId] ,
                            [UserConfiguration].[ConfigurationValue] 
                        FROM 
                            [ConfigurationKey]
                                LEFT OUTER JOIN [UserConfiguration]
                                    ON 
                                        [ConfigurationKey].[ConfigurationKeyId] = [UserConfiguration].[ConfigurationKeyId]
                        WHERE 
                            [UserConfiguration].[UserId] = @UserId";
                    command.Parameters.Add("UserId", Devart.Data.SqlServer.SqlType.BigInt).Value =
                        userId;
               
                    using (var dr = command.ExecuteSafeReader())
                    {

                     while (dr.Read())
                     {
                         // The key column is unboxed straight to UserSettingsEnum, so its boxed
                         // type must match the enum's underlying type.
                         var confKey = (UserSettingsEnum) dr.GetValue(0);
                         // Dictionary.Add throws ArgumentException if the same key comes back
                         // twice. FetchItem reads all three columns from the current row.
                         GeneralSettings.Add(confKey , UserSettingsItem.FetchItem(dr));
                    }
                        }

                       
                }
            }
        }

        protected override void DataPortal_Update()
        {
            using (var cm = Database.GetConnectionManager())
            {
                // Items are written one at a time while the connection manager is open.
                foreach (var generalSettingsItem in GeneralSettings.Values)
                {
                    DataPortal.UpdateChild(generalSettingsItem);
                }
            }
        }


        #endregion

        #region Factory Methods

        public static UserSettings GetSettings(long userId)
        {
            return DataPortal.Fetch<UserSettings>(userId);
        }

        #endregion
        public string GetSettingsValue(UserSettingsEnum setting)
        {
            // A key that is unknown or has no stored row for this user raises
            // ConfigurationErrorsException with the text "SettingNotFound:" and the key.
            // VLogSettings catches this exception for one key.
            if (!GeneralSettings.ContainsKey(setting))
            {
                throw new ConfigurationErrorsException($"SettingNotFound:{setting}");
            }
            return GeneralSettings[setting].SettingsValue.ToString();
        }

        public void SetSettingsValue(UserSettingsEnum setting, string settingsValue)
        {
            if (!GeneralSettings.ContainsKey(setting))
            {
                throw new ConfigurationErrorsException($"SettingNotFound:{setting}");
            }
            // The value goes through the item's property setter, so the item becomes dirty and
            // GeneralSettingsIsDirty reports it.
            GeneralSettings[setting].SettingsValue = settingsValue;
        }
    }
}
