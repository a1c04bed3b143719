namespace Decisions.OpenId {
    using System.Runtime.Serialization;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="OpenIdTokenChoice", Namespace="http://schemas.datacontract.org/2004/07/Decisions.OpenId")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum OpenIdTokenChoice : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        id_token = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        access_token = 1,
    }
}
