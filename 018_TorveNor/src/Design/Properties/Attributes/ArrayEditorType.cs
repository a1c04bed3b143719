/*
 * Names the two editor styles for array properties: List or Links.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public enum ArrayEditorType
    {
        List,
        Links
    }
}
