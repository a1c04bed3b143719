/*
 * Data producer that also yields DataPair values for rules and describes that output.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormRuleDataProducer : ISilverFormDataProducer
    {
        DataPair[] ProduceDataForRules();
        DataDescription[] RuleOutputData { get;  }
    }
}
