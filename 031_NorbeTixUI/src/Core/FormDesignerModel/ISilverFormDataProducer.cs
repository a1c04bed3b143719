/*
 * Data-producing form components return a name-to-value map for an outcome path and list their
 * required and optional outputs.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataProducer: IDataProducer
    {
        Dictionary<string, object> ProduceData(string outcomePath);

        string[] RequiredOnOutputs { get; }
        string[] OptionalOnOutputs { get; }
    }
    public interface ISilverFormDataProducerEx : ISilverFormDataProducer, IDataProducer
    {
        /// <summary>
        /// Batch variant that returns one inner map for each requested outcome path.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> ProduceData(string[] outcomePaths);
    }
}
