using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Values are implicit, with SingleItem 0 and ListOfItems 1, so reordering the members changes
    /// them.
    /// </summary>
    public enum ForEachResultType
    {
        /// <summary>
        /// As results come back from each item, "out" immediately
        /// running the next step.
        /// </summary>
        SingleItem,
        
        /// <summary>
        /// Report back a result to the next step only after the whole
        /// list is complete.
        /// </summary>
        ListOfItems
    }
}
