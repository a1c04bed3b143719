/*
 * Wraps a wizard property grid. The constructor finds the ".silver-wizardpropertygrid" element and
 * hands it to a BasePropertyGrid, which finds editors by data path. Focus and activity checks use
 * the first text input under the control layout, looked up again on each access. Style assertions
 * target the container, a category heading or an editor element.
 */
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverWizardPropertyGrid : BaseDataControl
    {
        private IWebElement wizardPropertyGrid;

        public BasePropertyGrid PropertyGrid { get; private set; }
        public SilverWizardPropertyGrid(BasePage page, string componentId) : base(page, componentId)
        {
            wizardPropertyGrid = FindElementByCss(ControlLayoutElement, ".silver-wizardpropertygrid");
            PropertyGrid = new BasePropertyGrid(page, wizardPropertyGrid);
        }

        /// <summary>
        /// Looked up again on every read, so it follows inputs that are replaced after the
        /// constructor runs.
        /// </summary>
        private IWebElement ActiveElement => ControlLayoutElement.FindElementSafe(By.ClassName("dpc-text-input"));

        protected override bool CanOverflow => true;

        public void SetFocus()
        {
            ActiveElement.Focus();
        }

        public override bool IsActive()
        {
            // Gives the input up to 10 seconds to become the active element.
            return IsElementActiveWithWait(ActiveElement, TimeSpan.FromSeconds(10));
        }

        public void AssertCssStyleOfContainer(string css, string cssValue, string message)
        {
            AssertCssValue(wizardPropertyGrid, css, cssValue, message);
        }
        public void AssertCssStyleOfNodeCategory(string dataPath, string css, string cssValue, string message)
        {
            // Looks for the category heading inside the editor found for the data path.
            var nodeElement = PropertyGrid.GetEditorElementByPath(dataPath).FindElementSafe(By.CssSelector(".dpc-editor-category__heading"));
            AssertCssValue(nodeElement, css, cssValue, message);
        }
        public void AssertCssStyleOfNodeLabel(string dataPath, string css, string cssValue, string message)
        {
            var nodeElement = PropertyGrid.GetEditorElementByPath(dataPath);
            AssertCssValue(nodeElement, css, cssValue, message);
        }
    }
}
