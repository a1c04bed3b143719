/*
 * Models an integration details page, whose ".dp-integration" root is located once in the
 * constructor. AssertHeaderTitle polls the header text until it matches a title built from the
 * entity name and type. ExpandAdditionalOptions clicks a panel header and then waits for that
 * header to gain its opened class.
 */
using OpenQA.Selenium;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Web.PageModels
{
    public class IntegrationDetailsPage : BasePage
    {
        private IWebElement integrationDiv = null;
        public IntegrationDetailsPage(BasePage page) : base(page)
        {
            integrationDiv = FindElementByCss(".dp-integration");
        }

        /// <summary>
        /// The lookup waits with a value of 10 on each read, and AssertHeaderTitle calls it
        /// repeatedly inside its own 5-second wait.
        /// </summary>
        public string HeaderTitle => integrationDiv.FindElementSafeWithWait(By.ClassName("dp-integration-header__left"), 10).Text;

        public void AssertHeaderTitle(string entityName, string entityType)
        {
            var result = false;
            // The heading and the entity part are split by a CRLF line break, so the name "Orders"
            // with the type "Flow" gives "INTEGRATION DETAILS FOR\r\nOrders [Flow]".
            var expectedTitle = "INTEGRATION DETAILS FOR\r\n" + entityName + $" [" + entityType + "]";
            string actualtitle = null;

            WaitUntil(() =>
            result = (actualtitle = HeaderTitle) == expectedTitle,
            TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.Assert(result, $"Fail: Not getting correct header title om the integration details page, expected " + expectedTitle + " but getting '" + actualtitle + "'.");
        }

        public void ExpandAdditionalOptions()
        {
            // The panel is chosen by its exact title text, and the click goes to the enclosing
            // ".dp-integration-options" header found by FindParent rather than to the title
            // element itself.
            var additionalOptions = integrationDiv.FindElementsSafe(By.ClassName("dp-header-panel__title")).FirstOrDefault(i => i.Text == "Additional Options").FindParent(".dp-header-panel__header");
            additionalOptions.Click();

            var result = false;

            // Expansion is detected by a class on the clicked header, not by whether the options
            // themselves are visible.
            WaitUntil(() =>
            result = additionalOptions.HasClass("dp-integration-options__header-opened"),
            TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.Assert(result, $"Fail: Additional Options are not expanding after clicking on it.");
        }

    }
}
