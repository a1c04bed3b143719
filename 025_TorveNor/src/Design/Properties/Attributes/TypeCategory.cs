/*
 * Type category filter; AllType is 0 and so the default.
 */
namespace TorveNor.Design.Properties.Attributes {
    public enum TypeCategory : int {
        AllType = 0,
        EntityType = 1,
        EnumType = 2,
    }
}
