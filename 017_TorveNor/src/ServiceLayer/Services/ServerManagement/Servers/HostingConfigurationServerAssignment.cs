/*
 * Abstract persisted entity with logical delete, giving every assignment subclass a serializable
 * assignment name.
 */
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Servers
{
    [DataContract]
    public abstract class HostingConfigurationServerAssignment : BaseORMEntityWithLogicalDelete
    {
        [DataMember]
        public string AssignmentName { get; set; }
    }   
}
