using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A structure that only carries data through flows; it has no table and no base class.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class SimpleFlowStructure : DefinedDataStructure
    {
        public SimpleFlowStructure()
        {
            StorageOption = StorageOption.NotDatabaseStored;
        }

        [PropertyHidden]
        public override Type DefaultSuperClass => null;

        [PropertyHidden]
        public override string TreeName => "Flow Data Structures";
    }
}
