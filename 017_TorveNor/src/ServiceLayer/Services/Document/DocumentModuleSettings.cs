/*
 * Holds the stored settings that decide whether document contents go into the database or onto
 * disk, and under which directory. The two ORM fields are the persisted state. The properties
 * expose them to the data contract and to the property editor, ordered under "Storage".
 * GetSettings returns the instance kept by the module settings accessor, and document code reads
 * it each time it writes contents.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// Where document contents are kept: in the database, or as files under BaseDirectory (by
    /// default the Documents directory of the server's file storage location).
    /// </summary>
    [DataContract]
    [ORMEntity("document_module_settings")]
    public class DocumentModuleSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Null or empty means no directory was chosen, so the getter derives one on every read.
        /// </summary>
        [ORMField]
        private string baseDirectory;

        [ORMField]
        private StorageType storageType = StorageType.Database;

        [DataMember]
        [PropertyClassification(new string[] { "Storage" }, "Store Documents In", 0)]
        public StorageType StorageType
        {
            get { return storageType; }
            set { storageType = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Storage" }, "Base Directory", 1)]
        public string BaseDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(baseDirectory))
                {
                    // The default is worked out on each read and never written back, so it follows
                    // later changes to the file storage location. For example, a
                    // FileStorageLocation of "D:\Store" gives "D:\Store\Documents". When
                    // FileStorageLocation is null, BaseDirectoryConstant.BaseDirectory is used
                    // instead.
                    return Path.Combine(Settings.GetSettings().FileStorageLocation ?? BaseDirectoryConstant.BaseDirectory, "Documents");
                }
                return baseDirectory;
            }
            set { baseDirectory = value; }
        }

        public override void BeforeSave()
        {
            // The entity name is fixed on every save and set before the base class runs its own
            // save steps.
            EntityName = "Document Settings";
            base.BeforeSave();
        }

        public static DocumentModuleSettings GetSettings()
        {
            return ModuleSettingsAccessor<DocumentModuleSettings>.GetSettings();
        }
    }
}
