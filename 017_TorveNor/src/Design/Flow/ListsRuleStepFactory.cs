/*
 * Offers "Is Empty" and "Is Not Empty" rule steps under a single "List" toolbox category for
 * list-typed anchor data. Steps are listed and created only for the exact one-node path naming
 * that category. Each created step receives the result of CloneData on the anchor, with the name
 * carried over from the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;

namespace TorveNor.Design.Flow
{
    public sealed class ListsRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        const string CategoryName = "List";

        /// <summary>
        /// These ids are returned in the toolbox entries and matched again by CreateStep.
        /// </summary>
        const string StepIsEmptyId = "list:Is Empty";
        const string StepIsNotEmptyId = "list:Is Not Empty";

        public string[] GetRootCategories(string flowId, DataDescription anchorData, string folderId)
        {
            // Scalar anchors get null, so this factory contributes no category for them.
            if (anchorData.IsList)
            {
                return new string[] { CategoryName };
            }
            return null;
        }

        public string[] GetSubCategories(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            return new string[0];
        }
        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            // Any path other than exactly ["List"] yields no steps.
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName)
                return new FlowStepToolboxInformation[0];

            return new FlowStepToolboxInformation[]
            {
                new FlowStepToolboxInformation("Is Empty", new string[]{ CategoryName }, StepIsEmptyId),
                new FlowStepToolboxInformation("Is Not Empty", new string[]{ CategoryName }, StepIsNotEmptyId),
            };
        }
        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            if (nodes == null || nodes.Length != 1 || nodes[0] != CategoryName)
                return null;

            // An unrecognised path or id returns null, but a null anchor with a valid path and id
            // throws instead.
            if (stepId != StepIsEmptyId && stepId != StepIsNotEmptyId)
                return null;

            if (anchorData == null)
                throw new ArgumentNullException(nameof(anchorData));
            // The step is bound to the clone, and Name is reassigned from the original afterwards.
            var newData = anchorData.CloneData();

            newData.Name = anchorData.Name;

            if (stepId == StepIsEmptyId)
            {
                return new ListIsEmptyRuleStep
                {
                    AnchorData = newData
                };
            }
            if (stepId == StepIsNotEmptyId)
            {
                return new ListIsNotEmptyRuleStep
                {
                    AnchorData = newData
                };
            }

            return null;
        }

        /// <summary>
        /// Search delegates to the ForceSearchStepsInformation helper.
        /// </summary>
        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString)
        {
            return this.ForceSearchStepsInformation(ruleId, data, folderId, searchString).ToArray();
        }
    }
}
