using System;
using System.Data.Common;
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

        /// <summary>
        /// Marks a value encrypted by Encrypt; what follows it is the cipher text in hex.
        /// </summary>
        private const string ENCRYPTED_PREFIX = "ENCRYPTED:";
        private const string ENCRYPTION_KEY_CATEGORY = "Settings";
        private const int ENCRYPTION_KEY_SIZE = 256;

        private static readonly object settingsLock = new object();
        private static Settings settings;

        /// <summary>
        /// The parameters of the instance running in this process.
        /// </summary>
        public static InstanceParameters InstanceSettings { get; set; }

        public string ServerName { get; set; }
        public string ServerType { get; set; }
        public string PortalBaseUrl { get; set; }

        /// <summary>
        /// When set, the portal's base URL used in place of the one taken from the request (a server
        /// behind a proxy).
        /// </summary>
        public string ForceBaseURI { get; set; }

        /// <summary>
        /// The SameSite mode of the cookies the portal sets; Unspecified leaves it to the browser.
        /// </summary>
        public SameSiteCookieMode DefaultSameSiteCookieMode { get; set; } = SameSiteCookieMode.Unspecified;
        public string FileStorageLocation { get; set; }
        public string ServiceDLLLocation { get; set; }
        public DataBaseTypeEnum DataBaseType { get; set; }
        public string DatabaseConnectString { get; set; }
        public string SecondaryDatabaseConnectString { get; set; }
        public bool UseTimeZoneTranslation { get; set; }
        public bool MaintenanceMode { get; set; }
        public bool EnableSingleSignOn { get; set; }
        public bool HideSystemValidationWarning { get; set; }
        public bool UseLuceneFullTextSearch { get; set; }
        public bool UserIdCaseSensitive { get; set; }
        public bool NoLockReads { get; set; }

        /// <summary>
        /// While on, designs may not be created, edited or deleted on this server.
        /// </summary>
        public bool DeploymentLockEnabled { get; set; }

        public string ServiceClientDLLLocation { get; set; }
        public string WinLibsLocation { get; set; }
        public string WebPagesLocation { get; set; }
        public string SLLibsLocation { get; set; }
        public string WebLibsLocation { get; set; }
        public string CliLibsLocation { get; set; }
        public string InstallServiceDLLLocation { get; set; }
        public string InstallWindowsDLLLocation { get; set; }
        public string InstallWebPagesLocation { get; set; }
        public string InstallSilverLightLibsLocation { get; set; }
        public string InstallWebHostFileLocation { get; set; }
        public string InstallCliDLLLocation { get; set; }
        public string SilverlightSDKAssembliesLocation { get; set; }
        public string DotNetFrameworkDll { get; set; }
        public string SlFrameworkDll { get; set; }
        public string MovedDLLLocation { get; set; }
        public string ToolsDirectory { get; set; }
        public string LogsDirectory { get; set; }
        public string LogFileBaseName { get; set; }
        public string InstanceBaseDirectory { get; set; }
        public string PrototypeInstanceBaseDirectory { get; set; }
        public string HostName { get; set; }
        public string VirtualDirectoryName { get; set; }
        public string SelfHostingVirtualDirectoryName { get; set; }
        public string ApplicationName { get; set; }
        public string LocallyAddressableIISWebsiteIPOrDNSName { get; set; }
        public string ClusterAddressableIP { get; set; }
        public string ClusterPortalBaseUrl { get; set; }
        public string DefaultInstanceName { get; set; }
        public string ServerAdministratorEmail { get; set; }
        public string SendErrorsTo { get; set; }
        public string SplashScreenText { get; set; }
        public string LoginPageAllowedIPs { get; set; }

        public bool Offline { get; set; }
        public bool IsMultiTenantServer { get; set; }
        public bool EnableCommunicationCompression { get; set; }
        public bool IgnoreAllCertificateErrors { get; set; }
        public bool ORMSaveByMerge { get; set; }
        public bool OptimizeDataMemberAccess { get; set; }
        public bool SkipTypeCheckOnInitialization { get; set; }
        public bool SkipEnforceDBExistsStep { get; set; }
        public bool HideCreatedByOnImport { get; set; }
        public bool ShowDraftModeApps { get; set; }
        public bool SuppressNewUserWizard { get; set; }
        public bool LaunchDebuggerOnUnitTestFail { get; set; }
        public bool OutputSQLProfileLog { get; set; }
        public bool DynamicLocalModuleLoading { get; set; }
        public bool UsePrototypeInstance { get; set; }
        public bool SplitInstancesToProcesses { get; set; }
        public bool SendWakeUpUsingOneWayCall { get; set; }
        public bool EnableWSHttp { get; set; }
        public bool EnableNetTcp { get; set; }
        public bool EnableNamedPipe { get; set; }

        public int HttpPort { get; set; } = 80;
        public int HttpsPort { get; set; } = 443;
        public int SignalRPort { get; set; }
        public int MinBytesToCompress { get; set; }
        public int DefaultDatabaseQueryTimeout { get; set; } = 30;
        public int InstallScriptsMaxTimeOutInMinutes { get; set; }
        public int AsyncCheckPeriod { get; set; } = AsyncRequest.DEFAULT_CHECK_STATUS_PERIOD;
        public int AsyncNumChecks { get; set; } = AsyncRequest.DEFAULT_MAX_NUMBER_CHECK_STATUS;
        public int LogSqlStatementsTakingMoreThanSeconds { get; set; }
        public int LogAPICallsTakingMoreThanSeconds { get; set; }
        public int LogFlowStepsTakingMoreThanMilliseconds { get; set; }
        public long LogFileMaxSize { get; set; } = 10 * 1024 * 1024;
        public int LogMaxBackups { get; set; } = 10;
        public int DuplicateLogMessageTimingInSeconds { get; set; } = 300;
        public bool WaitForDebugger { get; set; }
        public bool EnableHttp { get; set; } = true;
        public bool EnableHttps { get; set; }
        public bool EnableHttpToHttpsRedirection { get; set; }
        public string HttpsCertificatePath { get; set; }
        public string HttpsCertificatePassword { get; set; }
        public string ServiceAccountPassword { get; set; }
        public string EnvironmentName { get; set; } = "Production";
        public bool CaptureAspNetLogs { get; set; }
        public string HostingConfigurationServerBaseURL { get; set; }
        public bool RestartStoppedInstances { get; set; }
        public int ServerHeartBeatIntervalInSeconds { get; set; }
        public string MSSqlReplicationPublicationName { get; set; }
        public FullTextStatus FullTextSearch { get; set; }
        public MailSettings Mail { get; set; }

        /// <summary>
        /// Connection string templates for the databases of new instances; [dbname] and
        /// [servername] are filled in per instance.
        /// </summary>
        public string InstanceDatabaseConnectStringTemplate { get; set; }
        public string InstanceSecondaryDatabaseConnectStringTemplate { get; set; }

        /// <summary>
        /// ServerType read as the enum; an unset or unknown value is the enum's first value.
        /// </summary>
        public Utilities.ServerType GetServerType()
        {
            Utilities.ServerType type;
            return Enum.TryParse(ServerType, true, out type) ? type : default(Utilities.ServerType);
        }

        /// <summary>
        /// The password of the account the instance services run as, decrypted when it was saved encrypted.
        /// </summary>
        public string GetServiceAccountPassword()
        {
            return DecryptedString(ServiceAccountPassword);
        }

        public string GetDatabaseConnectionString()
        {
            return DatabaseConnectString;
        }

        /// <summary>
        /// The backup database's connection string; the main one when no backup is set, so a
        /// server without a backup never switches to one.
        /// </summary>
        public string GetSecondaryDatabaseConnectionString()
        {
            return string.IsNullOrEmpty(SecondaryDatabaseConnectString) ? DatabaseConnectString : SecondaryDatabaseConnectString;
        }

        /// <summary>
        /// The database (catalog) named in the main connection string.
        /// </summary>
        public string GetCurrentDatabaseName()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = DatabaseConnectString ?? string.Empty;
            object name;
            if (builder.TryGetValue("Database", out name) || builder.TryGetValue("Initial Catalog", out name))
            {
                return Convert.ToString(name);
            }
            return null;
        }

        /// <summary>
        /// Switches this server to the backup database: the backup connection string becomes the
        /// main one, and the former main one is kept as the backup.
        /// </summary>
        public void UseBackupConnectionString()
        {
            string primary = DatabaseConnectString;
            DatabaseConnectString = GetSecondaryDatabaseConnectionString();
            SecondaryDatabaseConnectString = primary;
        }

        public string GetInstanceDatabaseConnectionStringTemplate()
        {
            return InstanceDatabaseConnectStringTemplate;
        }

        public string GetInstanceSecondaryDatabaseConnectionStringTemplate()
        {
            return InstanceSecondaryDatabaseConnectStringTemplate;
        }

        public int GetHttpEndPointPort()
        {
            return HttpPort;
        }

        public int GetHttpsEndPointPort()
        {
            return HttpsPort;
        }
        public string AllowedIPAddresses { get; set; }
        public string DeniedIPAddresses { get; set; }

        public static string SettingsFilePath
        {
            get { return Path.Combine(BaseDirectoryConstant.BaseDirectory, SETTINGS_FILE_NAME); }
        }

        /// <summary>
        /// Encrypts a value with this installation's settings key; IsEncrypted tells the result
        /// from plain text.
        /// </summary>
        public static string Encrypt(string value)
        {
            if (value == null)
            {
                return null;
            }
            byte[] key = EncryptionKeys.Instance.GetKey(ENCRYPTION_KEY_CATEGORY, SymetricalCryptographyTypes.Aes, ENCRYPTION_KEY_SIZE);
            EncryptionHelper helper = new EncryptionHelper { Encoding = System.Text.Encoding.UTF8 };
            return ENCRYPTED_PREFIX + EncryptionHelper.ToHexString(helper.EncryptString(key, value, SymetricalCryptographyTypes.Aes));
        }

        /// <summary>
        /// A null value holds nothing to encrypt, so it counts as encrypted.
        /// </summary>
        public static bool IsEncrypted(string value)
        {
            return value == null || value.StartsWith(ENCRYPTED_PREFIX, StringComparison.Ordinal);
        }

        /// <summary>
        /// The plain text of a value made by Encrypt; a value that is not encrypted is returned as it is.
        /// </summary>
        public static string DecryptedString(string value)
        {
            if (value == null || !IsEncrypted(value))
            {
                return value;
            }
            byte[] key = EncryptionKeys.Instance.GetKey(ENCRYPTION_KEY_CATEGORY, SymetricalCryptographyTypes.Aes, ENCRYPTION_KEY_SIZE);
            EncryptionHelper helper = new EncryptionHelper { Encoding = System.Text.Encoding.UTF8 };
            return helper.DecryptString(key, EncryptionHelper.FromHexString(value.Substring(ENCRYPTED_PREFIX.Length)), SymetricalCryptographyTypes.Aes);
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
        /// Drops the settings held in memory and reads Settings.xml again.
        /// </summary>
        public static void ReloadSettings()
        {
            lock (settingsLock)
            {
                settings = null;
            }
            GetSettings();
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
