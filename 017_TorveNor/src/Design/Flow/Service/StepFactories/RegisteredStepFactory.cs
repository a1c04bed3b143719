/*
 * Two factories build toolbox entries and steps from element registrations under a root folder,
 * with the folder walk left to AbstractElementRegistrationFactory. RegisteredStepFactory covers
 * flow elements or agent flow elements. It lists registrations that carry every requested element
 * type as entries that can be favorites. It creates a step from a stored step graph snippet first,
 * then from the registration's own object, and finally as a method invocation.
 * RegisteredSnippetFactory only turns flow snippet registrations whose stored data is a non-empty
 * step graph into steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class RegisteredStepFactory : AbstractElementRegistrationFactory
    {
        bool agentStepsOnly;

        public RegisteredStepFactory(String rootFolderId, bool agentStepsOnly)
            : base(rootFolderId, new ElementType[] { agentStepsOnly ? ElementType.AgentFlowElement : ElementType.FlowElement }, null, null, null)
        {
            this.agentStepsOnly = agentStepsOnly;
        }

        /// <summary>
        /// The types array must not be null, since Contains is called on it. The agent flag is set
        /// when the list includes AgentFlowElement.
        /// </summary>
        public RegisteredStepFactory(String rootFolderId, ElementType[] types)
            : base(rootFolderId, types, null, null, null)
        {
            this.agentStepsOnly = types.Contains(ElementType.AgentFlowElement);
        }

        protected override String[] RootFolderName { get { return null; } }

        /// <summary>
        /// Favorite references use the FlowElement type name, also for agent-only factories.
        /// </summary>
        protected override String[] GetFavoriteReferenceTypeIDs()
        {
            return new string[] { ElementType.FlowElement.ToString() };
        }

        protected override IEnumerable<FlowStepToolboxInformation> CreateToolboxInformation(string[] nodes, ElementRegistration registration, string designerEntityId = null)
        {
            // A registration must carry every element type this factory was built with. A factory
            // for [AgentFlowElement] lists only registrations marked AgentFlowElement.
            if (elementTypes != null && registration.ElementAttribute.ContainsAll(elementTypes))
            {
                var favoriteType = FavoritesManager.GetReferenceIdTypeForFlowStep(registration.ComponentRegistrationId, designerEntityId);

                yield return new FlowStepToolboxInformation(registration.Name, nodes, registration.ComponentRegistrationId)
                {
                    CanBeFavorite = true,
                    FavoriteType = FavoritesManager.GetFavoriteType(FavoriteReferenceType.Step, registration.ComponentRegistrationId, favoriteType)
                };
            }
        }

        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // Registrations not marked FlowElement yield no step, including in an agent-only
            // factory.
            if (!registration.ElementAttribute.Contains(ElementType.FlowElement)) return null;

            // Stored configuration data wins when it deserializes to a snippet with steps. An
            // empty snippet or other data falls through to object creation.
            if (registration.HasConfiguratonData)
            {
                try
                {
                    object deserialized = ObjectGraphSerializer.Deserialize(registration.GetData());
                    if (deserialized is StepGraphSnippet)
                    {
                        StepGraphSnippet graphSnippet = deserialized as StepGraphSnippet;
                        if (ArrayUtilities.IsNotEmpty(graphSnippet.Steps)) return graphSnippet;
                    }
                }
                catch
                {
                    // just to be sure to be able to invoke method step below in case we have problems with deserializing data
                    // because of the any problem we are going to create step from invoke method registration or default
                }
            }

            try
            {
                // If creation fails, a registration with both class and method names becomes an
                // InvokeMethodStep with a null parameter string. Otherwise the original exception
                // is rethrown with its stack intact.
                return registration.CreateObject<IStep>();
            }
            catch (Exception)
            {
                if (!String.IsNullOrEmpty(registration.ClassName) && !String.IsNullOrEmpty(registration.MethodName))
                {
                    return new InvokeMethodStep(registration.ClassName, registration.MethodName, null);
                }
                throw;
            }
        }
    }

    public class RegisteredSnippetFactory : AbstractElementRegistrationFactory
    {
        readonly bool _onlyTileSteps;

        internal RegisteredSnippetFactory(String rootFolderId, bool onlyTileSteps)
            : base(rootFolderId, new ElementType[] { ElementType.FlowSnippet }, null, null, null)
        {
            this._onlyTileSteps = onlyTileSteps;
        }

        protected override String[] RootFolderName { get { return null; } }

        /// <summary>
        /// Returns a step only for flow snippet registrations whose data deserializes to a snippet
        /// with at least one step. Every other case, including deserialization errors, returns
        /// null.
        /// </summary>
        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            if (!registration.ElementAttribute.Contains(ElementType.FlowSnippet)) return null;
            if (registration.HasConfiguratonData)
            {
                try
                {
                    object deserialized = ObjectGraphSerializer.Deserialize(registration.GetData());
                    if (deserialized is StepGraphSnippet)
                    {
                        StepGraphSnippet graphSnippet = deserialized as StepGraphSnippet;
                        if (ArrayUtilities.IsNotEmpty(graphSnippet.Steps)) return graphSnippet;
                    }
                }
                catch
                {
                    //Not sure if this was a serialized snippet.
                }
            }

            return null;
        }
    }
}
