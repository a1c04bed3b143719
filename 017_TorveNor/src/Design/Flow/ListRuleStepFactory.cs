/*
 * Offers three list-membership rule steps under one toolbox category, and only when the anchor
 * data is a list. GetRootCategories exposes the category, GetStepsInformation lists the steps for
 * that single-node path, and CreateStep maps a chosen step id back to a step object bound to a
 * copy of the anchor description.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps.Containers;

namespace TorveNor.Design.Flow
{
    public sealed class ListRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {

        const string CATEGORY_NAME = "List Container Rules";

        /// <summary>
        /// These ids are handed out in the toolbox entries and matched again by CreateStep, so the
        /// two places must agree.
        /// </summary>
        const string STEP_ANY = "enum:Any";
        const string STEP_ALL = "enum:All";
        const string STEP_NONE = "enum:None";
        /// <summary>
        /// The factory applies only to rules whose IsStatementRule check holds.
        /// </summary>
        public bool CanBeUsed(Rule rule)
        {
            return rule.IsStatementRule();
        }

        public string[] GetRootCategories(string flowId, DataDescription anchorData, string folderId)
        {
            // Non-list anchors get null rather than an empty array, so this factory offers no
            // category for them.
            if (anchorData.IsList)
            {
                return new string[] { CATEGORY_NAME };
            }
            return null;
        }

        public string[] GetSubCategories(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            return new string[0];
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            // Steps exist only at the exact path made of one node equal to the category name; a
            // deeper path or any other path yields an empty array.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CATEGORY_NAME)
                return new FlowStepToolboxInformation[0];

            return new FlowStepToolboxInformation[]
            {
                new FlowStepToolboxInformation("Contains Any", new string[] { CATEGORY_NAME }, STEP_ANY),
                new FlowStepToolboxInformation("Contains All", new string[] { CATEGORY_NAME }, STEP_ALL),
                new FlowStepToolboxInformation("Does Not Contain Any", new string[] { CATEGORY_NAME }, STEP_NONE)
            };
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            if (nodes == null || nodes.Length != 1 || nodes[0] != CATEGORY_NAME)
            {
                return null;
            }

            // An unknown step id returns null, as does a null anchor below, rather than throwing.
            if (stepId != STEP_ANY && stepId != STEP_ALL && stepId != STEP_NONE)
            {
                return null;
            }

            if (anchorData == null)
            {
                return null;
            }

            // The step is bound to the result of CloneData rather than to anchorData itself, and
            // Name is reassigned from the original after cloning.
            var data = anchorData.CloneData();

            data.Name = anchorData.Name;

            if (stepId == STEP_ALL)
                return new AllListRuleStep
                {
                    AnchorData = data
                };

            if (stepId == STEP_ANY)
                return new AnyListRuleStep
                {
                    AnchorData = data
                };

            if (stepId == STEP_NONE)
                return new NoneListRuleStep
                {
                    AnchorData = data
                };

            // This line is reached only if the id passed the check above but matched no branch,
            // which the three branches rule out.
            return null;
        }

        /// <summary>
        /// Search delegates to the shared ForceSearchStepsInformation helper and turns its result
        /// into an array.
        /// </summary>
        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString)
        {
            return this.ForceSearchStepsInformation(ruleId, data, folderId, searchString).ToArray();
        }
    }
}
