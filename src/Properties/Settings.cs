/*
 * Holds the launcher's per-user login choices and the portal address, each read and written
 * through ApplicationSettingsBase's string indexer under the property's own name. When nothing is
 * stored, the DefaultSettingValue strings are converted to the property type. PortalUrl is
 * application-scoped and has no setter, so code can only change it in memory through the indexer.
 */
using System.Configuration;

namespace Launcher.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so access from several threads is serialized; every
        /// caller shares this one object.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Username
        {
            get { return (string)this["Username"]; }
            set { this["Username"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Password
        {
            get { return (string)this["Password"]; }
            set { this["Password"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool RememberMe
        {
            // The stored value is "False" until saved, so this cast works on a fresh profile.
            get { return (bool)this["RememberMe"]; }
            set { this["RememberMe"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoLogin
        {
            get { return (bool)this["AutoLogin"]; }
            set { this["AutoLogin"] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("https://wow.game-portal.example")]
        public string PortalUrl
        {
            get { return (string)this["PortalUrl"]; }
        }
    }
}
