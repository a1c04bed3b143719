using System;
using System.IO;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// The server's settings, read from Settings.xml in the base directory. One instance is read
    /// and kept; SaveSettings writes it back.
    /// </summary>
    [XmlRoot("Settings")]
    public class Settings
    {
        public const string SETTINGS_FILE_NAME = "Settings.xml";

        private static readonly object settingsLock = new object();
        private static Settings settings;

        /// <summary>
        /// The parameters of the instance running in this process.
        /// </summary>
        public static InstanceParameters InstanceSettings { get; set; }

        public string ServerName { get; set; }
        public string ServerType { get; set; }
        public string PortalBaseUrl { get; set; }
        public string FileStorageLocation { get; set; }
        public string ServiceDLLLocation { get; set; }
        public DataBaseTypeEnum DataBaseType { get; set; }
        public string DatabaseConnectString { get; set; }
        public bool UseTimeZoneTranslation { get; set; }
        public bool MaintenanceMode { get; set; }
        public bool EnableSingleSignOn { get; set; }
        public bool HideSystemValidationWarning { get; set; }
        public bool UseLuceneFullTextSearch { get; set; }
        public bool NoLockReads { get; set; }

        /// <summary>
        /// While on, designs may not be created, edited or deleted on this server.
        /// </summary>
        public bool DeploymentLockEnabled { get; set; }
        public string AllowedIPAddresses { get; set; }
        public string DeniedIPAddresses { get; set; }

        public static string SettingsFilePath
        {
            get { return Path.Combine(BaseDirectoryConstant.BaseDirectory, SETTINGS_FILE_NAME); }
        }

        /// <summary>
        /// Reads Settings.xml once; a missing file is an error, because the server cannot run without it.
        /// </summary>
        public static Settings GetSettings()
        {
            if (settings != null)
            {
                return settings;
            }
            lock (settingsLock)
            {
                if (settings == null)
                {
                    string path = SettingsFilePath;
                    if (!File.Exists(path))
                    {
                        throw new FileNotFoundException("The server's Settings.xml was not found", path);
                    }
                    using (FileStream stream = File.OpenRead(path))
                    {
                        settings = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
                    }
                }
                return settings;
            }
        }

        /// <summary>
        /// Writes the settings held in memory back to Settings.xml.
        /// </summary>
        public static void SaveSettings()
        {
            lock (settingsLock)
            {
                if (settings == null)
                {
                    return;
                }
                using (FileStream stream = File.Create(SettingsFilePath))
                {
                    new XmlSerializer(typeof(Settings)).Serialize(stream, settings);
                }
            }
        }
    }
}
