/*
 * Supplies flow-designer steps and toolbox entries for registered form elements. The base class
 * receives the root folder id and the Form element type. This class narrows which registrations
 * become steps, tags each toolbox entry as a form with its favorite type, and reports no favorite
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class FormStepFactory : AbstractElementRegistrationFactory
    {
        private string rootFolderId;

        internal FormStepFactory(string rootFolderId) : base(rootFolderId, new[] { ElementType.Form })
        {
            this.rootFolderId = rootFolderId;
        }

        protected override string[] RootFolderName
        {
            get
            {
                // A new two-element array is built on every read.
                return new string[]
                {
                    "Designer Entities",
                    "Forms [Interaction]"
                };
            }
        }
        
        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            // A registration without the Form attribute yields null rather than a step.
            if (!registration.ElementAttribute.Contains(ElementType.Form))
                return null;
                            
            return new FormWrapperStep(registration);
        }

        protected override IEnumerable<FlowStepToolboxInformation> CreateToolboxInformation(string[] nodes,
            ElementRegistration registration, string designerEntityId = null)
        {
            // A registration carrying any user-control or repeater attribute gets no toolbox
            // entries, even when it is also marked Form.
            if (!registration.ElementAttribute.Any(el => el == ElementType.UserControl || el == ElementType.UserControlRepeater || el == ElementType.SimpleFormRepeater))
            {
                foreach (FlowStepToolboxInformation toolboxInformation in base.CreateToolboxInformation(nodes, registration, designerEntityId))
                {
                    toolboxInformation.ItemType = FlowStepToolboxItemType.Form;
                    // The favorite type is looked up by the registration's component id, once per
                    // yielded entry.
                    toolboxInformation.
                        FavoriteType = FavoritesManager.GetFavoriteType(FavoriteReferenceType.Entity,
                        registration.ComponentRegistrationId);
                    yield return toolboxInformation;
                }
            }
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            // The result is always empty, whatever flow or folder is given.
            return new FlowStepToolboxInformation[0];
        }
    }
}
