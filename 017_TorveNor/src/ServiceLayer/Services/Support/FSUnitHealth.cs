using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// One folder of the server: whether it can be written, how long a probe write and read took,
    /// and the space left on its drive.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FSUnitHealth
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool Exists { get; set; }

        [DataMember]
        public bool CanWrite { get; set; }

        [DataMember]
        public long ResponseTimeMs { get; set; }

        [DataMember]
        public long FreeSpaceMb { get; set; }

        [DataMember]
        public long TotalSpaceMb { get; set; }

        [DataMember]
        public string Error { get; set; }
    }
}
