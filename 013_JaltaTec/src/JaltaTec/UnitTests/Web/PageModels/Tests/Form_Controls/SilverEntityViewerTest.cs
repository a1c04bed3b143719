/*
 * Runs browser-driven tests of the entity viewer form control and of the controls that feed it.
 * Each test passes a lambda to WebTestRunner.RunTest, opens a flow by id through RunFlowPage,
 * looks up component wrappers by id and checks their state with FrameworkUnitTestAssertion. The
 * tests cover how a viewer loads and what it shows, visibility and enable rules across two pages,
 * and a viewer that follows a value typed into a text box. Components on a new page are looked up
 * only after WaitForFormSubmit returns, and page-one controls are looked up again after navigating
 * back.
 */
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls
{
    /// <summary>
    /// Grouped under the "Form Controls" category and run as an NUnit fixture; each test builds its
    /// own page objects from the driver, so no state is shared between tests.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls")]
    [TestFixture]
    public class SilverEntityViewerTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // All steps run inside the lambda, using the driver that RunTest passes in; the page
            // objects below are built from that driver.
            WebTestRunner.RunTest((driver) =>
            {
                // The flow id chooses which form opens; every component id in this test must
                // belong to that form, or GetComponentByID finds nothing to wrap.
                RunFlowPage runFlow = new RunFlowPage(driver, "d8b8a56b-de90-11e9-97ca-902b34399dbf");
                SilverEntityViewer entityViewerWithFixedSize = runFlow.GetComponentByID<SilverEntityViewer>("da2bc927-3b4d-4a75-b10a-360701510fe3");
                SilverEntityViewer entityViewerWithStaticEntityType = runFlow.GetComponentByID<SilverEntityViewer>("f2229ccf-1e3b-4ee5-9d4c-73818ea77b7d");
                SilverEntityViewer entityViewerWithUserDefinedType = runFlow.GetComponentByID<SilverEntityViewer>("61c1fd17-6ae0-4ea7-beee-7023c14948a7");
                SilverEntityViewer entityViewerWithStaticEntityId = runFlow.GetComponentByID<SilverEntityViewer>("65176071-3920-4b81-bc78-02a09f053465");

                // Load checks come first, so a viewer that never rendered fails here with its own
                // name in the message rather than in a later content check.
                FrameworkUnitTestAssertion.Assert(entityViewerWithFixedSize.IsLoaded, "Fail: SilverEntityViewer as 'entityViewerWithFixedSize' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(entityViewerWithStaticEntityType.IsLoaded, "Fail: SilverEntityViewer as 'entityViewerWithStaticEntityType' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(entityViewerWithUserDefinedType.IsLoaded, "Fail: SilverEntityViewer as 'entityViewerWithUserDefinedType' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(entityViewerWithStaticEntityId.IsLoaded, "Fail: SilverEntityViewer as 'entityViewerWithStaticEntityId' is not loaded on form.");

                // Plain string equality, so the displayed help text must match
                // WebTestConstants.HelpMessage exactly, including case and spacing.
                FrameworkUnitTestAssertion.Assert(entityViewerWithFixedSize.HelpMessage == WebTestConstants.HelpMessage, "Fail: Expected help message is not displayed on entity viewer control. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + entityViewerWithFixedSize.HelpMessage + "'");
                // Height and width are compared exactly against 60 and 400, so a rendered size
                // even one unit off fails the test.
                FrameworkUnitTestAssertion.Assert(entityViewerWithFixedSize.Size.Height == 60, $"Fail: Entity viewer control is not loaded in given height. Given height '60', loaded in height '{entityViewerWithFixedSize.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(entityViewerWithFixedSize.Size.Width == 400, $"Fail: Entity viewer control is not loaded in given width. Given width '400', loaded in width '{entityViewerWithFixedSize.Size.Width}'");
                // HasDescription is checked before the actions, so a viewer that loaded with no
                // entity fails on its content first.
                FrameworkUnitTestAssertion.Assert(entityViewerWithStaticEntityType.HasDescription("Name: TwoSameFormOnPage"), "Fail: Expected Text is not present under loaded entity description on silverEntityViewer when passed static entity type end entity id from data name, expected text as 'Name: TwoSameFormOnPage'");
                // The action must be listed before ClickOnAction runs on the next line; the second
                // argument, 5, is passed through as it stands.
                FrameworkUnitTestAssertion.Assert(entityViewerWithStaticEntityType.EntityAction.HasActionPresent("Delete Page Data", 5), "Fail: 'Delete Page Data' is not present for entity displayed on entity viewer when passed static entity type end entity id from data name.");
                entityViewerWithStaticEntityType.EntityAction.ClickOnAction("Delete Page Data");

                // The dialog for this viewer is expected under the title "Confirm Delete", while
                // the user-defined-type viewer below expects "Delete", so each title is specific
                // to its viewer.
                PropertyGridDialog pgDialog = new PropertyGridDialog(runFlow, "Confirm Delete", true, true);
                // The dialog is closed before the next viewer is checked, so the remaining
                // assertions run with no dialog open.
                pgDialog.Close();

                // Expects the entity named Ducati in this viewer, while the static-type viewer
                // above shows TwoSameFormOnPage.
                FrameworkUnitTestAssertion.Assert(entityViewerWithUserDefinedType.HasDescription("Name: Ducati"), "Fail: Expected Text is not present under loaded entity description on silverEntityViewer of user defined type entity, expected text as 'Name: Ducati'");
                FrameworkUnitTestAssertion.Assert(entityViewerWithUserDefinedType.EntityAction.HasActionPresent("Delete", 5), "Fail: 'Delete' is not present for entity displayed on entity viewer of user defined type entity.");
                entityViewerWithUserDefinedType.EntityAction.ClickOnAction("Delete");

                // Reuses the pgDialog variable and wraps the second dialog, which is titled
                // "Delete" rather than "Confirm Delete".
                pgDialog = new PropertyGridDialog(runFlow, "Delete", true, true);
                pgDialog.Close();

                // The static-id viewer gets only a description check and an action check; its
                // Delete action is never clicked.
                FrameworkUnitTestAssertion.Assert(entityViewerWithStaticEntityId.HasDescription("Name: Yamaha"), "Fail: Expected text is not present in loaded entity description in entity viewer when passed static entity Id to Entity Viewer, expected text: Name: Yamaha");
                FrameworkUnitTestAssertion.Assert(entityViewerWithStaticEntityId.EntityAction.HasActionPresent("Delete", 5), "Fail: 'Delete' action is not present for entity displayed on entity viewer when passed static entity type end static entity Id.");
            });
        }

        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "85edb421-de90-11e9-97ca-902b34399dbf");
                SilverTextBox visibleTextBox = runFlow.GetComponentByID<SilverTextBox>("6f09b857-c24b-46c0-828c-7616b13b3864");
                SilverTextBox disbleTextBox = runFlow.GetComponentByID<SilverTextBox>("e83a5daa-e7cb-4de8-8f23-ae11e6d06c61");
                FrameworkUnitTestAssertion.Assert(visibleTextBox.IsLoaded, "Fail: SilverTextBox for visible/hidden rule is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(disbleTextBox.IsLoaded, "Fail: SilverTextBox for enable/disable rule is not loaded on form.");
                // The viewer and the Next button are looked up on page one; the second-page
                // viewers can only be looked up after the form is submitted.
                SilverEntityViewer hiddenEntityViewer = runFlow.GetComponentByID<SilverEntityViewer>("24855c50-bda6-4a48-b5ba-6b5532cb3e68");
                SilverButton nextBtnOnFirstPage = runFlow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                // Initially entity viewer control is hidden and disabled
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer.IsHiddenWithWait(),
                    "Fail: entityViewer control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer.IsDisabledWithWait(),
                "Fail: entityViewer control is still enable when InitiallyEnable is set to false.");
                // Entity Viewer is now visible
                visibleTextBox.Text = "visible";
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer.IsVisibleWithWait(),
                    "Fail: entityViewer control is not visible, even after entering 'visible' text into visibleTextBox. ");
                // Still disabled after the text makes it visible, which shows the visibility rule
                // does not affect the enabled state.
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer.IsDisabledWithWait(),
                    "Fail: entityViewer control get enabled after making entityViewer visible.");
                // Entity viewer is now enable
                disbleTextBox.Text = "enable";
                // The enable rule reacts to the second text box only; the viewer stays visible
                // from the step before.
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer.IsEnabledWithWait(),
                    "Fail: entityViewer control is not enable, even after entering 'enable' text into disableTextBox. ");
                // Navigate to next page
                nextBtnOnFirstPage.Click();
                // Waiting for the submit to finish keeps the lookups below from running against
                // the first page.
                runFlow.WaitForFormSubmit();
                SilverEntityViewer disableEntityViewer = runFlow.GetComponentByID<SilverEntityViewer>("4be87eda-d0de-4fd2-b1df-627bb0cb1815");
                SilverEntityViewer hiddenEntityViewer1 = runFlow.GetComponentByID<SilverEntityViewer>("b5543820-2405-4cc2-bf1d-9f06952c2bc8");
                SilverPreviousButton prevBtnOnSecondPage = runFlow.GetComponentByID<SilverPreviousButton>("0556fbcf-b592-4630-9c0f-c41a45f03643");
                // entity viewer control is hidden and disabled for second form
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer1.IsHiddenWithWait(),
                    "Fail: HiddenentityViewer control is still visible when InitiallyVisible is set to false.");
                // Each of the two second-page viewers is checked for one state only: one for
                // hidden, the other for disabled.
                FrameworkUnitTestAssertion.Assert(disableEntityViewer.IsDisabledWithWait(),
                    "Fail: DisableentityViewer control is still enabled when InitiallyEnable is set to false.");
                // Navigate back to first form
                prevBtnOnSecondPage.Click();
                // After this wait the first page is shown again, so its controls are looked up
                // once more below.
                runFlow.WaitForFormSubmit();

                SilverCheckBox visibleSilverCheckBox = runFlow.GetComponentByID<SilverCheckBox>("899aafb6-276e-455f-be4e-efbe8159ecba");
                SilverCheckBox disbleSilverCheckBox = runFlow.GetComponentByID<SilverCheckBox>("ac320566-42fd-4bf0-ae5a-b7baa2320fc0");
                // Same id as nextBtnOnFirstPage, but looked up again after two page submits
                // instead of reusing the earlier wrapper.
                SilverButton nextBtn = runFlow.GetComponentByID<SilverButton>("70c82815-a3f1-4db6-9b7b-9acdb8fffd19");

                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: visibleSilverCheckBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(disbleSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox control is not loaded on form.");

                //true silver check box which we use as initially visible for entityViewer
                visibleSilverCheckBox.Value = true;
                //true silver check box which we use as initially enable for entityViewer
                disbleSilverCheckBox.Value = true;
                //navigate to second page when data in silver check boxes gets changed
                nextBtn.Click();
                runFlow.WaitForFormSubmit();

                // The same two ids as on the first visit to page two, wrapped again because the
                // page has been loaded anew.
                SilverEntityViewer disableEntityViewer1 = runFlow.GetComponentByID<SilverEntityViewer>("4be87eda-d0de-4fd2-b1df-627bb0cb1815");
                SilverEntityViewer hiddenEntityViewer2 = runFlow.GetComponentByID<SilverEntityViewer>("b5543820-2405-4cc2-bf1d-9f06952c2bc8");

                // entity viewer control is visible and enabled for second form
                FrameworkUnitTestAssertion.Assert(hiddenEntityViewer2.IsVisibleWithWait(),
                    "Fail: HiddenentityViewer control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                // This passes only if the enable value set on page one carried over to page two;
                // on the first visit the same viewer was disabled.
                FrameworkUnitTestAssertion.Assert(disableEntityViewer1.IsEnabledWithWait(),
                    "Fail: DisableentityViewer control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");

            });
        }

        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "bae17ee2-d079-11e9-97c0-902b34399dbf");

                // add explicit wait here as page take time in loading controls because of dynamically loading controls based on dataset. Daily Jenkins job used to fail here.
                runFlow.WaitUntilSpinnerGone();

                // These lookups come after the spinner wait, so the controls the existing comment
                // describes have finished loading.
                SilverTextBox inputTextBox = runFlow.GetComponentByID<SilverTextBox>("ca7bbd78-df33-4d43-b915-ebfdc1f955f2");
                SilverEntityViewer dataFlowEntityViewer = runFlow.GetComponentByID<SilverEntityViewer>("7831ce18-0c27-4aa0-8386-f24a24b69e12");
                SilverButton inputButton = runFlow.GetComponentByID<SilverButton>("01fb28d6-b362-471c-8eb7-c98481482305");

                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: SilverTextBox control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(dataFlowEntityViewer.IsLoaded, "Fail: SilverEntityViewer control is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(inputButton.IsLoaded, "Fail: SilverButton control is not loaded on form.");

                // Typing a value into the box is enough to change the viewer; no button is clicked
                // before its description is checked.
                inputTextBox.Text = "79c7b5a1-a738-11e7-9c02-902b34b41aa4";
                FrameworkUnitTestAssertion.Assert(dataFlowEntityViewer.HasDescription("Name: Ducati"),
                    "Fail: Expected Text is not present under loaded entity description on silverEntityViewer of user defined type entity, expected text as 'Name: Ducati'");
                FrameworkUnitTestAssertion.Assert(dataFlowEntityViewer.EntityAction.HasActionPresent("Delete", 5),
                    "Fail: 'Delete' is not present for entity displayed on entity viewer of user defined type entity.");

                // A second value replaces the first, and the description must change from Ducati
                // to Honda, which shows the viewer reloads on each change.
                inputTextBox.Text = "c59e49ef-a737-11e7-9c02-902b34b41aa4";
                FrameworkUnitTestAssertion.Assert(dataFlowEntityViewer.HasDescription("Name: Honda"),
                    "Fail: Expected Text is not present under loaded entity description on silverEntityViewer of user defined type entity, expected text as 'Name: Honda'");
                FrameworkUnitTestAssertion.Assert(dataFlowEntityViewer.EntityAction.HasActionPresent("Delete", 5),
                    "Fail: 'Delete' is not present for entity displayed on entity viewer of user defined type entity.");

                // Only the entity loaded last, Honda, is offered for deletion here.
                dataFlowEntityViewer.EntityAction.ClickOnAction("Delete");

                // Wraps the dialog opened by the Delete click, expected under the title "Delete".
                PropertyGridDialog deleteEntityDialog = new PropertyGridDialog(runFlow, "Delete", true, true);
                dataFlowEntityViewer.Close();
            });
        }
    }
}
