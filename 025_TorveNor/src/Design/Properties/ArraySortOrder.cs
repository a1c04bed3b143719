/*
 * Sort directions for arrays; None is 0, so it is the default value.
 */
namespace TorveNor.Design.Properties {
    public enum ArraySortOrder : int {
        None = 0,
        Ascending = 1,
        Descending = 2,
    }
}
