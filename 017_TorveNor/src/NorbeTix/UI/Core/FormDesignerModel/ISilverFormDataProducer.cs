/*
 * Produces a string-to-object dictionary for one outcome path, and holds settable lists of
 * required and optional outputs plus outcome scenarios.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataProducer : IDataProducer
    {
        Dictionary<string, object> ProduceData(string outcomePath);
        string[] RequiredOnOutputs { get; set; }
        string[] OptionalOnOutputs { get; set; }
        OutcomeScenario[] OutcomePathsWithOutcomeType { get; set; }
    }
}
