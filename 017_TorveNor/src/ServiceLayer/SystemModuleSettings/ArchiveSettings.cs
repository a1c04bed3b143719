/*
 * Stores, as module settings, a default number of days and per-type overrides kept in a
 * one-to-many relation of TypeArchiveSetting entries.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.SystemModuleSettings
{
    /// <summary>
    /// How many days entities are kept before they are archived: DefaultArchiveDays for every
    /// type, unless TypeArchiveSettings holds an entry for the type.
    /// </summary>
    [DataContract]
    [ORMEntity("archive_settings")]
    public class ArchiveSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Thirty days until a stored value replaces it.
        /// </summary>
        [ORMField]
        private int defaultArchiveDays = 30;

        /// <summary>
        /// Linked to the child rows through their archiveSettingsId column; the array property
        /// below reads and replaces its Items.
        /// </summary>
        ORMOneToManyRelationship<TypeArchiveSetting> typeArchiveSettings = new ORMOneToManyRelationship<TypeArchiveSetting>("archiveSettingsId", false)
        {
            DeleteOrphans = true
        };

        [DataMember]
        [PropertyClassification(new string[] { "Archive Settings" }, "Default Days", 0)]
        public int DefaultArchiveDays
        {
            get { return defaultArchiveDays; }
            set { defaultArchiveDays = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Archive Settings" }, "Days Per Type", 1)]
        public TypeArchiveSetting[] TypeArchiveSettings
        {
            get { return typeArchiveSettings.Items; }
            set { typeArchiveSettings.Items = value; }
        }

        public override void BeforeSave()
        {
            // The name is set on every save, overriding any other value, before the base class
            // runs its own save logic.
            EntityName = "Archive Settings";
            base.BeforeSave();
        }
    }
}
