using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Behavior of the left and top condition flows of a matrix rule (ids "&lt;matrix rule
    /// id&gt;.left" and ".top", see MatrixRule.CreateConditionFlow). The flows read the inputs of
    /// their matrix rule, so their inputs are not entered on the flow, and they are evaluated
    /// synchronously while the matrix runs.
    /// </summary>
    public class MatrixRuleFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get { return "Matrix Rule Condition Flow"; }
        }

        /// <summary>Condition flows are made by their matrix rule, never picked by a user.</summary>
        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool CanChangeBehavior
        {
            get { return false; }
        }

        public override bool OnlySyncSteps
        {
            get { return true; }
        }

        public override bool ShowFlowInputs
        {
            get { return false; }
        }

        /// <summary>
        /// The processed inputs of the owning matrix rule, found from the part of the flow id before
        /// its last "."; the flow's own definitions when the rule cannot be found.
        /// </summary>
        public override DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs)
        {
            MatrixRule matrixRule = GetMatrixRule(f);
            return matrixRule?.GetProcessedDeclaredInputData() ?? definedInputs;
        }

        internal static MatrixRule GetMatrixRule(Flow f)
        {
            string id = f?.Id;
            if (string.IsNullOrEmpty(id) || !id.Contains("."))
                return null;
            try
            {
                // The version open in the matrix designer wins, so its current inputs are used.
                return MatrixRuleEngine.GetMatrixRuleById(id.Substring(0, id.LastIndexOf('.')), true, false, true);
            }
            catch (System.Exception)
            {
                // A flow whose owner was deleted, or that was never a condition flow, keeps its own inputs.
                return null;
            }
        }
    }
}
