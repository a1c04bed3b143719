namespace TorveNor.ServiceLayer.Utilities
{
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="StartPolicy", Namespace="http://schemas.datacontract.org/2004/07/TorveNor.ServiceLayer.Utilities")]
    public enum StartPolicy
    {
        [EnumMember()]
        Lazy = 0,
        [EnumMember()]
        OnInitialization = 1,
        [EnumMember()]
        Background = 2,
        [EnumMember()]
        DoNotStart = 3,
    }
}
