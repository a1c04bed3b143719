using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Types generated from a JSON sample. The sample is kept with the classes for which
    /// serialize and deserialize steps are offered, and the folder the generated types are
    /// registered in.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class JsonDataStructure : AbstractFolderEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string jsonDataStructureId;

        [WritableValue]
        [ORMField]
        private string dataTypeNamespace;

        [WritableValue]
        [ORMField("classes_to_generate_factories", typeof(StringArrayFieldConverter))]
        private string[] classesToGenerateFactories;

        [WritableValue]
        [ORMField(typeof(ORMBinaryFieldConverter))]
        private byte[] jsonData;

        [WritableValue]
        [ORMField]
        private bool allowNullableValues;

        [WritableValue]
        [ORMField(typeof(KeyFieldConverter))]
        private string dataStructuresFolderId;

        [WritableValue]
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] definedDataStructureIds;

        [DataMember]
        [PropertyHidden]
        public string JsonDataStructureId
        {
            get { return jsonDataStructureId; }
            set { jsonDataStructureId = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Namespace", "Structure")]
        public string DataTypeNamespace
        {
            get { return dataTypeNamespace; }
            set { dataTypeNamespace = value; }
        }

        /// <summary>
        /// The generated classes that get serialize and deserialize steps.
        /// </summary>
        [DataMember]
        [PropertyClassification(2, "Classes To Generate Steps For", "Structure")]
        public string[] ClassesToGenerateFactories
        {
            get { return classesToGenerateFactories; }
            set { classesToGenerateFactories = value; }
        }

        [DataMember]
        [PropertyHidden]
        public byte[] JsonData
        {
            get { return jsonData; }
            set { jsonData = value; }
        }

        [DataMember]
        [PropertyClassification(3, "Allow Nullable Values", "Structure")]
        public bool AllowNullableValues
        {
            get { return allowNullableValues; }
            set { allowNullableValues = value; }
        }

        /// <summary>
        /// The folder the generated types are registered in.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string DataStructuresFolderId
        {
            get { return dataStructuresFolderId; }
            set { dataStructuresFolderId = value; }
        }

        /// <summary>
        /// Full names of the data structures generated from the sample.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string[] DefinedDataStructureIds
        {
            get { return definedDataStructureIds; }
            set { definedDataStructureIds = value; }
        }
    }
}
