/*
 * Stores a folder's database connection settings as an ORM entity extension, and keeps a masked,
 * encrypted flow constant that matches them. The connectionString field holds the encrypted form.
 * The ConnectionString setter encrypts plain text, and the getter decrypts through a shared
 * time-bound cache. UseCurrentDatabase redirects both the getter and DBType to the current ORM
 * connection and settings. After every read and save, CreateConstant finds the owning folder,
 * derives the constant name from the folder's name, and creates or re-encrypts that constant.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;


using TorveNor.ServiceLayer.Services.Folder;

using TorveNor.ServiceLayer;



namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    [ORMEntity]
    [ExtensionForType(typeof(Folder.Folder))]
    [Writable]
    [DataContract]
    public class DatabaseData : AbstractEntityExtensionData
    {
        /// <summary>
        /// Holds ciphertext whenever the value arrived through the ConnectionString setter or the
        /// constructors; the getter decrypts it on demand.
        /// </summary>
        [ORMField(2000, typeof(FixedLengthStringFieldConverter))]
        [WritableValue]
        private string connectionString;

        [ORMField]
        [WritableValue]
        private DataBaseTypeEnum dbType;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string agentId;

        /// <summary>
        /// When true, ConnectionString, DBType and GetEncryptedConnectionString ignore the stored
        /// connection and type and use the current ORM connection and settings instead.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useCurrentDatabase;
        
        public override void AfterRead()
        {
            base.AfterRead();

            // Checking the constant on load repairs one that is missing or was stored in plain
            // text.
            CreateConstant();
        }
        
        internal void CreateConstant()
        {
            // Returns early when there is no owning folder, because the constant name is built
            // from the folder's name.
            Folder.Folder folder = GetEntity<Folder.Folder>();
            if (folder == null)
            {
                // It's very possible the entity hasn't been saved yet.
                return;
            }
            
            string constantName = DatabaseIntegrationConstants.GetConstantNameForConnection(folder.EntityName);
            Design.Flow.SystemConstants.FlowConstant constant = Design.Flow.SystemConstants.FlowConstant.GetByName(constantName);

            // Is there no constant at all?  This happens when this object is saved but not the folder.
            if (constant == null)
            {
                // Starting with 6.0, we create SystemConstants to store connection strings.  (Which are encrypted.)
                // Always create and update them.
                new Design.Flow.SystemConstants.FlowConstant
                {
                    EntityName = constantName,
                    EntityFolderID = Constants.FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID,
                    StringConstant = GetEncryptedConnectionString(),
                    MaskValue = true,
                }.Store();
            }
            else
            {
                // Was it previously stored unencrypted?  Fix it now and re-encrypt.
                if (constant.IsUnset || !Settings.IsEncrypted(constant.StringConstant))
                {
                    // An existing constant that already holds an encrypted value is left as it is,
                    // even when the connection string has changed since.
                    constant.StringConstant = GetEncryptedConnectionString();
                    constant.Store();
                }
            }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Repeats the constant check after each save, so a constant missing at load time is
            // created once both entities are stored.
            CreateConstant();
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public DatabaseData() : base() { }
        public DatabaseData(DataBaseTypeEnum dbType, string connectionString) : this(dbType, connectionString, null, false, null) {}
        /// <summary>
        /// Assigns through AgentId and ConnectionString so that a plain-text connection string is
        /// encrypted and cached; the two-argument form passes no agent, false and no flow.
        /// </summary>
        public DatabaseData(DataBaseTypeEnum dbType, string connectionString, string agentId, bool useCurrentDatabase, string flowId)
        {
            this.AgentId = agentId;
            this.dbType = dbType;
            this.ConnectionString = connectionString;
            this.useCurrentDatabase = useCurrentDatabase;
            this.FlowId = flowId;
        }

        [DataMember]
        public bool UseCurrentDatabase {
             get { return useCurrentDatabase; }
            set { useCurrentDatabase = value; }
        }

        /// <summary>
        /// With UseCurrentDatabase, the current ORM connection string is encrypted on every call.
        /// Otherwise a non-empty plain-text value is encrypted, and an encrypted, empty or null
        /// value is returned as stored.
        /// </summary>
        public string GetEncryptedConnectionString()
        {
            if (this.UseCurrentDatabase) {
                return Settings.Encrypt(GetCurrentConnectionString());
            } else {
                if (!string.IsNullOrEmpty(connectionString) && !Settings.IsEncrypted(connectionString))
                    return Settings.Encrypt(connectionString);
            }
            return connectionString;
        }

        /// <summary>
        /// Shared by all instances and keyed by ciphertext, so entities holding the same encrypted
        /// string reuse one decryption while the entry lasts.
        /// </summary>
        private static TimeBoundCache<string, string> DECRYPTED_CONN_STR_CACHE = new TimeBoundCache<string, string>(TimeSpan.FromHours(1), TimeSpan.FromHours(1));

        [DataMember]
        public string ConnectionString
        {
            get {
                if (this.UseCurrentDatabase) {
                    return GetCurrentConnectionString();
                } else {
                    // A cache hit skips decryption; a stored value that is not encrypted is
                    // returned unchanged and is never cached.
                    if (DECRYPTED_CONN_STR_CACHE.TryGetValue(connectionString, out string decrypted))
                    {
                        return decrypted;
                    }
                    if (Settings.IsEncrypted(connectionString))
                    {
                        string encrypted = Settings.DecryptedString(connectionString);
                        DECRYPTED_CONN_STR_CACHE[connectionString] = encrypted;
                        return encrypted;
                    } else {
                        return connectionString;
                    }
                }
            }
            set {
                // Plain text is encrypted before storage, and the cache is primed from ciphertext
                // to plain text so the next get skips decryption; an already encrypted value is
                // stored unchanged.
                if (!Settings.IsEncrypted(value))
                {
                    this.connectionString = Settings.Encrypt(value);
                    DECRYPTED_CONN_STR_CACHE[connectionString] = value;
                }
                else
                {
                    this.connectionString = value;
                }
            }
        }

        [DataMember]
        public DataBaseTypeEnum DBType
        {
            get {
                // The stored dbType is kept but is not returned while UseCurrentDatabase is true.
                if (this.UseCurrentDatabase)
                {
                    return Settings.GetSettings().DataBaseType;
                }
                else
                {
                    return this.dbType;
                }
            }
            set { this.dbType = value; }
        }

        [DataMember]
        public string AgentId
        {
            get { return agentId; }
            set { this.agentId = value; }
        }

        public static string GetCurrentConnectionString()
        {
            return DynamicORM.ConnectionString;
        }

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        [DataMember]
        public string FlowId { get; set; }

        [ORMField]
        [WritableValue]
        [DataMember]
        public bool ODBCSupportsTOP { get; set; }

        /// <summary>
        /// Unlike the other settings, it has no ORMField, so only the data contract and
        /// WritableValue cover it.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string ConnectionName { get; set; }
        
    }
}
