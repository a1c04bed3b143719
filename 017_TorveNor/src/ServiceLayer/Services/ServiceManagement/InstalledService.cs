/*
 * Carries a service's contract name, implementing type name and StartPolicy as a data contract.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    [DataContract]
    public class InstalledService
    {
        [DataMember]
        public string ContractName { get; set; }
        [DataMember]
        public string InstanceTypeName { get; set; }
        [DataMember]
        public StartPolicy StartPolicy { get; set; }
    }
}
