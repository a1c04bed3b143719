/*
 * Supplies the 'Is' and 'Is Not' steps under a single root category, "Common", which has no
 * subcategories, and builds an EqualsRuleStep whose test type follows the chosen step id.
 */
using System;
using System.Linq;
using Drawing = System.Drawing;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is a custom step factory for the 'Equals' rule.
    /// </summary>
    public sealed class EqualsRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        #region Constants

        public const string CategoryName = "Common";
        public const string StepIsEqualId = "equals:is";
        public const string StepIsNotEqualId = "equals:isNot";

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
            // Steps are listed only when the path is exactly ["Common"]; any other path, whether
            // deeper or empty, gets an empty array.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName)
            {
                return new FlowStepToolboxInformation[0];
            }

            return new FlowStepToolboxInformation[] {
                new FlowStepToolboxInformation("Is", new string[] { CategoryName }, StepIsEqualId), 
                new FlowStepToolboxInformation("Is Not", new string[] { CategoryName }, StepIsNotEqualId)
            };
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            // Unknown paths or ids return null rather than throwing, which lets a composite
            // factory try the next factory. A null anchorData is an error only once the id has
            // matched.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName || (stepId != StepIsEqualId && stepId != StepIsNotEqualId))
            {
                return null;
            }

            if(anchorData == null)
            {
                throw new ArgumentNullException(nameof(anchorData));
            }

            EqualsRuleStep step = new EqualsRuleStep();
            // The step receives the result of CloneData renamed "Anchor", not the caller's
            // anchorData object.
            DataDescription anchorDataClone = anchorData.CloneData();
            anchorDataClone.Name = "Anchor";
            step.AnchorData = anchorDataClone;
            // equals:is maps to Equality. The only other id that passes the guard, equals:isNot,
            // maps to Inequality.
            step.TestType = (stepId == StepIsEqualId) ? EqualsRuleStepTestType.Equality : EqualsRuleStepTestType.Inequality;
            return step;
        }

        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString)
        {
            // Delegates to the ForceSearchStepsInformation extension and turns its sequence into
            // an array.
            return this.ForceSearchStepsInformation(ruleId, data, folderId, searchString).ToArray();
        }
    }

}
