using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// One installed module as reported in SupportData: its version, package and where and when it
    /// was built.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SupportModuleData
    {
        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public string ModuleVersion { get; set; }

        [DataMember]
        public long PackageSize { get; set; }

        [DataMember]
        public DateTime LastMod { get; set; }

        [DataMember]
        public string BuiltBy { get; set; }

        [DataMember]
        public DateTime BuiltOn { get; set; }
    }
}
