/*
 * Adds two helpers to any AbstractFlow: one renders the flow's InputData as prompt text, the other
 * tests whether GetDeclaredInputData returns anything.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service
{
    public static class AbstractFlowExtensions
    {
        /// <summary>
        /// The text comes from the InputData property, while HasInputData checks
        /// GetDeclaredInputData, so the two helpers read different sources.
        /// </summary>
        public static string GetInputsForPrompt<T>(this AbstractFlow<T> flow) where T: AbstractFlowStep
        {
            return flow.InputData.ToDisplayText();
        }

        /// <summary>
        /// True when the flow declares any input data.
        /// </summary>
        public static bool HasInputData<T>(this AbstractFlow<T> flow) where T: AbstractFlowStep
        {
            return flow.GetDeclaredInputData().Length != 0;
        }
    }
}
