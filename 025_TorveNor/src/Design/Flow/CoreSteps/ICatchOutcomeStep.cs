using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Describes the type of outcome to catch.
    /// </summary>
    public enum CatchOutcomeType
    {
        /// <summary>
        /// No filtering should occur on the outcomes, all should be catchable.
        /// </summary>
        All,

        /// <summary>
        /// Used when filtering by only a list of outcomes.
        /// </summary>
        SpecifiedPaths,

        /// <summary>
        /// Only data provided at a specific path will return on the outcome.
        /// </summary>
        SpecifiedPathAndData,

        /// <summary>
        /// Show outcomes that contain passed in data
        /// </summary>
        ContainingData
    }
    /// <summary>
    /// Each step that allows the user to catch a path into a flow must implement this interface.
    /// </summary>
    public interface ICatchOutcomeStep : IStep, IDataProducer, IFlowEntity, IComparable
    {
        /// <summary>
        /// Determines the the order in which to evaluate the steps.
        /// </summary>
        int EvaluationOrder { get; }

        /// <summary>
        /// Gets the outcome type
        /// </summary>
        /// <value>The type of the outcome.</value>
        CatchOutcomeType OutcomeType { get; }

        /// <summary>
        /// Gets the name of the only outcome paths.
        /// </summary>
        /// <value>The name of the only outcome paths.</value>
        string[] OnlyPathsNamed { get; }

        /// <summary>
        /// Sees if the catch frame can handle a given outcome (based on OutcomeType and OnlyPathsNamed).
        /// </summary>
        /// <param name="name">The name of the path.</param>
        /// <returns>True if the catch can handle the outcome, false otherwise.</returns>
        bool HandlesOutcome(FlowStep fs, string name, DataDescription[] data);

        /// <summary>
        /// Gets the outcome data from one step execution to pass along to the next step when it is transitioned to.
        /// </summary>
        /// <param name="sourceStep">The source step.</param>
        /// <param name="scenario">The scenario.</param>
        /// <param name="data">The data.</param>
        /// <returns>The data that should be passed along to the next step in the flow.</returns>
        ResultData GetOutcomeData(string flowTrackingId, string stepTrackingId, FlowStep sourceStep, OutcomeScenarioData scenario, ResultData data);
    }
}
