/*
 * Controls a chart series editor, in which each series is a panel with a field combo box, a colour
 * picker, and move and remove actions. The editor counts the series, adds new ones and returns a
 * SeriesPanel for one series by position. Series are re-read from the page on each access, so
 * positions follow the current order after moves or removals.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    class ChartSeriesEditor : BaseEditor
    {
        public ChartSeriesEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        /// <summary>
        /// Evaluated on each access, so indices always refer to the series as currently rendered.
        /// </summary>
        IWebElement[] AllSeries => FieldContainer.FindElementsSafe(By.ClassName("dpc-chart-series-editor__seria")).ToArray();

        public void AssertSeriesCount(int expectedCount, string failMessage, int timeout = 5)
        {
            bool result = false;
            int actualCount = 0;
            // actualCount is kept outside the lambda so the failure message reports the last count
            // seen.
            WaitUntil(() => result = (actualCount = AllSeries.Count()) == expectedCount, System.TimeSpan.FromSeconds(timeout));           
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected '{expectedCount}' but getting {actualCount}.");
        }

        public SeriesPanel Series(int index)
        {
            // The index is zero-based; an index past the last series throws
            // IndexOutOfRangeException.
            return new SeriesPanel(this, AllSeries[index]);
        }

        IWebElement AddSeriesButton => FieldContainer.FindElementSafe(By.ClassName("dpc-chart-series-editor__add-seria"));

        public bool AddSeriesButtonDisplayed(int timeout= 5)
        {
            bool result = false;
            // The button is looked up again on each poll, and the null check comes first so
            // IsClickable is never called on a missing element.
            WaitUntil(() => result = AddSeriesButton != null && AddSeriesButton.IsClickable(), System.TimeSpan.FromSeconds(timeout));
            return result; 
        }

        public void AddSeries()
        {
            AddSeriesButton.Click();     
        }
    }

    /// <summary>
    /// Scopes every lookup to one series' element, passed in by ChartSeriesEditor, and uses the
    /// page for waits and CSS assertions.
    /// </summary>
    public class SeriesPanel
    {
        readonly BasePage page;
        public SeriesPanel(BasePage page, IWebElement parentElement)
        {
            this.page = page;
            this.parentElement = parentElement;
        }

        IWebElement parentElement = null;
        CommonComboBox field = null;

        public CommonComboBox Field
        {
            get
            {
                // The combo box is built on first use over this series' element, so it finds the
                // field inside this series.
                if (field == null) field = new CommonComboBox(page, parentElement);
                return field;
            }
        }

        IWebElement SeriesColor => parentElement.FindElementSafe(By.ClassName("dpc-chart-series-editor__color-panel"));
        /// <summary>
        /// The picker is looked up inside the colour panel on each access.
        /// </summary>
        IWebElement ColorPicker => SeriesColor.FindElementSafe(By.ClassName("dpc-chart-series-editor__color-picker"));

        public bool IsColorPickerDisplayed(int timeout=5)
        {
            bool result = false;
            page.WaitUntil(() => result = ColorPicker != null && ColorPicker.Displayed, System.TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void AssertPreviewColor(string backgroundColor, string faillMessage=null)
        {
            // Compares the picker's background-color with the expected value; the fail message
            // gets faillMessage appended, and the last two arguments are passed on to
            // AssertCssValue.
            page.AssertCssValue(ColorPicker, "background-color", backgroundColor,"Preview color does not match, "+ faillMessage, 2, true);
        }

        public void ClickOnColorPicker()
        {
            ColorPicker.Click();
        }

        public void ClearColor()
        {
            // Takes the first clear icon anywhere in the series, unlike Remove, which searches
            // only inside the action panel.
            parentElement.FindElementSafe(By.ClassName("dpc-chart-series-editor__clear-icon")).Click();
        }

        public void Move(MoveOrder order)
        {
            // Any value other than MoveOrder.Down clicks the up arrow.
            if(order== MoveOrder.Down)parentElement.FindElementSafe(By.ClassName("dpc-chart-series-editor__arrow-down")).Click();
            else parentElement.FindElementSafe(By.ClassName("dpc-chart-series-editor__arrow-up")).Click();
        }

        public void Remove()
        {
            // Limited to the action panel so it finds the remove icon and not the colour panel's
            // clear icon.
            parentElement.FindElementSafe(By.CssSelector(".dpc-chart-series-editor__action-panel .dpc-chart-series-editor__clear-icon")).Click();
        }
    }
}
