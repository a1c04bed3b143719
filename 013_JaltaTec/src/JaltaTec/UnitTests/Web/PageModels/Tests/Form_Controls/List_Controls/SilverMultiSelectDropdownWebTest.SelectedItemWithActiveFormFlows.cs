/*
 * Opens one flow page in a browser supplied by WebTestRunner, waits for the portal spinner, then
 * runs the SelectedItemViaDataFlow check against that page.
 */
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
    {

        [Test]
        public void SelectedItemViaDataFlowTestWithActiveFormFlows() {
            WebTestRunner.RunTest((driver) => {

                RunFlowPage flowPage = new RunFlowPage(driver, "a26016d9-c618-11ea-9ce1-902b34b3f4ae");
                // The wait comes before the check so the check does not act on the page while the
                // spinner is still showing.
                flowPage.WaitForPortalSpinner();
                SelectedItemViaDataFlow(flowPage);
            });
        }
    }
}
