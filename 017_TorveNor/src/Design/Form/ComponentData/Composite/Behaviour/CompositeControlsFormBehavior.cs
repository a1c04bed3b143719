/*
 * Sets up the "Simple Form" designer mode. It admits only toolbox entries allowed for simple form
 * elements, and filters the toolbox so only the Controls area and two layouts stay. The filter is
 * static so the repeater behavior can reuse it.
 */
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Form.ComponentData.Composite.Behaviour
{
    public class CompositeControlsFormBehavior : DefaultFormBehavior
    {
        public const string ACTION_CATEGORY_NAME = "Action";
        private const string LAYOUT_CATEGORY_NAME = "Layouts";

        public override string Name
        {
            get
            {
                return "Simple Form";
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
            get { return ElementType.SimpleForm; }
        }

        /// <summary>
        /// An entry must pass the base check and also be allowed for ElementType.SimpleFormElement.
        /// </summary>
        public override bool IsAllowed(FormToolboxInformation toolboxInfo)
        {
            return base.IsAllowed(toolboxInfo) &&
                   this.IsAllowedForElementType(toolboxInfo, ElementType.SimpleFormElement);
        }

        /// <summary>
        /// Ignores the surface and uses the shared static rule.
        /// </summary>
        public override bool ToolboxFilterOut(FormSurface surface, string[] category, string name, bool isCategory)
        {
            return ToolboxFilterOut(category, name, isCategory);
        }

        /// <summary>
        /// A category is hidden unless its name is "Controls" or "Layouts", or its path contains
        /// "Controls". For example, category "Action" with an empty path is hidden. An item is
        /// hidden only when its first category is "Layouts" and it is not "Grid Layout" or
        /// "Vertical Stack". So "Tab Layout" under Layouts is hidden, and items in other categories
        /// stay.
        /// </summary>
        public static bool ToolboxFilterOut(string[] category, string name, bool isCategory)
        {
            if (isCategory)
            {
                return name != "Controls" && name != LAYOUT_CATEGORY_NAME && !category.Contains("Controls");
            }
            else
            {
                return (category.FirstOrDefault() == LAYOUT_CATEGORY_NAME &&
                   (name != "Grid Layout" && name != "Vertical Stack"));
            }
        }

        public override string GetDescription() => "An easy way to create a form in a limited designer.";
    }
}
