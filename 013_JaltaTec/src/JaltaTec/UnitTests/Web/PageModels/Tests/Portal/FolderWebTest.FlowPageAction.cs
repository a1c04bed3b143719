/*
 * Drives the portal in a browser through WebTestRunner to cover the whole life of a flow page
 * entry in a folder. It adds the entry from the folder's Manage menu, opens it from the
 * breadcrumb, and fills the textboxes of the flow's first form. It then submits, checks the values
 * shown on the next form, and returns to a first form. It then edits the entry's name and flow,
 * checks that the new flow runs, and deletes the entry. Page objects are created only after the
 * navigation that displays them, and a finally block removes the stored record by name.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    [TestFixture]
    internal partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// A single browser session covers add, run, edit and delete, so any failing assertion ends
        /// all later steps; the finally block is the only cleanup that always runs.
        /// </summary>
        [Test]
        public void AddFlowAsPageActionTest()
        {
            // Arrange
            WebTestRunner.RunTest(driver =>
            {
                // This is declared outside the try block so that the finally cleanup can read it.
                // It is reassigned at the edit step, so cleanup deletes whichever name was set
                // last: "TestFlowAsPage" if the test stops before the edit, and "EditedFlowAsPage"
                // after it.
                string flowPageDataName = "TestFlowAsPage";

                try
                {
                    // Arrange
                    const string panelLabelToRun = "Designer Project";
                    // Each constant below is typed into one textbox and then compared with the
                    // matching textbox on the form shown after submit, so changing one value
                    // changes both sides of that check.
                    const string requiredInputTextBoxText = "Hi";
                    const string alphabetInputTextBoxText = "Contoso Works";
                    const string numericInputTextBoxText = "2035550147";
                    // The escaped quotes and backslashes make the runtime text differ from the
                    // source text; the check after submit compares against the runtime value.
                    const string specialCharacterInputTextBoxText = "\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                    const string alphanumericInputTextBoxText = "H1EL23OO";
                    const string staticInputTextBoxText = "Static Input";
                    const string badInputAsTextTextBoxText = "<html><body></body></html>";
                    const string customCSSTextBoxText = "CSS";
                    const string textBoxText1 = "Contoso Works";
                    const string textBoxText2 = "Northwind";
                    // The same report viewer component is looked up twice, after each return to
                    // the folder's "List" page, to find the entry's grid row.
                    const string reportViewerComponentID = "1f827b4a-a555-49e2-a601-98a1d346051e";
                    // The page object is built with the folder's id and the "List" page name, and
                    // nothing on it is used until the portal spinner has been waited on.
                    var unitTestFolderHomePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                    unitTestFolderHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    //Act
                    var portalActionsBar = new PortalActionsBar(unitTestFolderHomePage);
                    // Clicking "All" in the secondary actions is expected to open a context menu,
                    // which is wrapped only after the click.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    var contextmenu = new ContextMenu(driver);

                    //Assert
                    FrameworkUnitTestAssertion.Assert(contextmenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of " + panelLabelToRun.ToLower() + ".");
                    // The wait of 5 is passed both to the menu's visibility check and to the
                    // action lookup, so a menu that renders slowly still gets time before "Manage"
                    // is searched.
                    FrameworkUnitTestAssertion.Assert(contextmenu.HasActionPresent("Manage", 5), "Fail: 'Manage' Action is not displayed after clicking on 'All' action of " + panelLabelToRun.ToLower() + ".");

                    //Act
                    contextmenu.HoverOnAction("Manage");

                    //Assert
                    FrameworkUnitTestAssertion.Assert(contextmenu.HasSubActionPresent("Page/Dashboard"), "Fail: 'Page/Dashboard' sub action is not displayed after hover on 'Manage' action of " + panelLabelToRun.ToLower() + ".");

                    //Act
                    contextmenu.HoverOnSubAction("Page/Dashboard");

                    //Assert
                    FrameworkUnitTestAssertion.Assert(contextmenu.HasSubCategoryActionPresent("Add Flow (Form) Page"), "Fail: 'Add Flow (Form) Page' sub category action is not displayed after hover on 'Manage' action of " + panelLabelToRun.ToLower() + ".");

                    //Act
                    contextmenu.ClickOnSubCategoryAction("Add Flow (Form) Page");
                    // The dialog is wrapped by its title, so this must match the sub category
                    // action clicked just before.
                    var newFlowDialog = new PropertyGridDialog(unitTestFolderHomePage, "Add Flow (Form) Page", true, true);
                    newFlowDialog.IsColumnPropertyEditorDialog = true;
                    var pageNameEditor = newFlowDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Page Name");
                    pageNameEditor.Text = flowPageDataName;
                    var flowToRunEditor = newFlowDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Flow To Run");
                    // Picks an existing flow by name as the flow to run; no new flow is created
                    // here.
                    flowToRunEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "SilverTextBoxControlBasicTestFlow");
                    // The property grid closing and the breadcrumb showing the new name are the
                    // only checks that the add succeeded.
                    newFlowDialog.SubmitValueOnPropertyGrid();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(newFlowDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Flow (Form) Page' property grid dialog does not get closed after clicking on 'OK' button");
                    // Because of this check, the next step can reach the new page through the
                    // breadcrumb.
                    FrameworkUnitTestAssertion.Assert(unitTestFolderHomePage.TopBar.NavigationBar.IsPagePresent(flowPageDataName), "Fail: After adding flow page data, page name is not displayed on breadcrumb.");

                    //Act
                    unitTestFolderHomePage.TopBar.NavigationBar.ClickOnPage(flowPageDataName);
                    // Waits for the portal spinner before RunFlowPage is built, so that component
                    // lookups run against the loaded form.
                    unitTestFolderHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var runFlowPage = new RunFlowPage(driver);
                    // Components are found by fixed ids that belong to the picked flow's form, so
                    // they only resolve while that flow is the one being run.
                    var alphabetTextBox = runFlowPage.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                    var numericValueTextBox = runFlowPage.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                    var specialCharacterTextBox = runFlowPage.GetComponentByID<SilverTextBox>("2033277d-6db3-45af-b1d8-4fe8807ab3b9");
                    var alphanumericTextBox = runFlowPage.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                    var staicInputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("0a9bd508-c1e1-430f-ba2d-8a7051e06e1d");
                    var badInputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("5979aacb-aea3-4610-9b22-33248259ee5a");
                    var requiredInputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                    var submitButton = runFlowPage.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");
                    var customCSSTextBox = runFlowPage.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                    var firstTextboxWithSameDataName = runFlowPage.GetComponentByID<SilverTextBox>("f02ed52b-55c8-400e-b089-e2f6b592721f");
                    var secondTextboxWithSameDataName = runFlowPage.GetComponentByID<SilverTextBox>("6519a6d2-ac28-46e3-b015-491ac9b5243e");
                    // Every mapping check after submit is passed to this holder's Execute, and the
                    // holder's Assert is called once after the last of them.
                    var exceptionHolder = new ExceptionHolder();
                    // The static input textbox is looked up but not typed into; its expected value
                    // after submit is the separate constant it is compared with.
                    requiredInputTextBox.Text = requiredInputTextBoxText;
                    alphabetTextBox.Text = alphabetInputTextBoxText;
                    numericValueTextBox.Text = numericInputTextBoxText;
                    specialCharacterTextBox.Text = specialCharacterInputTextBoxText;
                    alphanumericTextBox.Text = alphanumericInputTextBoxText;
                    badInputTextBox.Text = badInputAsTextTextBoxText;
                    customCSSTextBox.Text = customCSSTextBoxText;
                    // These two textboxes share one data name, so typing into one is expected to
                    // show the same text in the other.
                    firstTextboxWithSameDataName.Text = textBoxText2;
                    secondTextboxWithSameDataName.Text = textBoxText1;
                    firstTextboxWithSameDataName.Text = textBoxText2;
                    // After the first textbox is set to textBoxText2, the second must show the
                    // same text within one second.
                    secondTextboxWithSameDataName.AssertUntilTextMatch(firstTextboxWithSameDataName.Text, "Fail: After entering text in 'firstTextboxWithSameDataName', given text should display in 'secondTextboxWithSameDataName'.", TimeSpan.FromSeconds(1));
                    // Typing textBoxText1 into the second textbox must carry over to the first.
                    // This leaves both at textBoxText1 ("Contoso Works"), and that value is the
                    // one expected on both of them after submit.
                    secondTextboxWithSameDataName.Text = textBoxText1;
                    firstTextboxWithSameDataName.AssertUntilTextMatch(secondTextboxWithSameDataName.Text, "Fail: After entering text in 'secondTextboxWithSameDataName', given text should display in 'firstTextboxWithSameDataName'.", TimeSpan.FromSeconds(1));
                    // The submit button id resolves here on the first form, and the same id is
                    // looked up again after submit to act as the back button.
                    submitButton.Click();
                    // Waits for the spinner so the post-submit form is in place before its
                    // components are looked up.
                    runFlowPage.WaitUntilSpinnerGone();
                    // The label is looked up but not checked.
                    var alphabetDataDisableLabel = runFlowPage.GetComponentByID<SilverLabel>("b69e5eec-830a-45c0-b3a1-b9ba5ecf9109");
                    // Many post-submit textboxes reuse the first form's ids. Each is looked up
                    // again after submit instead of reusing the earlier objects, so that it reads
                    // the newly rendered form.
                    var alphabetTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("53b84b78-6c59-42ad-a12f-937fcb898821");
                    var numericValueTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("bb48ff97-baf4-4ecd-9bc0-2cc0bdc85cc4");
                    var specialCharacterTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("2033277d-6db3-45af-b1d8-4fe8807ab3b9");
                    var alphanumericTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("9394655d-0919-49c6-848d-bf9670eaa111");
                    var staicInputTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("0a9bd508-c1e1-430f-ba2d-8a7051e06e1d");
                    var badInputTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("5979aacb-aea3-4610-9b22-33248259ee5a");
                    var customCSSTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("2f2b3a34-9296-4dfa-97e1-850b1458d687");
                    var requiredInputTextBoxAfterFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("24f98673-4075-4a71-aeff-f8adcf91b00d");
                    // The textboxes that share a data name have different ids on the second form
                    // than on the first.
                    var firstTextBoxWithSameDataNameFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("b2beb139-3068-49c8-ac28-3ade19cd07c8");
                    var secondTextBoxWithSameDataNameFormSubmit = runFlowPage.GetComponentByID<SilverTextBox>("ba8d4fdb-155a-4f73-9fca-222db2463662");
                    var backToFormButton = runFlowPage.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");

                    //Assert
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphabetTextBoxAfterFormSubmit.Text == alphabetInputTextBoxText,
                        "Incorrect mapping when passing alphabets on textbox, Expected:'" + alphabetInputTextBoxText + "', Getting:" + alphabetTextBoxAfterFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(numericValueTextBoxAfterFormSubmit.Text == numericInputTextBoxText,
                        "Incorrect mapping when passing numeric values on textbox, Expected:'" + numericInputTextBoxText + "', Getting:" + numericValueTextBoxAfterFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(specialCharacterTextBoxAfterFormSubmit.Text == specialCharacterInputTextBoxText,
                        "Incorrect mapping when passing alphabets on textbox, Expected:'{0}', Getting:'{1}'.", specialCharacterInputTextBoxText, specialCharacterTextBoxAfterFormSubmit.Text));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(alphanumericTextBoxAfterFormSubmit.Text == alphanumericInputTextBoxText,
                        "Incorrect mapping when passing alphanumeric value on textbox, Expected:'" + alphanumericInputTextBoxText + "', Getting:" + alphanumericTextBoxAfterFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(staicInputTextBoxAfterFormSubmit.Text == staticInputTextBoxText,
                        "Incorrect mapping when textbox has static value on it, Expected:'" + staticInputTextBoxText + "', Getting:" + staicInputTextBoxAfterFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(badInputTextBoxAfterFormSubmit.Text == badInputAsTextTextBoxText,
                        "Incorrect mapping when passing bad input on textbox, Expected:'" + badInputAsTextTextBoxText + "', Getting:" + badInputTextBoxAfterFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(customCSSTextBoxAfterFormSubmit.Text == customCSSTextBoxText,
                        "Incorrect mapping when passing value on textbox which has custom CSS applied on it, Expected:'" + customCSSTextBoxText + "', Getting:" + customCSSTextBoxAfterFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(requiredInputTextBoxAfterFormSubmit.Text == requiredInputTextBoxText,
                        "Incorrect mapping when passing value on textbox which is required, Expected:'" + requiredInputTextBoxText + "', Getting:" + requiredInputTextBoxAfterFormSubmit.Text + "."));
                    // Both textboxes are expected to hold textBoxText1, the last value typed into
                    // the pair before submit.
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(firstTextBoxWithSameDataNameFormSubmit.Text == textBoxText1,
                        "Incorrect mapping when two textboxes have same data name, Expected: '" + textBoxText1 + "', Getting: " + firstTextBoxWithSameDataNameFormSubmit.Text + "."));
                    exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(secondTextBoxWithSameDataNameFormSubmit.Text == textBoxText1,
                        "Incorrect mapping when two textboxes have same data name, Expected: '" + textBoxText1 + "', Getting: " + secondTextBoxWithSameDataNameFormSubmit.Text + "."));
                    // Called once after all the Execute calls, so that the mapping checks are
                    // settled together before the back button is clicked.
                    exceptionHolder.Assert();

                    //Act
                    backToFormButton.Click();
                    // Waits for the spinner after going back, so that the label lookup targets the
                    // new form.
                    runFlowPage.WaitUntilSpinnerGone();
                    // This label id is checked only for being loaded, as evidence that the form
                    // shown after going back has rendered.
                    var finalLabel = runFlowPage.GetComponentByID<SilverLabel>("d69c96f9-70c9-4a71-a35d-ee22587e42f3");

                    //Assert
                    FrameworkUnitTestAssertion.Assert(finalLabel.IsLoaded, "Fail: first form is not displayed after clicking on the end step, also label is not loaded on first form.");

                    //Cleanup
                    unitTestFolderHomePage.TopBar.NavigationBar.ClickOnPage("List");
                    // Returning to "List" leaves the run flow page, so a fresh HomePage without
                    // the folder id is built for the report viewer lookup.
                    unitTestFolderHomePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var homePage = new HomePage(driver);
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>(reportViewerComponentID);
                    // The grid view is selected before IsRowPresent is called, which looks for the
                    // row by the entry's name and waits up to 10.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(flowPageDataName, 10), "Fail:'" + flowPageDataName + "' flow page data is not displayed on list page of 'Unit Tests' folder.");

                    // Act
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity(flowPageDataName);

                    // Assert
                    contextmenu = new ContextMenu(driver);
                    // The context menu is wrapped again after the right click, since the earlier
                    // instance belonged to the menu opened from the actions bar.
                    FrameworkUnitTestAssertion.Assert(contextmenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on flow page data");
                    FrameworkUnitTestAssertion.Assert(contextmenu.HasActionPresent("Edit Page Data", 5), "Fail: 'Edit Page Data' Action is not displayed after right clicking on flow page data");

                    //Act
                    contextmenu.ClickOnAction("Edit Page Data");
                    // Waits up to 10 for the portal spinner after "Edit Page Data" is clicked,
                    // before the edit dialog is wrapped by its title.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    var editExistingFlowDialog = new PropertyGridDialog(homePage, "Edit Flow Page Data", true, true);
                    editExistingFlowDialog.IsColumnPropertyEditorDialog = true;
                    // The same editor variable is reused and now points to the edit dialog's "Page
                    // Name" editor.
                    pageNameEditor = editExistingFlowDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Page Name");
                    // Assigning the new name here, before it is typed, means the finally cleanup
                    // already targets the edited name even if the submit below fails.
                    flowPageDataName = "EditedFlowAsPage";
                    // The field is cleared first so the new name replaces the old one instead of
                    // being added to it.
                    pageNameEditor.Clear();
                    pageNameEditor.Text = flowPageDataName;
                    var flowToRunEditorForEditData = editExistingFlowDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Flow To Run");
                    // Switching to a different flow lets the later date time picker check show
                    // which flow the edited entry runs.
                    flowToRunEditorForEditData.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "Textbox Control Flow");
                    editExistingFlowDialog.SubmitValueOnPropertyGrid();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(editExistingFlowDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Flow (Form) Page' property grid dialog does not get closed after clicking on 'OK' button");
                    // The first check reuses the add dialog's failure message, while the
                    // breadcrumb check looks for the updated name.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(flowPageDataName), "Fail: After editing flow page data, updated page name is not displayed on breadcrumb.");

                    //Act
                    homePage.TopBar.NavigationBar.ClickOnPage(flowPageDataName);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // A new RunFlowPage is built because the edited entry runs another flow, and
                    // it must only be created after the spinner wait.
                    runFlowPage = new RunFlowPage(driver);
                    // This component id belongs to the form of the newly picked flow, so it
                    // loading shows that the edit took effect.
                    var dateTimePicker = runFlowPage.GetComponentByID<SilverDateTimePicker>("88faa76c-8d13-47b6-b30e-323f3c6a34c4");

                    //Assert
                    FrameworkUnitTestAssertion.Assert(dateTimePicker.IsLoaded, "Fail: DateTimePicker is not loaded on the form when running it via flow page data.");

                    //Cleanup
                    homePage.TopBar.NavigationBar.ClickOnPage("List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The page object is rebuilt after returning to "List", and the report viewer
                    // is looked up again on it.
                    homePage = new HomePage(driver);
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>(reportViewerComponentID);
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Grid mode is set again on the new report viewer object before the edited
                    // name is searched with a wait of 10.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(flowPageDataName, 10), "Fail:'" + flowPageDataName + "' edited flow page data is not displayed on list page of 'Unit Tests' folder.");

                    // Act
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity(flowPageDataName);

                    // Assert
                    contextmenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextmenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on flow page data");
                    // The delete action only appears in the context menu opened by right clicking
                    // the entry's row.
                    FrameworkUnitTestAssertion.Assert(contextmenu.HasActionPresent("Delete Flow Page Data", 5), "Fail: 'Delete Flow Page Data' Action is not displayed after right clicking on flow page data");

                    //Act
                    contextmenu.ClickOnAction("Delete Flow Page Data");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The confirmation dialog is found by its "Confirm Delete" title and accepted
                    // with Yes.
                    var deleteRecordDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                    deleteRecordDialog.ClickYes();
                    // Waits on the report viewer's spinner so that the grid has refreshed before
                    // the row is checked for absence.
                    reportViewer.WaitUntilSpinnerGone();

                    //Assert
                    FrameworkUnitTestAssertion.Assert(!reportViewer.ReportViewer.GridView.IsRowPresent(flowPageDataName, 10), "Fail:'" + flowPageDataName + "' flow page data is not deleted from list page of 'Unit Tests' folder.");
                    // Besides the grid row, the breadcrumb must no longer list the name, after
                    // which the finally block only removes any record still matching that name.
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsPagePresent(flowPageDataName), "Fail: After deleting flow page data, page name is not still displayed on breadcrumb.");
                }
                finally
                {
                    //Cleanup
                    var flowPageData = new ORM<FlowPageData>();
                    // Deletes FlowPageData records whose entity_name equals the last assigned
                    // name. This runs whether the test passed or failed, and it has nothing to
                    // remove after a successful UI delete.
                    flowPageData.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, flowPageDataName));
                }
            });
        }
    }
}
