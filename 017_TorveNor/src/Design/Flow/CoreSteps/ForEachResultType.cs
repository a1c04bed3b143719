/*
 * For-each result shape: one item at a time, or a list of items.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ForEachResultType
    {
        SingleItem,
        ListOfItems
    }
}
