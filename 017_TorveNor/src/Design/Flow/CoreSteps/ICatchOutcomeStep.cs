/*
 * Step contract for catching other steps' outcomes: an evaluation order, the outcome kind and path
 * names handled, a test for one outcome, and the result data it builds.
 */
using System;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    public interface ICatchOutcomeStep : IStep, IDataProducer, IComparable
    {
        int EvaluationOrder { get; }
        CatchOutcomeType OutcomeType { get; }
        string[] OnlyPathsNamed { get; }
        bool HandlesOutcome(FlowStep fs, String name, DataDescription[] data);
        ResultData GetOutcomeData(string flowTrackingId, string stepTrackingId, FlowStep sourceStep, OutcomeScenarioData scenario, ResultData data);
    }
}
