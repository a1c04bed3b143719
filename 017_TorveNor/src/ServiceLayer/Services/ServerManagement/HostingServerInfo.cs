using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// What a hosting server tells about itself to the control server.
    /// </summary>
    [DataContract]
    public class HostingServerInfo
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public int ProcessorCount { get; set; }

        [DataMember]
        public string PortalBaseUrl { get; set; }
    }
}
