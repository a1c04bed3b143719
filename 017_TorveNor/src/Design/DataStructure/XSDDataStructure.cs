using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Types generated from XSD schema files, kept with the files, the classes for which serialize and deserialize steps are offered and the folder the generated types are registered in.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class XSDDataStructure : AbstractFolderEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string xsdDataStructureId;

        [WritableValue]
        [ORMField("classes_to_generate_factories", typeof(StringArrayFieldConverter))]
        private string[] classesToGenerateFactories;

        [WritableValue]
        [ORMField(typeof(ORMWritableFieldConverter))]
        private FileData[] xsdData;

        [WritableValue]
        [ORMField(typeof(KeyFieldConverter))]
        private string dataStructuresFolderId;

        [DataMember]
        [PropertyHidden]
        public string XsdDataStructureId
        {
            get { return xsdDataStructureId; }
            set { xsdDataStructureId = value; }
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
        public FileData[] XsdData
        {
            get { return xsdData; }
            set { xsdData = value; }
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
    }
}
