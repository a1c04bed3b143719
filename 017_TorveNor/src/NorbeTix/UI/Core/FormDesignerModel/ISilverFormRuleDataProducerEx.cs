/*
 * Batch producer that adds a rules variant over many outcome paths with nested dictionaries.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormRuleDataProducerEx : ISilverFormDataProducerEx
    {
        Dictionary<string, Dictionary<string, object>> ProduceDataForRules(string[] outcomePaths);
    }
}
