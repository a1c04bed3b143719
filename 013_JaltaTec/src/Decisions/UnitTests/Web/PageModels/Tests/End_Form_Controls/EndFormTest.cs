using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;
namespace Decisions.UnitTests.Web.PageModels.Tests.End_Form_Controls {
    /// <summary>
    /// Test cases in this class wil test various scenario / cases to validate framework End Form Controls.
    /// </summary>
   

    [FrameworkUnitTestCategory("End Form","Form Controls")]

    [TestFixture]
    public class EndFormTest : BaseUnitTest {
        /// <summary>
        /// Scenario:Validate silver label mapping to end form as a data sources with these mapping types.
        /// Constant As Data Source
        /// Data Name as Data Source
        /// Merge Plain Text as Data Source
        /// </summary>
        [Test]
        public void SilverLabelMappingTest() {
            WebTestRunner.RunTest(driver => {
                // These ids must match the flow and its form controls as stored on the server; if
                // they change, lookups fail rather than test the labels.
                const string flowId = "728e138b-fdc7-11ea-9cee-902b34b3f4ae";
                var runFlowPage = new RunFlowPage(driver, flowId);
                // Make sure the portal/flow run loading spinner is not loading
                runFlowPage.WaitForPortalSpinner();
                // Checking a normal-form label first shows the first form rendered before the
                // button is looked up and clicked.
                var silverLabel = runFlowPage.GetComponentByID<SilverLabel>("009bd2aa-d1fb-442d-a419-a9318e601453");
                FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Unable to find label control on the normal form.");
                //Load End form
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("fac20a0f-2e0a-4f3b-ba2b-e8e1ccb79388");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: Unable to find silver button control on the normal form.");
                // Submitting the first form is what brings up the end form, so every check below
                // depends on this click.
                silverButton.Click();
                //Fail Fast
                runFlowPage.WaitForFormSubmit();
                // The test treats a null result within the 5-second window as no error dialog
                // after the submit.
                var errorDialog=runFlowPage.GetErrorDialog(TimeSpan.FromSeconds(5));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog is displayed when viewing End form");
                //Label deisplaying Constant.
                var silverLabel1 = runFlowPage.GetComponentByID<SilverLabel>("95fe9a72-8ce9-4326-ba00-0fe4ffea4957");
                FrameworkUnitTestAssertion.Assert(silverLabel1.IsLoaded, "Fail: Unable to find label control on the end form having constant Label text.");
                silverLabel1.AssertUntilTextMatch("Label With Constant Label Text", "Fail: Label text does not match on the end form");
                //Label displaying data name value as constant.
                var silverLabel2 = runFlowPage.GetComponentByID<SilverLabel>("fc843956-db2d-4877-a63f-bd70a8e5b561");
                FrameworkUnitTestAssertion.Assert(silverLabel2.IsLoaded, "Fail: Unable to find label control on the end form which gets constant value from the data name.");
                silverLabel2.AssertUntilTextMatch("Data Name Value As Constant", "Fail: Label text does not match on the end form when it gets constant value via data name");
                //Label displaying value derived from merge plain text mapping.
                var silverLabel3 = runFlowPage.GetComponentByID<SilverLabel>("a68761d6-273a-4ec6-a569-3604b8e0300d");
                FrameworkUnitTestAssertion.Assert(silverLabel3.IsLoaded, "Fail: Unable to find label control on the end form which gets value from merge plain text mapping");
                // Only this label is given an explicit 10-second window to reach the merged text;
                // the other two labels pass no timeout.
                silverLabel3.AssertUntilTextMatch("Data Name Value As Merge Plain Text", "Fail: Label text does not match on the end form when its gets merge plain text value via data name",TimeSpan.FromSeconds(10));

            });
        }
    }
}
