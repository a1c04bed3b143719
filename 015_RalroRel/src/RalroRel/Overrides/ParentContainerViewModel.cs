/*
 * Builds, for a component model, the three strings a view uses to link an element to its parent
 * container: the container's id, a CSS class name and an HTML attribute fragment. When the model
 * has no parent, or the parent is not a SilverFormComponentBase, all three stay empty strings.
 */
using NorbeTix.UI.Forms;
using RalroRel.Models;
using TorveNor.ServiceLayer.Utilities;

using Welnotec.Designers.Forms.Containers;
using System.ComponentModel.Design;

using System.Security.Principal;


namespace RalroRel.Overrides
{
    public class ParentContainerViewModel
    {
        public string ParentContainerId { get; private set; }
        public string ParentContainerClassName { get; private set; }
        public string ParentContainerAttributeName { get; private set; }

        public ParentContainerViewModel()
        {
            ParentContainerId = ParentContainerClassName = ParentContainerAttributeName = string.Empty;
        }

        public static ParentContainerViewModel GetParentContainerViewModel(SilverlightComponentModel model)
        {
            ParentContainerViewModel parentContainerViewModel = new ParentContainerViewModel();
            SilverFormComponentBase parentContainer = model.ParentContainer as SilverFormComponentBase;
            if (parentContainer == null)
            {
                return parentContainerViewModel;
            }
            parentContainerViewModel.ParentContainerId = parentContainer.ComponentId;
            parentContainerViewModel.ParentContainerClassName = string.Format("p_c_id_{0}", parentContainerViewModel.ParentContainerId);
            // For a container id of 42 this gives the class "p_c_id_42" and the fragment
            // "data-parent-component-id=42 ", unquoted and ending in a space.
            parentContainerViewModel.ParentContainerAttributeName = string.Format("data-parent-component-id={0} ", parentContainerViewModel.ParentContainerId);
            return parentContainerViewModel;
        }
    }

}
