using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Extra fields stored beside the entities of another type (ExtensionForType). A wrapper type
    /// named "[name]_[extended type short name]" is generated to hold an entity with its extension.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class EntityExtensionDataStructure : DefinedDataStructure
    {
        [WritableValue]
        [ORMField]
        private string extensionForType;

        [WritableValue]
        [ORMField]
        private string addCategoryName;

        [WritableValue]
        [ORMField]
        private string addSubCategoryName;

        public EntityExtensionDataStructure()
        {
            StorageOption = StorageOption.DatabaseStored;
        }

        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(AbstractDefinedEntityExtensionData);

        [PropertyHidden]
        public override string TreeName => "Entity Extensions";

        /// <summary>
        /// Full name of the entity type that is extended.
        /// </summary>
        [DataMember]
        [PropertyClassification("Extension For Type", 0)]
        public string ExtensionForType
        {
            get { return extensionForType; }
            set { extensionForType = value; }
        }

        /// <summary>
        /// The extended type's name without its namespace.
        /// </summary>
        [PropertyHidden]
        public string ExtensionForTypeShortName
        {
            get
            {
                if (string.IsNullOrEmpty(extensionForType))
                    return extensionForType;
                return extensionForType.Substring(extensionForType.LastIndexOf('.') + 1);
            }
        }

        [PropertyHidden]
        public string WrapperTypeNameShortName
        {
            get { return StringUtils.StripInvalidCharactersFromLanguageName(this.DataTypeName + "_" + this.ExtensionForTypeShortName); }
        }

        [PropertyHidden]
        public string WrapperTypeFullName
        {
            get { return this.DataTypeNameSpace + "." + WrapperTypeNameShortName; }
        }

        /// <summary>
        /// Full names of the entity types that can be extended: every concrete platform entity.
        /// </summary>
        [PropertyHidden]
        public string[] AvailableEntityTypes
        {
            get
            {
                return TypeUtilities.FindAllPublicTypes(typeof(AbstractEntity))
                    .Where(t => !t.IsAbstract)
                    .Select(t => t.FullName)
                    .OrderBy(n => n)
                    .ToArray();
            }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Category Name", 4)]
        public string AddCategoryName
        {
            get => addCategoryName;
            set => addCategoryName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Sub Category Name", 6)]
        public string AddSubCategoryName
        {
            get => addSubCategoryName;
            set => addSubCategoryName = value;
        }
    }
}
