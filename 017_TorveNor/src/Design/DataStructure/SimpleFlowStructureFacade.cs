/*
 * Facade for flow structures that are marked not database stored at construction. Unlike
 * SimpleDataStructureFacade, it assigns no superclass, and its SuperClass getter returns the base
 * value unchanged, with no null substitution.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    public class SimpleFlowStructureFacade : DefinedDataStructureFacade
    {
        public SimpleFlowStructureFacade(DefinedDataStructure definedDataStructure)
            : base(definedDataStructure)
        {
            // Set after the base constructor runs, replacing whatever storage option it assigned.
            StorageOption = StorageOption.NotDatabaseStored;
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
    }
}
