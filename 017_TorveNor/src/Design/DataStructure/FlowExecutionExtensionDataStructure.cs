using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Extra data stored with each flow execution: a database stored structure derived from
    /// AbstractFlowExecutionExtensionData, with no entity service.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class FlowExecutionExtensionDataStructure : DefinedDataStructure
    {
        public FlowExecutionExtensionDataStructure()
        {
            StorageOption = StorageOption.DatabaseStored;
            GenerateEntityServiceFor = false;
        }

        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(AbstractFlowExecutionExtensionData);

        [PropertyHidden]
        public override string TreeName => "Flow Data Extensions";
    }
}
