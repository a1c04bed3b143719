using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.PeerCache")]
    [DesignerCategory("code")]
    [GeneratedCode("wsdl", "4.0.30319.1")]
    [DebuggerStepThrough]
    public class PeerCacheData
    {
        [XmlElement(IsNullable = true)]
        public String CacheId { get; set; }
        [XmlElement(IsNullable = true)]
        public String CacheName { get; set; }
    }
}
