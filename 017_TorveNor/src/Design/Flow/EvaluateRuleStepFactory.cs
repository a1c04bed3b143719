/*
 * Builds toolbox entries and steps that evaluate other rule flows. Under the "Custom" category it
 * looks up stored configurations registered with the EvaluateRuleFlowBehavior type. It lists those
 * whose first input matches the anchor data's type and list-ness, encoding each registration id in
 * the step id. CreateStep later decodes that id into an EvaluateRuleFlowStep. A separate
 * "evaluate" id under a ["Common"] path builds a plain EvaluateRuleStep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drawing = System.Drawing;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is a custom step factory for the 'Evaluate' rule.
    /// </summary>
    public sealed class EvaluateRuleStepFactory : IRuleStepFactory, ISearchableRuleStepFactory
    {
        private const string CATEGORY_NAME = "Custom";
        private const string EVALUATE_ID = "evaluate";
        /// <summary>
        /// Step ids for listed flows are EVALUATE_ID_PREFIX plus the registration id, built with
        /// EVALUATE_ID_MASK; CreateStep strips the prefix to get the id back.
        /// </summary>
        private const string EVALUATE_ID_PREFIX = "evalflow:";
        private const string EVALUATE_ID_MASK = "evalflow:{0}";

        public string[] GetRootCategories(string flowId, DataDescription anchorData, string folderId)
        {
            return new string[] { CATEGORY_NAME };
        }

        public string[] GetSubCategories(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            return new string[] { };
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, DataDescription anchorData, string folderId)
        {
            if (nodes?.FirstOrDefault() == "Common" && nodes?.FirstOrDefault() == "Evaluate" && nodes.Length == 2)
            {
                return new FlowStepToolboxInformation[]
                {
                    new FlowStepToolboxInformation("Evaluate Rule", new string[] { CATEGORY_NAME }, EVALUATE_ID)
                };
            }

            if (nodes == null || nodes.Length != 1 || nodes[0] != CATEGORY_NAME)
            {
                return new FlowStepToolboxInformation[0];
            }

            List<FlowStepToolboxInformation> steps = new List<FlowStepToolboxInformation>();

            // Registrations are looked up by the full type name of EvaluateRuleFlowBehavior for
            // the current user context. A null result is treated as empty.
            ElementRegistration[] evaluateRuleFlows =  ConfigurationStorageService.Instance.FindConfigurationsByBehaviour(UserContextHolder.GetCurrent(), typeof(EvaluateRuleFlowBehavior).FullName);
            // A registration is listed only if its InputData is a DataDescription array with at
            // least one element, and that first element has a non-null Type that
            // RegisteredRuleStepFactory.AreCompatible accepts against anchorData.Type, plus an
            // IsList equal to anchorData.IsList. Each entry keeps the registration name, reuses
            // the caller's nodes as its path, and gets an id such as "evalflow:abc" for
            // registration id "abc".
            steps.AddRange(

                (evaluateRuleFlows ?? new ElementRegistration[0]).Where(r => (r is ElementRegistration)
                                                && (((r as ElementRegistration).InputData) is DataDescription[])
                                                && (((r as ElementRegistration).InputData) as DataDescription[]).Length >= 1
                                                && (((r as ElementRegistration).InputData) as DataDescription[])[0].Type != null
                                                && RegisteredRuleStepFactory.AreCompatible((((r as ElementRegistration).InputData) as DataDescription[])[0].Type, anchorData.Type)
                                                && (((r as ElementRegistration).InputData) as DataDescription[])[0].IsList == anchorData.IsList)
                    .Select(r => new FlowStepToolboxInformation(r.Name, nodes, string.Format(EVALUATE_ID_MASK, (r as ElementRegistration).ComponentRegistrationId)))
                );

            return steps.ToArray();
        }

        public IRuleStep CreateStep(string[] nodes, DataDescription anchorData, string stepId)
        {
            // This branch is checked before the category guard and the anchorData check. It yields
            // an EvaluateRuleStep whose anchor clone is renamed "Anchor".
            if (nodes?.FirstOrDefault() == "Common" && nodes.Length == 1 && stepId == EVALUATE_ID)
            {
                var evaluateFlowStep = new EvaluateRuleStep();
                var anchorDataClone = anchorData.CloneData();
                anchorDataClone.Name = "Anchor";
                evaluateFlowStep.AnchorData = anchorDataClone;

                return evaluateFlowStep;
            }
            else if (nodes == null || nodes.Length != 1 || nodes[0] != CATEGORY_NAME)
            {
                return null;
            }

            if(anchorData == null)
            {
                throw new ArgumentNullException(nameof(anchorData));
            }

            // Example: "evalflow:abc" gives FlowId "abc". "evalflow:" or "evalflow:  " leaves a
            // blank id and falls through to null, as does any id without the prefix.
            if (stepId.StartsWith(EVALUATE_ID_PREFIX))
            {
                string evaluateRuleId = stepId.Substring(EVALUATE_ID_PREFIX.Length);
                if (!string.IsNullOrWhiteSpace(evaluateRuleId))
                {
                    // Unlike the other steps built in this class, this step's cloned anchor keeps
                    // its own name.
                    return new EvaluateRuleFlowStep()
                    {
                        AnchorData = anchorData.CloneData(),
                        FlowId = evaluateRuleId
                    };
                }
            }
            return null;
        }

        public FlowStepToolboxInformation[] SearchStepsInformation(string ruleId, DataDescription data, string folderId, string searchString)
        {
            return this.ForceSearchStepsInformation(ruleId, data, folderId, searchString).ToArray();
        }
    }

}
