using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Servers
{
    [DataContract]
    [ORMEntity]
    /// <summary>
    /// Represents a configuration assignment for a server in a stand alone environment.
    /// </summary>
    public class StandAloneServerConfigurationAssignment : HostingConfigurationServerAssignment
    {
        /// <summary>
        /// The server id is the primary key, so each server has at most one such assignment.
        /// </summary>
        [DataMember]
        [ORMPrimaryKeyField]
        public string ServerId { get; set; }
    }
}
