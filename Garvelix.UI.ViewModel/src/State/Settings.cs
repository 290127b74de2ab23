/*
 * Reads and writes UI settings in two ini files in a Config folder found from the application base
 * directory. UIConfig.ini is only read here, for the beta flag. UISettings.ini stores the run
 * count, the welcome flag, unlocked easter eggs, recent props and scenes, timeline filter flags,
 * and Tudou tokens with their expiry. Each property goes to the file on every access, with no
 * caching in this class, and no setter raises a change notification.
 */
using System;
using System.IO;

using Garvelix.Services;
using Garvelix.Services.Api;

using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.ViewModel.State
{
    public class Settings : BaseNotify
    {
        public Settings()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

            // Store the configuration in a directory above bin\. (../GarvelixGame/Config/UIConfig.ini)
            var path = Path.Combine(baseDirectory, @"..\GarvelixGame\Config");
            // GetFullPath resolves the ".." segment, so for a base of X\bin\ both files end up in
            // X\GarvelixGame\Config.
            path = Path.GetFullPath(path);
            var configPath = Path.Combine(path, "UIConfig.ini");
            var settingsPath = Path.Combine(path, "UISettings.ini");

            m_ConfigFile = new IniFile(configPath);
            m_SettingsFile = new IniFile(settingsPath);
        }

        /// <summary>
        /// Read-only: the config file has no writers in this class, and a missing key yields false.
        /// </summary>
        public bool IsBeta { get { return m_ConfigFile.ReadBool("General", "IsBeta", false); } }

        public int RunCount { get { return m_SettingsFile.ReadInt("General", "RunCount", 0); } set { m_SettingsFile.WriteInt("General", "RunCount", value); } }

        public bool HideWelcome { get { return m_SettingsFile.ReadBool("General", "HideWelcome", false); } set { m_SettingsFile.WriteBool("General", "HideWelcome", value); } }

        /// <summary>
        /// Each code is its own key under the EasterEggs section; codes never written read as
        /// false.
        /// </summary>
        public bool IsEasterEggUnlocked(string code) { return m_SettingsFile.ReadBool("EasterEggs", code, false); }

        public void SetEasterEggUnlocked(string code, bool isUnlocked) { m_SettingsFile.WriteBool("EasterEggs", code, isUnlocked); }

        public System.Collections.Generic.IEnumerable<int> RecentProps { get { return m_SettingsFile.ReadIntArray("RecentlyUsed", "Props"); } set { m_SettingsFile.WriteIntArray("RecentlyUsed", "Props", value); } }

        public System.Collections.Generic.IEnumerable<string> RecentScenes { get { return m_SettingsFile.ReadStringArray("RecentlyUsed", "Scenes"); } set { m_SettingsFile.WriteStringArray("RecentlyUsed", "Scenes", value); } }

        public bool IsFilterVisible { get { return m_SettingsFile.ReadBool("Timeline", "IsFilterVisible", false); } set { m_SettingsFile.WriteBool("Timeline", "IsFilterVisible", value); } }

        public bool IsShowAllSelected { get { return m_SettingsFile.ReadBool("Timeline", "IsShowAllSelected", false); } set { m_SettingsFile.WriteBool("Timeline", "IsShowAllSelected", value); } }

        /// <summary>
        /// A missing token reads as null rather than an empty string.
        /// </summary>
        public string TudouAuthToken { get { return m_SettingsFile.ReadString("Tudou", "AuthToken", null); } set { m_SettingsFile.WriteString("Tudou", "AuthToken", value); } }

        public string TudouAccessToken { get { return m_SettingsFile.ReadString("Tudou", "AccessToken", null); } set { m_SettingsFile.WriteString("Tudou", "AccessToken", value); } }

        public DateTime TudouTokenExpiry
        {
            get
            {
                // A missing expiry returns DateTime.MinValue, which is earlier than any real date.
                var token = m_SettingsFile.ReadString("Tudou", "AccessExpiry", null);
                if (token == null)
                    return DateTime.MinValue;

                try
                {
                    // DateTime.Parse uses the current culture and throws on text it cannot read;
                    // that case also falls back to MinValue.
                    return DateTime.Parse(token);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }

            set
            {
                // Written with the current culture's default format, so the stored value parses
                // back only under a compatible culture.
                m_SettingsFile.WriteString("Tudou", "AccessExpiry", value.ToString());
            }
        }

        #region Private members

        IniFile m_ConfigFile, m_SettingsFile;

        #endregion
    }
}
