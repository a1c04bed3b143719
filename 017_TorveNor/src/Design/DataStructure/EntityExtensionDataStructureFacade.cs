/*
 * Designer facade for a structure that extends another entity type. It is database stored with
 * AbstractDefinedEntityExtensionData as superclass, lets the user pick the extended type from a
 * dropdown, and derives a wrapper type name from the data type name and that type's short name.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    public class EntityExtensionDataStructureFacade : DefinedDataStructureFacade
    {
        private EntityExtensionDataStructure entityExtensionDataStructure;
        
        /// <summary>
        /// Backing value for ExtensionForType, held on the facade as well as pushed to the wrapped
        /// structure. The getter returns only this copy, so a change made on the structure directly
        /// is not seen here.
        /// </summary>
        [ORMField]
        private string extensionForType;

        public EntityExtensionDataStructureFacade(EntityExtensionDataStructure entityExtensionDataStructure)
            : base(entityExtensionDataStructure)
        {
            this.entityExtensionDataStructure = entityExtensionDataStructure;
            StorageOption = StorageOption.DatabaseStored;
            SuperClass = typeof (AbstractDefinedEntityExtensionData).FullName;
        }

        [WritableValue]
        [DataMember]
        [SelectStringEditor("AvailableEntityTypes", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification("Extension For Type", 0)]
        [RequiredProperty("Type Name Must Be Specified")]
        public string ExtensionForType
        {
            get { return this.extensionForType; }
            set
            {
                this.extensionForType = value;
                this.entityExtensionDataStructure.ExtensionForType = value;
                OnPropertyChanged("ExtensionForType");
            }
        }

        public string ExtensionForTypeShortName
        {
            get { return entityExtensionDataStructure.ExtensionForTypeShortName; }
        }

        public string WrapperTypeNameShortName
        {
            // Joins DataTypeName and the extended type's short name with an underscore and passes
            // the result through StripInvalidCharactersFromLanguageName; for example, "Notes" and
            // "Order" give "Notes_Order" before stripping.
            get { return StringUtils.StripInvalidCharactersFromLanguageName(this.DataTypeName + "_" + this.ExtensionForTypeShortName); }
        }

        public string WrapperTypeFullName
        {
            // Prefixes the short wrapper name with DataTypeNameSpace and a dot.
            get { return this.DataTypeNameSpace + "." + WrapperTypeNameShortName; }
        }

        [DataMember]
        [PropertyHidden]
        public string[] AvailableEntityTypes
        {
            get { return this.entityExtensionDataStructure.AvailableEntityTypes; }
        }

        [PropertyHidden]
        [DataMember]
        [WritableValue]
        public override StorageOption StorageOption
        {
            get { return base.StorageOption; }
            set { base.StorageOption = value; }
        }

        [PropertyHidden]
        [DataMember]
        [WritableValue]
        public override string SuperClass
        {
            get
            {
                return base.SuperClass;
            }
            set
            {
                base.SuperClass = value;
            }
        }
    }
}
