/*
 * Chooses dropdown or radio list presentation for a string selection editor.
 */
namespace TorveNor.Design.Properties
{
    public enum SelectStringEditorType
    {
        DropdownList,
        RadioList
    }
}
