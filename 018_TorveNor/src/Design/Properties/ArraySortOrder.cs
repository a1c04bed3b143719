/*
 * Sort direction for arrays, where zero means no sorting.
 */
namespace TorveNor.Design.Properties
{
    public enum ArraySortOrder
    {
        None = 0,
        Ascending = 1, 
        Descending = 2
    }
}
