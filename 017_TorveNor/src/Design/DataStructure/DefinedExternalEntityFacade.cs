/*
 * Wraps a DefinedExternalEntity for the designer. The constructor fixes the storage option to not
 * database stored and the superclass to BaseDefinedExternalPlatformEntity's full name, and both
 * are re-declared as hidden, serialized, writable overrides that only forward to the base. The
 * three action properties read and write straight through to the wrapped entity, so the facade
 * keeps no copy of their values.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System.Runtime.Serialization;
using System.Web.UI;

namespace TorveNor.Design.DataStructure
{
    public class DefinedExternalEntityFacade : DefinedDataStructureFacade
    {
        /// <summary>
        /// Typed reference to the wrapped entity, which the action properties below read and write
        /// through.
        /// </summary>
        private DefinedExternalEntity definedExternalEntity;
        public DefinedExternalEntityFacade(DefinedExternalEntity definedExternalEntity)
            : base(definedExternalEntity)
        {
            this.definedExternalEntity = definedExternalEntity;
            // Set after the base constructor has run, so these values replace whatever the base
            // assigned.
            StorageOption = StorageOption.NotDatabaseStored;
            SuperClass = typeof(BaseDefinedExternalPlatformEntity).FullName;            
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
            get { return base.SuperClass; }
            set { base.SuperClass = value; }
        }
        
        [PropertyClassification("Actions"), DataMember]
        public bool ShowEditAction
        {
            get { return definedExternalEntity.ShowEditAction; }
            set
            {
                definedExternalEntity.ShowEditAction = value;
            }
        }

        [PropertyClassification("Actions"), DataMember]
        public bool ShowDeleteAction
        {
            get { return definedExternalEntity.ShowDeleteAction; }
            set
            {
                definedExternalEntity.ShowDeleteAction = value;
            }
        }

        [PropertyClassification("Actions"), DataMember]
        public string DefaultEditCategoryLabel
        {
            get { return definedExternalEntity.DefaultEditCategoryLabel; }
            set
            {
                definedExternalEntity.DefaultEditCategoryLabel = value;
            }
        }

    }
}
