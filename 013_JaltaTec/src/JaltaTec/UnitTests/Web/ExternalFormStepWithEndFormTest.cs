using NUnit.Framework;


using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities.FrameworkUnitTests;

using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// This class tests the issue raised in DPP-16237 
    /// 
    /// Steps:
    /// 1. Create a flow and in the flow step add external form as active form .... test it with end step, 'Bail' step, substep
    /// 2. Run the flow in the test 
    /// 3. since the external form has an end form, it will direct to the end form .... check if the label control in the form gets the text value "Decisions"
    /// </summary>
   [FrameworkUnitTestCategoryAttribute("Smoke Test", "Flow", "External Form Step With End Form")]
   [TestFixture]
    public class ExternalFormStepWithEndFormTest :BaseUnitTest
    {
        #region Fields

        const string EXTERNAL_FORM_STEP_WITH_END_FORM_FLOW = "d3dcfa7f-65b7-11e5-ad78-902b34b80ee3";

        #endregion

        #region Methods
        /// <summary>
        /// This test method runs the flow with External form step and checks if the EndForm contents gets loaded properly on the browser and rendered successfully
        /// </summary>
        [Test]
        public void ExternalFormWithEndFormTest()
        {
            // Page errors are not asserted here, so only the label text decides the result.
            WebTestRunner.RunTest(driver =>
            {
                var flowPage = new RunFlowPage(driver, EXTERNAL_FORM_STEP_WITH_END_FORM_FLOW);
                flowPage.WaitForPortalSpinner();
                // The label is looked up by its fixed component ID on the end form, so the flow
                // must end on that form for it to be found.
                var expectedlabel = flowPage.GetComponentByID<SilverLabel>("3e7ab396-74b5-4d09-8e5f-e1db820b4146");
                
                // Retries until the text matches rather than reading once, since the end form may
                // render after the spinner clears.
                expectedlabel.AssertUntilTextMatch("Decisions", "Fail: Not getting expected text on the label control.");
            }, isPageErrorAssert: false);

        }
        #endregion
    }
}
