/*
 * Lists rule element registrations in the step toolbox under "Designer Entities" / "Rules",
 * building on AbstractElementRegistrationFactory. A registration flagged TruthTable gets two
 * entries: a plain rule, and a truth table whose step id carries a "tt:" prefix.
 * LoadElementRegistration strips that prefix so the base can load the registration. CreateStep
 * then reads the prefix to choose between a truth-table step and a rule step.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class RuleStepFactory : AbstractElementRegistrationFactory
    {

        /// <summary>
        /// Passes Rule to the base factory as its only element type.
        /// </summary>
        internal RuleStepFactory(string rootFolderId)
            : base(
            rootFolderId,
            new ElementType[] { ElementType.Rule }
            )
        {
        }

        protected override string[] RootFolderName
        {
            get
            {
                return new string[] { "Designer Entities", "Rules" };
            }
        }

        protected override IEnumerable<FlowStepToolboxInformation> CreateToolboxInformation(string[] nodes, ElementRegistration registration, String designerEntityId = null)
        {
            // Both entries share the registration id, and only the rule entry can be made a
            // favorite.
            if (registration.ElementAttribute.Contains(ElementType.TruthTable))
            {
                yield return new FlowStepToolboxInformation($"Rule: {registration.Name}", nodes, registration.ComponentRegistrationId)
                {
                    FavoriteType = GetFavoriteType(registration),
                    CanBeFavorite = true,
                    ItemType = FlowStepToolboxItemType.Rule,
                };

                yield return new FlowStepToolboxInformation($"Truth Table: {registration.Name}", nodes, "tt:" + registration.ComponentRegistrationId)
                {
                    FavoriteType = GetFavoriteType(registration),
                    CanBeFavorite = false,
                };
                
            }
            else
            {
                // Other registrations keep the base entries, retagged as rule items and given
                // their favorite state.
                foreach (FlowStepToolboxInformation toolboxInfo in base.CreateToolboxInformation(nodes, registration, designerEntityId))
                {
                    toolboxInfo.ItemType = FlowStepToolboxItemType.Rule;
                    toolboxInfo.FavoriteType = GetFavoriteType(registration);

                    yield return toolboxInfo;
                }   
            }
        }

        protected override ElementRegistration LoadElementRegistration(string stepId)
        {
            // For example, "tt:abc" loads the registration "abc"; a null id is passed on
            // unchanged.
            if (stepId != null && stepId.StartsWith("tt:"))
            {
                stepId = stepId.Substring(3);
            }
            return base.LoadElementRegistration(stepId);
        }

        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // A "tt:" id needs a registration flagged TruthTable, and any other id needs one
            // flagged Rule. A mismatch yields null instead of a step.
            if (stepId.StartsWith("tt:"))
            {
                if (!registration.ElementAttribute.Contains(ElementType.TruthTable))
                {
                    return null;
                }

                return new RunTruthTableFlowStep(registration);
            }
            else
            {
                if(!registration.ElementAttribute.Contains(ElementType.Rule))
                {
                    return null;
                }
                
                return new RunRuleFlowStep(registration);
            }
        }

        /// <summary>
        /// Returns no favorites, even though entries carry a FavoriteType.
        /// </summary>
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        private static FavoriteType GetFavoriteType(ElementRegistration registration)
        {
            // Favorite state is looked up as an Entity reference keyed by the component
            // registration id.
            return FavoritesManager.GetFavoriteType(FavoriteReferenceType.Entity, registration.ComponentRegistrationId, null);
        }
    }
}
