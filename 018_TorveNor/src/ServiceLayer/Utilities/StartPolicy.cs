using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "StartPolicy", Namespace = "http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
    public enum StartPolicy
    {
        [EnumMember]
        Lazy,
        [EnumMember]
        OnInitialization,
        [EnumMember]
        Background,
        [EnumMember]
        DoNotStart
    }
}
