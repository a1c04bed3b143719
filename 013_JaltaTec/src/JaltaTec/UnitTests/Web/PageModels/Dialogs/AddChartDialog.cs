/*
 * Models the "Add Chart" dialog, located through the #AddAdHocChartDialog body selector with
 * maximize and minimize enabled. The constructor looks up the type, title, field and add-chart
 * elements once. The two combo box wrappers are built on first access and then reused. The
 * add-series button is searched again on each call.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class AddChartDialog : Dialog
    {
        private CommonComboBox type = null;
        private CommonComboBox field = null;
        private IWebElement typeElement;
        private IWebElement title;
        private IWebElement fieldElement;
        private IWebElement addChart;

        public AddChartDialog(BasePage page) : base(page, "Add Chart", "#AddAdHocChartDialog", true, true)
        {
			typeElement = this.FindElementByCss(DialogBodyElement, "[id*=AddAdHocTypeDiv_]", true);
			title = this.FindElementByCss(DialogBodyElement, "[id*=AdHocChartTitle_]", true);
			fieldElement = this.FindElementByCss(DialogBodyElement, "[id*=addChartSeriesOptions_]", true);
			addChart = this.FindElementByCss(DialogBodyElement, ".AddAdHocChartButtons button", true);
        }

        public CommonComboBox Type
        {
            // Creates the wrapper on the first read and stores it in the field, so later reads
            // return the same instance.
            get { return type == null ? type = new CommonComboBox(this, typeElement) : type; }
        }

        public CommonComboBox Field
        {
            get { return field == null ? field = new CommonComboBox(this, fieldElement) : field; }
        }

        public string Title
        {
            get { return title.GetAttribute("value"); }
            // SendKeys appends without clearing, so setting Title to "A" and then "B" leaves "AB"
            // in the box.
            set { title.SendKeys(value); }
        }

        public void AddChart()
        {
            addChart.Click();
        }

        private IWebElement AddSeriesButton
        {
            // Looked up on every access rather than in the constructor, so it finds a button that
            // appears after the dialog opened.
            get { return DialogBodyElement.FindElementSafe(By.CssSelector("[id*=addSeriesButton_]")); }
        }

        public void AddSeries()
        {
            AddSeriesButton.Click();
        }
    }
}
