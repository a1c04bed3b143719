/*
 * Simple or Full rich text editing, as data contract members; Simple is 0, the default.
 */
namespace TorveNor.Design.Properties.Attributes {
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum RichTextEditorMode : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Simple = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Full = 1,
    }
}
