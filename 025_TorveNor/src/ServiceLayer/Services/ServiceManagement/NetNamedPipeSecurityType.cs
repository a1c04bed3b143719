namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Runtime.Serialization;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Data.DataTypes;
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="NetNamedPipeSecurityType", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Services.ServiceManagement")]
    public enum NetNamedPipeSecurityType
    {
        [EnumMember()]
        None = 0,
        [EnumMember()]
        Transport = 1,
    }
}
