/*
 * Whether a string choice is shown as a dropdown or a radio list.
 */
namespace TorveNor.Design.Properties
{
    public enum SelectStringEditorType
    {
        DropdownList,
        RadioList
    }
}
