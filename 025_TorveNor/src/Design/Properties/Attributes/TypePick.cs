/*
 * Kinds of type a picker can offer; All is 0, the default.
 */
namespace TorveNor.Design.Properties.Attributes {
    public enum TypePick : int {
        All = 0,
        ORMEntity = 1,
        FolderEntity = 2,
        EntityExtension = 3,
        Enum = 4,
    }
}
