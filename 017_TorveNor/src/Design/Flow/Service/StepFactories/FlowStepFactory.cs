/*
 * Presents registered flows as toolbox steps under "Designer Entities" > "Flows", and also finds
 * steps that fit a described piece of anchor data. The base class lists element registrations of
 * the type chosen in the constructor. CreateToolboxInformation marks each listed entry as a flow
 * with its favorite state, and CreateStep turns a registration into a RunRuleChain or a
 * LinkedFlowStep. GetStepsInformationForDataDescription instead scans every cached registration
 * that has an anchor data name and type, keeping those whose anchor type fits the described data.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Design.Flow.RuleChaining;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class FlowStepFactory : AbstractElementRegistrationFactory
    {
        /// <summary>
        /// agentStepsOnly picks which registrations the base lists: AgentFlow ones when true, Flow
        /// ones otherwise.
        /// </summary>
        internal FlowStepFactory(string rootFolderId, bool agentStepsOnly, bool matrixStepsOnly = false) :
            base(rootFolderId, new[] { (agentStepsOnly ? ElementType.AgentFlow : ElementType.Flow)})
        {
        }
        
        protected override string[] RootFolderName {
            get
            {
                return new [] { "Designer Entities", "Flows" };
            }
        }
        
        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // A registration must carry ElementType.Flow to become a step here; anything else
            // yields null.
            if(!registration.ElementAttribute.Contains(ElementType.Flow))
            {
                return null;
            }

            // Registrations tagged both Flow and RuleChain become rule-chain runners; all other
            // flows become linked flow steps.
            if(registration.ElementAttribute.Contains(ElementType.RuleChain))
            {
                return new RunRuleChain(registration);
            }
            else
            {
                return new LinkedFlowStep(registration);
            }
        }

        public override FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            // Retrieve ALL ElementRegistrations that are flows with anchor data  
            EntityCache<ElementRegistration> cache = EntityCache<ElementRegistration>.GetCache("AnchorItems", er => er.AnchorDataName != null && er.AnchorDataType != null, 
                new FieldWhereCondition("anchor_data_name", QueryMatchType.Exists, true), new FieldWhereCondition("anchor_data_type", QueryMatchType.Exists, true));

            List<ElementRegistration> validRegistrations = new List<ElementRegistration>();
            // When the described type cannot be resolved by full name, matching below falls back
            // to comparing type name strings.
            System.Type dataType = TypeUtilities.FindTypeByFullName(dataDescription.Type.GetTypeName(), true);

            foreach (ElementRegistration entity in cache.AllEntities)
            {
                // Only registrations tagged FlowElement are considered.
                if (entity.ElementAttribute.Contains(ElementType.FlowElement))
                {
                    if (dataType == null)
                    {
                        // The type names must be equal and the list flags must agree, so list data
                        // never matches a single-value anchor.
                        if (dataDescription.Type.GetTypeName() == entity.AnchorDataType && entity.AnchorDataIsList == dataDescription.IsList)
                        {
                            validRegistrations.Add(entity);
                        }
                    }
                    else
                    {
                        System.Type anchorType = TypeUtilities.FindTypeByFullName(entity.AnchorDataType, true);

                        // Primitive types reference their corresponding C# type. Ex System.String and System.string.  This special case is for Int32 and Int.
                        if (dataType.IsNumeric())
                        {
                            if (anchorType != null && anchorType.IsNumeric() && entity.AnchorDataIsList == dataDescription.IsList)
                            {
                                validRegistrations.Add(entity);
                                // continue keeps the same registration from being added a second
                                // time by the assignability check below.
                                continue;
                            }
                        }

                        // Otherwise the anchor type must accept the data type. Data of a derived
                        // class matches an anchor declared as its base class or as an interface it
                        // implements.
                        if (anchorType != null && anchorType.IsAssignableFrom(dataType) && entity.AnchorDataIsList == dataDescription.IsList)
                        {
                            validRegistrations.Add(entity);
                        }
                    }
                }
            }

            // Each match is placed at its toolbox path with the "[Steps] " prefix and keyed by its
            // component registration id. AdditionalData carries the anchor data name and the
            // registration name as the default name, with the path added in front of the step
            // name.
            return validRegistrations.Select(m => new FlowStepToolboxInformation(m.Name, m.GetToolboxPath("[Steps] "), m.ComponentRegistrationId)
            {
                AdditionalData = new StepCreationInfo()
                {
                    AnchorDataName = m.AnchorDataName,
                    PrependPathToStepName = true,
                    DefaultName = m.Name
                },
                CanBeFavorite = true,
                FavoriteType = GetFavoriteType (m),
                ItemType = FlowStepToolboxItemType.Step
            }).ToArray();
        }

        protected override IEnumerable<FlowStepToolboxInformation> CreateToolboxInformation(string[] nodes, ElementRegistration registration, string designerEntityId = null)
        {
            // Reuses the base entries and changes only their item type and favorite state.
            foreach (FlowStepToolboxInformation item in base.CreateToolboxInformation(nodes, registration, designerEntityId))
            {
                item.ItemType = FlowStepToolboxItemType.Flow;
                item.FavoriteType = GetFavoriteType(registration);
                
                yield return item;
            }
        }

        /// <inheritdoc />
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            // This factory contributes no favorite list.
            return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// Favorite state is looked up as an entity reference keyed by the component registration
        /// id.
        /// </summary>
        static FavoriteType GetFavoriteType (ElementRegistration registration)
        {
            return FavoritesManager.GetFavoriteType (FavoriteReferenceType.Entity, registration.ComponentRegistrationId);
        }
    }
}
