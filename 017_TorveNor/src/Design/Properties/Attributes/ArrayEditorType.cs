/*
 * Chooses how an array property is edited: as a list or as links.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public enum ArrayEditorType
    {
        List,
        Links
    }
}
