/*
 * Rule-specific producers return data for rule evaluation, separately from the ordinary
 * ProduceData output.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormRuleDataProducer: ISilverFormDataProducer
    {
        Dictionary<string, object> ProduceDataForRules(string outcomePath);
    }
    public interface ISilverFormRuleDataProducerEx : ISilverFormDataProducerEx
    {
        /// <summary>
        /// The result is keyed by outcome path, with one value map for each path.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> ProduceDataForRules(string[] outcomePaths);
    }
}
