/*
 * Supplies an existence test step under the "Common" root category, which has no subcategories.
 * The toolbox lists only the "exists" entry, while CreateStep accepts both "exists" and "not
 * exists" and picks ExistsRuleStep or NotExistsRuleStep from the id.
 */
using System;
using System.Linq;
using Drawing = System.Drawing;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is a custom step factory for the 'Exists' rule.
    /// </summary>
    public sealed class ExistsRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        #region Constants

        private const string CategoryName = "Common";
        private const string existsId = "exists";
        private const string notExistsId = "not exists";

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
            // Only the exact path ["Common"] yields the entry; every other path gets an empty
            // array.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName)
            {
                return new FlowStepToolboxInformation[0];
            }

            return new FlowStepToolboxInformation[] {
                new FlowStepToolboxInformation("Exists", new string[] { CategoryName }, existsId), 
            };
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            // Anything outside this path and the two ids returns null, so other factories can be
            // tried. A null anchorData throws only after those checks pass.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName || (stepId != existsId && stepId != notExistsId))
            {
                return null;
            }

            if(anchorData == null)
            {
                throw new ArgumentNullException(nameof(anchorData));
            }
            // Both step kinds get the same kind of anchor: the result of CloneData renamed
            // "Anchor".
            var anchor = anchorData.CloneData();
            anchor.Name = "Anchor";

            if(stepId == existsId)
            {
                return new ExistsRuleStep() { AnchorData = anchor };
            }
            else
            {
                return new NotExistsRuleStep() { AnchorData = anchor };
            }
        }

        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString)
        {
            // Search is handed to the ForceSearchStepsInformation extension and the result is
            // turned into an array.
            return this.ForceSearchStepsInformation(ruleId, data, folderId, searchString).ToArray();
        }
    }
}
