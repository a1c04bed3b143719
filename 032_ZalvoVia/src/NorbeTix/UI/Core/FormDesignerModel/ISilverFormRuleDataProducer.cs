using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Interface that applicable only for outcome attached to result of custom rule
    /// </summary>
    public interface ISilverFormRuleDataProducer : ISilverFormDataProducer
    {
        /// <summary>
        /// This handler requred for mapping and rule definition map display
        /// </summary>
        /// <param name="outcomePath">path to outcome</param>
        /// <returns>data of mapping</returns>
        Dictionary<string, object> ProduceDataForRules(string outcomePath);
    }
    /// <summary>
    /// Batch form of ProduceDataForRules, keyed by outcome path.
    /// </summary>
    public interface ISilverFormRuleDataProducerEx : ISilverFormDataProducerEx
    {
        /// <summary>
        /// This handler requred for mapping and rule definition map display
        /// </summary>
        /// <param name="outcomePaths">pathes to outcomes</param>
        /// <returns>data of mapping</returns>
        Dictionary<string, Dictionary<string, object>> ProduceDataForRules(string[] outcomePaths);
    }
}
