using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace ZalvoVia.Mvc.Host.Models.PropertyGrid
{
    /// <summary>
    /// Node which represents output targets
    /// </summary>
    public interface IMappingToNode
    {
        /// <summary>
        /// the target data.
        /// </summary>
        DataDescription Data { get; }

        /// <summary>
        /// The hosting node;
        /// </summary>
        IMappingToNode ParentNode { get; }
    }   
}
