/*
 * Sets up the "Simple Form Repeater" designer mode on top of the data repeater behavior. It
 * narrows the simple form toolbox further by dropping Action entries and Data Repeater items. It
 * reuses the static filter from the simple form behavior.
 */
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite.ActionControls;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.Behaviour
{
    public class CompositeFormRepeaterFormBehaviour : DataRepeaterFormBehavior
    {

        public override string Name
        {
            get
            {
                return "Simple Form Repeater";
            }
        }
        public override string Category
        {
            get
            {
                return "Simple Form";
            }
        }
        public override ElementType BasicElementType
        {
            get { return ElementType.SimpleFormRepeater; }
        }

        /// <summary>
        /// All four tests must pass. An entry is refused if its category contains "Action" or its
        /// label contains "Data Repeater", even when simple form elements allow it.
        /// </summary>
        public override bool IsAllowed(FormToolboxInformation toolboxInfo)
        {
            return base.IsAllowed(toolboxInfo) &&
                   this.IsAllowedForElementType(toolboxInfo, ElementType.SimpleFormElement) &&
                    !toolboxInfo.Category.Contains(CompositeControlsFormBehavior.ACTION_CATEGORY_NAME) &&
                    !toolboxInfo.Label.Contains("Data Repeater");
        }

        /// <summary>
        /// A category whose name contains "Action" is hidden right away. Everything else is hidden
        /// only when the shared rule hides it and the name does not contain "Data Repeater". For
        /// example, "Tab Layout" under Layouts is hidden, because the shared rule returns true and
        /// the name has no "Data Repeater".
        /// </summary>
        public override bool ToolboxFilterOut(FormSurface surface, string[] category, string name, bool isCategory)
        {
            if (isCategory && name.Contains(CompositeControlsFormBehavior.ACTION_CATEGORY_NAME))
            {
                return true;
            }

            return CompositeControlsFormBehavior.ToolboxFilterOut(category, name, isCategory) && !name.Contains("Data Repeater");
        }

        public override string GetDescription() => "An easy way to create a form in a limited designer with abilty to repeat rows.";
    }
}
