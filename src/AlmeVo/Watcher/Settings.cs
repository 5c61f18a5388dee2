/*
 * Static front over one per-user ApplicationSettingsBase store. Each property reads from the
 * store, and each setter assigns and then calls Save, so a value is persisted as soon as it is set
 * and no separate save step exists. Setting several values in a row therefore saves several times.
 */
using System.Configuration;

namespace AlmeVo.Watcher
{
    /// <summary>
    ///     Настройки пользователя, сохраняемые между запусками
    /// </summary>
    static class Settings
    {
        private sealed class Store : ApplicationSettingsBase
        {
            [UserScopedSetting, DefaultSettingValue("")]
            public string Login { get { return (string)this["Login"]; } set { this["Login"] = value; } }

            [UserScopedSetting, DefaultSettingValue("")]
            public string Pasword { get { return (string)this["Pasword"]; } set { this["Pasword"] = value; } }

            /// <summary>
            /// The default is given as text and converted to int when the setting is first read, so
            /// a fresh user starts at 0.
            /// </summary>
            [UserScopedSetting, DefaultSettingValue("0")]
            public int LastOrderId { get { return (int)this["LastOrderId"]; } set { this["LastOrderId"] = value; } }

            [UserScopedSetting, DefaultSettingValue("True")]
            public bool Help_TrayIcon { get { return (bool)this["Help_TrayIcon"]; } set { this["Help_TrayIcon"] = value; } }
        }

        /// <summary>
        /// Created once and shared by every property for the life of the process.
        /// </summary>
        private static readonly Store _store = new Store();

        public static string Login
        {
            get { return _store.Login; }
            set { _store.Login = value; _store.Save(); }
        }

        public static string Pasword
        {
            get { return _store.Pasword; }
            set { _store.Pasword = value; _store.Save(); }
        }

        public static int LastOrderId
        {
            get { return _store.LastOrderId; }
            set { _store.LastOrderId = value; _store.Save(); }
        }

        public static bool Help_TrayIcon
        {
            get { return _store.Help_TrayIcon; }
            set { _store.Help_TrayIcon = value; _store.Save(); }
        }
    }
}
