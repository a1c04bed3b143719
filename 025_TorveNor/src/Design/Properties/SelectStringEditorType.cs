/*
 * String choice editor style: DropdownList (0, the default) or RadioList.
 */
namespace TorveNor.Design.Properties {
    public enum SelectStringEditorType : int {
        DropdownList = 0,
        RadioList = 1,
    }
}
