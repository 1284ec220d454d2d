/*
 * Exception for a setting that is missing, identified by its group and key. It keeps both values
 * in fields and writes them into the serialization data, then reads them back, so they survive
 * serialization along with the message.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    public class SettingsNotFoundException : Exception
    {
        private string _settingsGroup;
        private string _settingsKey;

        /// <summary>
        /// Leaves both group and key null.
        /// </summary>
        public SettingsNotFoundException()
        { }

        /// <summary>
        /// Example: group "Mail" and key "Host" give the message "Setting Mail-Host not found".
        /// </summary>
        public SettingsNotFoundException(string group, string key) : this(string.Format("Setting {0}-{1} not found", group, key))
        {
            _settingsGroup = group;
            _settingsKey = key;
        }

        private SettingsNotFoundException(string message) : base(message) { }
        private SettingsNotFoundException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Reads back the two values that GetObjectData stores under SettingsGroup and SettingsKey.
        /// Those names must stay the same in both places.
        /// </summary>
        protected SettingsNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _settingsGroup = info.GetString("SettingsGroup");
            _settingsKey = info.GetString("SettingsKey");
        }

        /// <summary>
        /// Throws ArgumentNullException when info is null. Otherwise it stores the base data first
        /// and then the group and key.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)      
        {
            if (info == null)
                throw new ArgumentNullException("info");
 
            base.GetObjectData(info, context);

            info.AddValue("SettingsGroup", _settingsGroup);
            info.AddValue("SettingsKey", _settingsKey);
        }

        public string SettingsGroup
        {
            get { return _settingsGroup; }
        }

        public string SettingsKey
        {
            get { return _settingsKey; }
        }
    }
}
