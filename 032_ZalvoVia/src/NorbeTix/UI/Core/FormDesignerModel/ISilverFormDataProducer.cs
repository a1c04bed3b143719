using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Base interface for every object that provides data to subscribers. Component can provide multiple contexts
    /// or outcome paths for data. For example - Grid component can provide two outcome paths - "selected" or "cancelled"
    /// and data that every context provides are different
    /// </summary>
    public interface ISilverFormDataProducer : IDataProducer
    {
        /// <summary>
        /// Gets data from specified context
        /// </summary>
        /// <param name="outcomePath">Requested context</param>
        /// <returns>Context data</returns>
        Dictionary<string, object> ProduceData(string outcomePath);

        /// <summary>
        /// Outputs that must have data, and below them outputs that may have data.
        /// </summary>
        string[] RequiredOnOutputs { get; set; }

        string[] OptionalOnOutputs { get; }
    }

    public interface ISilverFormDataProducerEx : ISilverFormDataProducer
    {
        /// <summary>
        /// Batch form of ProduceData: one dictionary per requested outcome path, keyed by path.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths);
    }
}
