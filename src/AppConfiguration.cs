/*
 * Reads and writes keys in the running executable's appSettings section. GetAppConfig reads
 * through ConfigurationManager's cached settings. The three write methods each open the exe's
 * configuration file, change its settings collection, save only the modified parts, and then
 * refresh the section so that the next GetAppConfig call sees the new value rather than the cached
 * one.
 */
using System.Configuration;


namespace RemoteLibrary
{
    public class AppConfiguration
    {
        public static string GetAppConfig(string key)
        {
            // AppSettings is a NameValueCollection, so a key that is not present yields null
            // rather than an exception.
            return ConfigurationManager.AppSettings[key];
        }

        public static void SetAppConfig(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // Removing the key first leaves the section with a single entry for the key, holding
            // only the new value.
            settings.Remove(key);
            settings.Add(key, value);

            // Save the configuration file.
            config.Save(ConfigurationSaveMode.Modified);

            // Force a reload of a changed section.
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
        }
        public static void AddAppConfig(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // There is no Remove first, unlike SetAppConfig, so a key that already exists is
            // handled by Add's own behaviour.
            config.AppSettings.Settings.Add(key, value);

            // Save the configuration file.
            config.Save(ConfigurationSaveMode.Modified);

            // Force a reload of a changed section.
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
        }

        public static void RemoveAppConfig(string key)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // Any failure in the remove, save or refresh is caught and dropped, so the caller gets
            // no signal that the key is still there.
            try
            {
                settings.Remove(key);
                // Save the configuration file.
                config.Save(ConfigurationSaveMode.Modified);

                // Force a reload of a changed section.
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch { }
        }
    }
}
