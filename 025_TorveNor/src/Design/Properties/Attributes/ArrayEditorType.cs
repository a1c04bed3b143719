/*
 * Array editor styles: List (0, the default) or Links.
 */
namespace TorveNor.Design.Properties.Attributes {
    public enum ArrayEditorType : int {
        List = 0,
        Links = 1,
    }
}
