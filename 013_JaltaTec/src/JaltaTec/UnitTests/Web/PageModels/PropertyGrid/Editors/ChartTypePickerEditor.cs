/*
 * Selects a chart type in the chart-type picker of a property grid by clicking the button whose
 * label matches the requested type. The picker container is found in Initialize and its buttons
 * are re-read on each pick. An assertion fails when no button matches the requested type.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ChartTypePickerEditor : BaseEditor
    {
        IWebElement pickerContainer;

        public ChartTypePickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            pickerContainer = FieldContainer.FindElementSafe(By.ClassName("dpc-chart-type-picker-editor"));
        }
        IWebElement[] chartTypes => pickerContainer.FindElementsSafe(By.ClassName("dpc-chart-type-picker-editor__button")).ToArray();
        public void PickType(ChartTypes type)
        {
            IWebElement typeElement = null;
            // Three enum names differ from their button labels: Bars maps to "Bar", StackedBars to
            // "Stacked Bar" and Rings to "Ring". Any other type must match its label exactly by
            // enum name.
            if (type == ChartTypes.Bars) typeElement = chartTypes.FirstOrDefault(t => t.Text.Equals("Bar"));
            else if (type == ChartTypes.StackedBars) typeElement = chartTypes.FirstOrDefault(t => t.Text.Equals("Stacked Bar"));
            else if (type == ChartTypes.Rings) typeElement = chartTypes.FirstOrDefault(t => t.Text.Equals("Ring"));
            else typeElement = chartTypes.FirstOrDefault(t => t.Text.Equals(type.ToString()));
            // Asserts before clicking, so a missing type fails with this message and not with a
            // null reference.
            FrameworkUnitTestAssertion.AssertNotNull(typeElement, $"Fail: '{type}' not found, it may not Compatible with default chart type");
            typeElement.Click();
        }
    }
}
