/*
 * Keeps a JSON schema, stored as raw bytes, together with the namespace of the types made from it
 * and the full names of the generated structures. The schema and its outputs are therefore saved
 * and exported as one folder entity.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Flow structures generated from a JSON schema: the schema is kept with the ids of the
    /// structures made from it.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class JsonSchemaDataStructure : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key of the ORM row; hidden in the property editor.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string jsonSchemaDataStructureId;

        [WritableValue]
        [ORMField]
        private string dataTypeNamespace;

        /// <summary>
        /// Schema bytes go through ORMBinaryFieldConverter. The property hands out this same array,
        /// so changes to its contents reach the stored value.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(ORMBinaryFieldConverter))]
        private byte[] jsonSchemaData;

        /// <summary>
        /// Stored as one field through StringArrayFieldConverter; null until set.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] definedDataStructureIDs;

        [DataMember]
        [PropertyHidden]
        public string JsonSchemaDataStructureId
        {
            get { return jsonSchemaDataStructureId; }
            set { jsonSchemaDataStructureId = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Namespace", "Structure")]
        public string DataTypeNamespace
        {
            get { return dataTypeNamespace; }
            set { dataTypeNamespace = value; }
        }

        [DataMember]
        [PropertyHidden]
        public byte[] JsonSchemaData
        {
            get { return jsonSchemaData; }
            set { jsonSchemaData = value; }
        }

        /// <summary>
        /// Full names of the flow structures generated from the schema.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string[] DefinedDataStructureIDs
        {
            get { return definedDataStructureIDs; }
            set { definedDataStructureIDs = value; }
        }
    }
}
