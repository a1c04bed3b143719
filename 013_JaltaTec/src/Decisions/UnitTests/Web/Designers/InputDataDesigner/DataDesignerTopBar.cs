/*
 * Wraps the data designer's top bar, which is located once under the designer surface when the
 * object is constructed. Tabs are found by matching enum member names against button text,
 * ignoring case. The active tab is read from the title attribute of the current tab button.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.Designers.InputDataDesigner
{
    public class DataDesignerTopBar
    {
        readonly IWebElement topBar;

        internal DataDesignerTopBar(IWebElement designerSurface)
        {
            topBar = designerSurface.FindElementSafeWithWait(By.ClassName("dpc-data-designer__top-bar"));
        }

        public DataDesignerTabs ActiveTab
        {
            get
            {
                var title = topBar.FindElementSafeWithWait(By.ClassName("dpc-tabs__button--current")).GetAttribute("title");
                // The title check is case-sensitive, and any title not containing "Input" is
                // reported as Output, so only these two tabs are told apart.
                return title.Contains(DataDesignerTabs.Input.ToString()) ? DataDesignerTabs.Input : DataDesignerTabs.Output;
            }
        }

        IWebElement GetTabButton(DataDesignerTabs designerTabs)
        {
            // This is a substring match where the first hit wins; for example, Input matches a
            // button reading "Input Data (2)".
            return topBar.FindElementsSafe(By.ClassName("dpc-tabs__button")).FirstOrDefault(x => x.Text.Contains(designerTabs.ToString(), System.StringComparison.OrdinalIgnoreCase));
        }

        public void SwitchTab(DataDesignerTabs designerTabs)
        {
            GetTabButton(designerTabs).Click();
        }

        public void AssertDataCountOnTab(DataDesignerTabs designerTabs, int count)
        {
            // For Input with count 3, the expected text is "Input Data (3)", compared ignoring
            // case with the trimmed button text.
            var expectedText = $"{designerTabs} Data ({count})";
            var actual = GetTabButton(designerTabs).Text.Trim();
            FrameworkUnitTestAssertion.Assert(expectedText.Equals(actual, System.StringComparison.OrdinalIgnoreCase), $"Fail: Count not matching: Expected :" + expectedText + ", Actual: " + actual);
        }

        public void ClickOnCreateType()
        {
            // The button text must equal "Create Type" exactly, including case.
            topBar.FindElementsSafe(By.ClassName("dpc-designer-action__button")).FirstOrDefault(x => x.Text.Equals("Create Type")).Click();
        }
    }
}
