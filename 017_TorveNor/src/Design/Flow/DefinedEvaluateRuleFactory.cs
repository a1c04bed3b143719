using System;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is a step factory for the plain 'Evaluate Rule' step under "Common"; the flow it runs
    /// is picked on the step afterwards. The flows registered as evaluate rules are listed by
    /// EvaluateRuleStepFactory under "Custom".
    /// </summary>
    public sealed class DefinedEvaluateRuleFactory : IRuleStepFactory
    {
        #region Constants

        private const string CategoryName = "Common";
        private const string evaluateId = "evaluate";

        #endregion

        public string[] GetRootCategories(string flowId, DataDescription anchorData, string folderId)
        {
            return new string[] { CategoryName };
        }

        public string[] GetSubCategories(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            return new string[] { };
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName)
            {
                return new FlowStepToolboxInformation[0];
            }

            return new FlowStepToolboxInformation[] {
                new FlowStepToolboxInformation("Evaluate Rule", new string[] { CategoryName }, evaluateId),
            };
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            // Ids that do not match return null, so other factories can still claim the id.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName || stepId != evaluateId)
            {
                return null;
            }

            if (anchorData == null)
            {
                throw new ArgumentNullException(nameof(anchorData));
            }

            var anchorDataClone = anchorData.CloneData();
            anchorDataClone.Name = EvaluateRuleStep.ANCHOR_DATA_NAME;

            return new EvaluateRuleStep()
            {
                AnchorData = anchorDataClone
            };
        }
    }
}
