/*
 * Keeps the user's proxy, speed-limit and save-folder options through the .NET
 * application-settings system. Each property reads and writes one named entry through the base
 * indexer. Every entry is user-scoped, so each user keeps separate values. The DefaultSettingValue
 * text applies until a value has been saved.
 */
namespace MyDownloader.App
{
    using System.Configuration;

    /// <summary>
    /// The user's proxy, speed-limit and save-folder options.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper around the new instance, and every caller
        /// reaches it through Default, so reads and writes from several threads are serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseProxy
        {
            // The indexer returns object, so each cast must match the property's type. Each key
            // string must equal its property name, or the attribute default will not apply.
            get { return (bool)this["UseProxy"]; }
            set { this["UseProxy"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyAddress
        {
            get { return (string)this["ProxyAddress"]; }
            set { this["ProxyAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8080")]
        public int ProxyPort
        {
            // The default is stored as the text 8080, and the settings system converts it to int.
            get { return (int)this["ProxyPort"]; }
            set { this["ProxyPort"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ProxyByPassOnLocal
        {
            get { return (bool)this["ProxyByPassOnLocal"]; }
            set { this["ProxyByPassOnLocal"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyUserName
        {
            get { return (string)this["ProxyUserName"]; }
            set { this["ProxyUserName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyPassword
        {
            get { return (string)this["ProxyPassword"]; }
            set { this["ProxyPassword"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProxyDomain
        {
            get { return (string)this["ProxyDomain"]; }
            set { this["ProxyDomain"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool EnabledLimit
        {
            get { return (bool)this["EnabledLimit"]; }
            set { this["EnabledLimit"] = value; }
        }

        /// <summary>
        /// 下载文件的保存目录；空为默认目录
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SaveFolder
        {
            get { return (string)this["SaveFolder"]; }
            set { this["SaveFolder"] = value; }
        }

        /// <summary>
        /// Bytes per second.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("102400")]
        public double MaxRateLimit
        {
            // The default of 102400 bytes per second equals 100 × 1024, that is 100 KiB per
            // second.
            get { return (double)this["MaxRateLimit"]; }
            set { this["MaxRateLimit"] = value; }
        }
    }
}
