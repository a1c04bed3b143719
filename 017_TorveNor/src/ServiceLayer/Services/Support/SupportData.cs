using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// What a server tells support about itself: machine, operating system, memory in use, portal
    /// version and the modules installed.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SupportData
    {
        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string ServerIP { get; set; }

        [DataMember]
        public OperatingSystem OSVersion { get; set; }

        [DataMember]
        public int ProcessorCount { get; set; }

        /// <summary>
        /// Private memory of the server process, in megabytes.
        /// </summary>
        [DataMember]
        public long UsedMemory { get; set; }

        [DataMember]
        public string PortalVersion { get; set; }

        [DataMember]
        public SupportModuleData[] Modules { get; set; } = new SupportModuleData[0];
    }
}
