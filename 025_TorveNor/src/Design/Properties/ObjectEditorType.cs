/*
 * Where an object editor sits relative to the generated properties: above them, below them,
 * instead of them, or on initial create. All four are data contract members.
 */
namespace TorveNor.Design.Properties {
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum ObjectEditorType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AboveProperties = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BelowProperties = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InsteadOfProperties = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OnInitialCreate = 3,
    }
}
