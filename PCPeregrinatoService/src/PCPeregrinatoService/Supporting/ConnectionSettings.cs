using System;
using System.Collections.Specialized;
using System.Configuration;

namespace PCPeregrinatoService.Supporting
{
    /// <summary>
    /// The user's application settings of the connections: each setting lists the ConnectorUUIDs of
    /// the connections it is on for. (Mono ignores a settings class's SettingsKey, so the key is
    /// kept in the value.)
    /// </summary>
    public class ConnectionSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// The connections that are enabled when the program starts.
        /// </summary>
        [UserScopedSetting]
        public StringCollection Enabled
        {
            get { return (StringCollection)this["Enabled"]; }
            set { this["Enabled"] = value; }
        }

        [UserScopedSetting]
        public StringCollection AllowIncomming
        {
            get { return (StringCollection)this["AllowIncomming"]; }
            set { this["AllowIncomming"] = value; }
        }

        public bool get(string settingName, Guid ConnectorUUID)
        {
            StringCollection keys = (StringCollection)this[settingName];
            return keys != null && keys.Contains(ConnectorUUID.ToString());
        }

        public void set(string settingName, Guid ConnectorUUID, bool value)
        {
            StringCollection keys = (StringCollection)this[settingName] ?? new StringCollection();
            keys.Remove(ConnectorUUID.ToString());
            if (value)
                keys.Add(ConnectorUUID.ToString());
            this[settingName] = keys;
        }
    }
}
