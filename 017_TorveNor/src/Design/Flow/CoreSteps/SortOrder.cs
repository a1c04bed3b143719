/*
 * Sort direction: ascending (0, the default) or descending (1).
 */
namespace TorveNor.Design.Flow.CoreSteps
{
    public enum SortOrder
    {
        Ascending,
        Descending
    }
}
