/*
 * Base facade for plain data structures. The constructor sets database storage and BaseORMEntity
 * as superclass, and both properties are hidden, serialized, writable overrides.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    public class SimpleDataStructureFacade : DefinedDataStructureFacade
    {
        public SimpleDataStructureFacade(DefinedDataStructure definedDataStructure)
            : base(definedDataStructure)
        {
            StorageOption = StorageOption.DatabaseStored;
            SuperClass = typeof(BaseORMEntity).FullName;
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
                // Reports no superclass when the structure is not database stored but still
                // carries the default BaseORMEntity. For example, after StorageOption is set to
                // NotDatabaseStored the getter returns null while the base keeps BaseORMEntity.
                if (StorageOption == StorageOption.NotDatabaseStored &&
                    base.SuperClass == typeof(BaseORMEntity).FullName)
                    return null;
                else
                    return base.SuperClass;
            }
            set { base.SuperClass = value; }
        }
    }
}
