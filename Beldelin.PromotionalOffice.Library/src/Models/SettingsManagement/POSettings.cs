#region

using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    /// <summary>
    ///     Describes the <see cref="POSettings" /> class.
    /// </summary>
    [Serializable]
    public class POSettings
    {
        private POSettings()
        {
        }

        /// <summary>
        /// Cached list plus the time it was loaded; the getter reloads it when older than ten
        /// minutes.
        /// </summary>
        private POSettingList _mySettings;
        private DateTime _mySettingsDate = DateTime.Today;
        public POSettingList MySettings
        {
            get
            {
                if (_mySettings == null)
                    LoadSettings();
                // Reload once the cache is older than ten minutes, e.g. loaded at 09:00, the first
                // read after 09:10 fetches again. A null list always loads first, so the date only
                // matters afterwards.
                if (_mySettingsDate < DateTime.Now - TimeSpan.FromMinutes(10))
                    LoadSettings();
                return _mySettings;
            }
        }

        /// <summary>
        ///     Gets a instance of the POSettings class, if a instance is already available

        /// </summary>
        /// <param name="withoutCaching"></param>
        /// <returns></returns>
        public static POSettings GetSettingObject(bool withoutCaching = false)
        {
            //if we are on the client, use the cached object
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client && !withoutCaching)
            {
                // make this thread safe by locking a static object.
                if (clientCacheObject == null)
                {
                    // Double-checked creation: the outer test avoids the lock on every call, the
                    // inner one stops two threads that both saw null from creating two instances.
                    lock (lockObject)
                    {
                        if (clientCacheObject == null)
                            clientCacheObject = new POSettings();
                    }
                }

                // Client callers share one instance, so its ten-minute cache is shared too.
                return clientCacheObject;
            }

            // On the server, or when caching is refused, every call gets a fresh object that loads
            // the settings on first read.
            return new POSettings();
        }

        /// <summary>
        ///     Save the settings
        /// </summary>
        public void Save()
        {
            // Uses the field, not MySettings, so nothing is loaded first; reloading afterwards
            // picks up new timestamps and values written by the database.
            _mySettings.Save();
            LoadSettings();
        }

        private object GetSetting(string settingsGroup, string settingsType)
        {
            var item = MySettings.GetItem(settingsGroup, settingsType);
            // A missing group/type throws, while GetItem below returns null; the typed getters all
            // go through this throwing path.
            if (item == null)
                throw new SettingsNotFoundException(settingsGroup, settingsType);
            return item.SettingsValue;
        }

        public POSettingItem GetItem(string settingsGroup, string settingsType)
        {
            var item = MySettings.GetItem(settingsGroup, settingsType);
            if (item != null)
                return item;
            return null;
        }

        public bool GetSettingBool(string settingsGroup, string settingsType)
        {
            return Convert.ToBoolean(GetSetting(settingsGroup, settingsType));
        }

        public decimal GetSettingDecimal(string settingsGroup, string settingsType)
        {
            return Convert.ToDecimal(GetSetting(settingsGroup, settingsType));
        }

        public string GetSettingString(string settingsGroup, string settingsType)
        {
            return Convert.ToString(GetSetting(settingsGroup, settingsType));
        }

        public int GetSettingInt(string settingsGroup, string settingsType)
        {
            return Convert.ToInt32(GetSetting(settingsGroup, settingsType));
        }

        public int? GetSettingNullableInt(string settingsGroup, string settingsType)
        {
            var value = GetSetting(settingsGroup, settingsType);
            // Null here only comes from a stored null value, since a missing key has already
            // thrown.
            if (value == null)
                return null;
            return Convert.ToInt32(value);
        }

        public Guid? GetSettingNullableGuid(string settingsGroup, string settingsType)
        {
            var value = GetSetting(settingsGroup, settingsType);
            if (value == null)
                return null;
            return Guid.Parse(value.ToString());
        }

        public long? GetSettingNullableLong(string settingsGroup, string settingsType)
        {
            var value = GetSetting(settingsGroup, settingsType);
            if (value == null)
                return null;
            return Convert.ToInt64(value);
        }

        public long GetSettingLong(string settingsGroup, string settingsType)
        {
            return Convert.ToInt64(GetSetting(settingsGroup, settingsType));
        }

        /// <summary>
        ///     Return the AlwayNeverAsk value for the given group/type setting
        /// </summary>
        /// <param name="settingsGroup"></param>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public AlwayNeverAsk GetAlwayNeverAsk(string settingsGroup, string settingsType)
        {
            // Direct unboxing cast: the stored value must already be boxed as this enum, or the
            // cast throws.
            return (AlwayNeverAsk)GetSetting(settingsGroup, settingsType);
        }

        /// <summary>
        ///     Return the WishDeliveryDateCalculationWayEnum value for the given group/type setting
        /// </summary>
        /// <param name="settingsGroup"></param>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public WishDeliveryDateCalculationWayEnum GetWishDeliveryDateCalculationWayEnum(string settingsGroup,
            string settingsType)
        {
            return (WishDeliveryDateCalculationWayEnum)GetSetting(settingsGroup, settingsType);
        }

        /// <summary>
        ///     Return the Language value for the given group/type setting
        /// </summary>
        /// <param name="settingsGroup"></param>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public Language GetLanugage(string settingsGroup, string settingsType)
        {
            // The conversion defined on Language turns the culture name into a value.
            var cultureName = GetSettingString(settingsGroup, settingsType).IsNotNull();
            return (Language) cultureName;
        }

        /// <summary>
        ///     Converts a , seperated string into a int list
        /// </summary>
        /// <param name="settingsGroup"></param>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public List<int> GetSettingIntList(string settingsGroup, string settingsType)
        {
            var value = GetSettingString(settingsGroup, settingsType);
            // Null or empty gives null, not an empty list; empty entries are dropped, so "1,,2"
            // gives [1, 2]. A non-number entry throws.
            if (String.IsNullOrEmpty(value))
                return null;
            var retVal = new List<int>();
            var data = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var aString in data)
            {
                retVal.Add(Convert.ToInt32(aString));
            }
            return retVal;
        }

        /// <summary>
        ///     Converts a , seperated string into a long list
        /// </summary>
        /// <param name="settingsGroup"></param>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public List<long> GetSettingLongList(string settingsGroup, string settingsType)
        {
            var value = GetSettingString(settingsGroup, settingsType);
            // Same rules as the int list: "5,,7" gives [5, 7], and null or empty gives null.
            if (String.IsNullOrEmpty(value))
                return null;
            var retVal = new List<long>();
            var data = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var aString in data)
            {
                retVal.Add(Convert.ToInt64(aString));
            }
            return retVal;
        }

        private void LoadSettings()
        {
            _mySettings = POSettingList.GetList();
            // Stamp is taken after the fetch, so the ten-minute window starts from when the data
            // arrived.
            _mySettingsDate = DateTime.Now;
        }

        public void ClearCache()
        {
            // Only the list is cleared; the next read of MySettings reloads since the null test
            // comes first.
            _mySettings = null;
        }

        /// <summary>
        ///     Converts a string into a nullable date
        /// </summary>
        /// <param name="settingsGroup"></param>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public DateTime? GetSettingNullableDate(string settingsGroup, string settingsType)
        {
            var value = GetSettingString(settingsGroup, settingsType);
            // Null or empty yields null; any other text must parse under the current culture or
            // Convert.ToDateTime throws.
            if (String.IsNullOrEmpty(value))
                return null;
            return Convert.ToDateTime(value);
        }



        private static readonly object lockObject = new object();
        /// <summary>
        ///     The clientCacheObject is cached on the client.
        /// </summary>
        private static POSettings clientCacheObject;
    }
}
