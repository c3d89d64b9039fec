using System;
using System.Configuration;
using System.IO;
using Renci.SshNet;

namespace ugc_fwupdate_cli.Utility
{
    public class AppConfigHelper
    {
        private static Configuration OpenConfiguration()
        {
            // The file is opened anew on every call, so each read sees what SetValueByKey saved,
            // at the cost of a file read per call.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        public static string GetValueByKey(string key)
        {
            // A missing key gives null, which callers tell apart from an empty value.
            var setting = OpenConfiguration().AppSettings.Settings[key];
            return setting == null ? null : setting.Value;
        }

        public static void SetValueByKey(string key, string value)
        {
            Configuration configuration = OpenConfiguration();
            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }

            // Save writes only the changed settings. RefreshSection drops the cached section, so
            // later ConfigurationManager.AppSettings reads see the new value.
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static KeyValueConfigurationCollection GetAllValues()
        {
            // This collection belongs to a configuration that is never saved, so changes made to
            // it are lost.
            return OpenConfiguration().AppSettings.Settings;
        }

        public static PrivateKeyFile[] GetPrivateKey()
        {
            string path = GetValueByKey("privatekey");
            // A key file that is not configured or does not exist gives an empty array, not an
            // exception.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return new PrivateKeyFile[0];
            }

            // The key is loaded without a passphrase.
            return new[] { new PrivateKeyFile(path) };
        }
    }
}
