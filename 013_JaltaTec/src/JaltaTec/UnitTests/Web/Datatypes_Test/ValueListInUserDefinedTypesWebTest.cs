/*
 * Drives the web designer through a browser to check value lists, an enum data type, end to end.
 * The first test creates a value list with two values through nested property-grid dialogs. It
 * confirms the list appears in the data structure grid, then edits it down to one renamed value
 * and reopens it to confirm the change was saved. Whatever happens, it deletes the structure
 * through the service layer afterwards. The second test opens a running flow and checks that a
 * value-list list box, and a second one filled after a button raises an event, each show four
 * expected items.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common;
using TorveNor.ServiceLayer.Utilities;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor;

namespace JaltaTec.UnitTests.Web.Datatypes_Test
{
    /// <summary>
    /// Both tests run in a real browser session supplied to the lambda, and every check goes
    /// through FrameworkUnitTestAssertion rather than NUnit's Assert.
    /// </summary>
    [FrameworkUnitTestCategory("Data Types And Integration")]
    [TestFixture]
    public class ValueListInUserDefinedTypesWebTest : BaseUnitTest
    {
        [Test]
        public void ValueListTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "e60f1728-2b52-11e8-9c23-902b34cd2d01", "List");
                // The portal spinner must finish before the actions bar is built, or the action
                // lookup can run against a page that is still loading.
                homePage.WaitForPortalSpinner();
                PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
                var createEntityDialog = homePage.GetCreateEntityDialog("Create DataTypes/Integration");
                // Picking the template opens the property grid dialog that the next step finds by
                // its title.
                createEntityDialog.SelectTemplate("Value List");
                homePage.WaitUntilSpinnerGone();

                //Assert the validations for the required fields.
                var addValueListOnPropertyGrid = new PageModels.Dialogs.PropertyGridDialog(homePage, "Add Value List [Enum]");
                // The button check confirms that the dialog found by title is really the create
                // dialog.
                FrameworkUnitTestAssertion.Assert(addValueListOnPropertyGrid.HasButtonWithText("CREATE VALUE LIST"), "Fail: On 'Add Value List [Enum]' property grid dialog not getting button with text as 'CREATE VALUE LIST'.");
                // The generated name is the only key the finally block has for deleting the
                // structure, so it is captured before anything is saved.
                String valueListName = CommonDataStructure.GetNewDataStructureName();
                var typeNameEditor = addValueListOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Type Name");
                // The required-field message must be present before any text is typed, proving
                // empty input is rejected.
                FrameworkUnitTestAssertion.Assert(typeNameEditor.Validation.HasValidationWithMessage("Type Name is required"), "Fail: Validation is not shown on the 'Type Name' string editor when it does not have any value.");
                typeNameEditor.Text = valueListName;
                // Waiting for the message to clear confirms the name was accepted before the
                // Values editor is inspected.
                typeNameEditor.Validation.WaitUntilAllValidationsGone();
                var valueLinkArrayEditor = addValueListOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Values");
                FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.Validation.HasValidationWithMessage("Must have at least one list value"), "Fail: Validation is not shown on the 'Values' link array editor when it does not have any value.");

                // Add opens a nested dialog, and the outer create dialog stays open underneath, so
                // its editor reference stays usable after the nested dialog closes.
                valueLinkArrayEditor.Add();

                var addValueOnPropertyGrid = new PageModels.Dialogs.PropertyGridDialog(homePage, "Add Values");
                FrameworkUnitTestAssertion.Assert(addValueOnPropertyGrid.IsDialogDisplayed(), "Fail: Add Values dialog is not displayed when clicked on the Add button");
                var valueEditor = addValueOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Value");
                // Only the presence of some validation is checked here, not its wording.
                FrameworkUnitTestAssertion.Assert(valueEditor.Validation.HasValidations(), "Fail: Validation is not shown on the value string editor for the empty value.");
                valueEditor.Text = "FirstName";
                valueEditor.Validation.WaitUntilAllValidationsGone();
                // Submitting the nested dialog closes it and adds the entry to the outer Values
                // editor.
                addValueOnPropertyGrid.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(addValueOnPropertyGrid.IsDialogClosed(), "Fail: Add Values dialog is not closed when clicked on the OK button");

                // The count is waited for, not read once, because the item appears asynchronously;
                // the message's GetItemCount runs after the wait returns, so it reports the final
                // count.
                FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.MatchItemCountWithWait(1), $"Fail: Value does not added. Expected count is '1' and actual is '{valueLinkArrayEditor.GetItemCount()}'.");
                // Entries are displayed as "Value [ Value ]", so "FirstName" shows as "FirstName [
                // FirstName ]".
                valueLinkArrayEditor.AssertItemAdded("FirstName [ FirstName ]", "Added value is not displayed.");

                valueLinkArrayEditor.Add();

                // A fresh dialog model is built because the previous Add Values dialog has closed.
                addValueOnPropertyGrid = new PageModels.Dialogs.PropertyGridDialog(homePage, "Add Values");
                FrameworkUnitTestAssertion.Assert(addValueOnPropertyGrid.IsDialogDisplayed(), "Fail: Add Values dialog is not displayed when clicked on the Add button");
                valueEditor = addValueOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Value");
                FrameworkUnitTestAssertion.Assert(valueEditor.Validation.HasValidations(), "Fail: Validation is not shown on the value string editor for the empty value.");
                valueEditor.Text = "LastName";
                valueEditor.Validation.WaitUntilAllValidationsGone();
                addValueOnPropertyGrid.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(addValueOnPropertyGrid.IsDialogClosed(), "Fail: Add Values dialog is not closed when clicked on the OK button");

                FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.MatchItemCountWithWait(2), $"Fail: Value does not added. Expected count is '2' and actual is '{valueLinkArrayEditor.GetItemCount()}'.");
                valueLinkArrayEditor.AssertItems(new[] { "FirstName [ FirstName ]" , "LastName [ LastName ]" }, "Fail: Not getting expected values on the 'Values' link array editor.");

                try
                {
                    // The try begins at the submit that saves the value list, so the finally
                    // cleanup covers every step from here on.
                    addValueListOnPropertyGrid.SubmitValueOnPropertyGrid();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(addValueListOnPropertyGrid.IsDialogClosed(), "Fail: 'Add Value List [Enum]' dialog is not closed when clicked on the 'CREATE VALUE LIST' button");
                    NotificationBox notificationBox = new NotificationBox(homePage);
                    notificationBox.CheckAndCloseNotification();
                    homePage.WaitUntilSpinnerGone();
                    var reportViewerDataStructure = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Rows are searched through GridView, so the viewer is switched to grid mode
                    // first.
                    reportViewerDataStructure.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Grid rows show the name followed by its namespace in brackets, the same
                    // namespace the finally block deletes from.
                    var fullDataStructureName = valueListName + " [UnitTests.UITesting.DataStructure]";
                    FrameworkUnitTestAssertion.Assert(reportViewerDataStructure.ReportViewer.GridView.IsRowPresent(fullDataStructureName), "Fail: Created entity data structure is not present on 'Data Structure' designer folder.");

                    // The row action opens the saved list in a dialog with a different title and a
                    // SAVE button.
                    reportViewerDataStructure.ReportViewer.GridView.ExecuteActionForRow(fullDataStructureName, "Edit Value List");
                    var editValueListOnPropertyGrid = new PageModels.Dialogs.PropertyGridDialog(homePage, "Edit Enum Data Type");
                    FrameworkUnitTestAssertion.Assert(editValueListOnPropertyGrid.HasButtonWithText("SAVE"), "Fail: On 'Edit Enum Data Type' dialog not getting button with text as 'SAVE'.");
                    // The editor is rebound to the edit dialog; the old reference belonged to the
                    // closed create dialog.
                    valueLinkArrayEditor = editValueListOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Values");
                    FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.MatchItemCountWithWait(2), $"Fail: Added value count on the 'Values' link array editor does not match on 'Edit Enum Data Type' dialog. Expected count is '2' and actual is '{valueLinkArrayEditor.GetItemCount()}'.");
                    valueLinkArrayEditor.AssertItems(new[] { "FirstName [ FirstName ]", "LastName [ LastName ]" }, "Fail: Not getting expected values on the 'Values' link array editor on the 'Edit Enum Data Type' dialog.");
                    // Removing index 1 drops the second entry: [FirstName, LastName] becomes
                    // [FirstName].
                    valueLinkArrayEditor.Remove(1);
                    FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.MatchItemCountWithWait(1), $"Fail: Added value count on the 'Values' link array editor does not match after removing one value. Expected count is '1' and actual is '{valueLinkArrayEditor.GetItemCount()}'.");
                    // After the removal, index 0 is FirstName, which is edited into FullName.
                    valueLinkArrayEditor.Edit(0);
                    var editValueOnPropertyGrid = new PageModels.Dialogs.PropertyGridDialog(homePage, "Edit Values");
                    FrameworkUnitTestAssertion.Assert(editValueOnPropertyGrid.IsDialogDisplayed(), "Fail: Edit Values dialog is not displayed when clicked on the edit icon");
                    valueEditor = editValueOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Value");
                    // Clearing first both empties the field for the new text and lets the
                    // empty-value validation be checked on edit.
                    valueEditor.Clear();
                    FrameworkUnitTestAssertion.Assert(valueEditor.Validation.HasValidations(), "Fail: Validation is not shown on the value string editor for the empty value.");
                    valueEditor.Text = "FullName";
                    valueEditor.Validation.WaitUntilAllValidationsGone();
                    editValueOnPropertyGrid.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editValueOnPropertyGrid.IsDialogClosed(), "Fail: Edit Values dialog is not closed when clicked on the OK button");


                    FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.MatchItemCountWithWait(1), $"Fail: Value count does not match. Expected count is '1' and actual is '{valueLinkArrayEditor.GetItemCount()}'.");
                    // At this point only the open dialog has changed; nothing is saved until SAVE
                    // below.
                    valueLinkArrayEditor.AssertItemAdded("FullName [ FullName ]", "Edited value is not displayed.");

                    editValueListOnPropertyGrid.SubmitValueOnPropertyGrid();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(editValueListOnPropertyGrid.IsDialogClosed(), "Fail: 'Edit Enum Data Type' dialog is not closed when clicked on the 'SAVE' button");
                    homePage.WaitUntilSpinnerGone();
                    // After saving, the report viewer is looked up again and set back to grid mode
                    // before its rows are searched.
                    reportViewerDataStructure = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerDataStructure.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerDataStructure.ReportViewer.GridView.IsRowPresent(valueListName), "Fail: Created entity data structure is not present on 'Data Structure' designer folder.");
                    reportViewerDataStructure.WaitUntilSpinnerGone();
                    // Reopening the list checks that the single FullName entry was actually
                    // stored, not just shown in the dialog.
                    reportViewerDataStructure.ReportViewer.GridView.ExecuteActionForRow(fullDataStructureName, "Edit Value List");

                    editValueListOnPropertyGrid = new PageModels.Dialogs.PropertyGridDialog(homePage, "Edit Enum Data Type");
                    FrameworkUnitTestAssertion.Assert(editValueListOnPropertyGrid.HasButtonWithText("SAVE"), "Fail: On 'Edit Enum Data Type' dialog not getting button with text as 'SAVE'.");
                    valueLinkArrayEditor = editValueListOnPropertyGrid.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Values");
                    FrameworkUnitTestAssertion.Assert(valueLinkArrayEditor.MatchItemCountWithWait(1), $"Fail: Added value count on the 'Values' link array editor does not match on 'Edit Enum Data Type' dialog. Expected count is '1' and actual is '{valueLinkArrayEditor.GetItemCount()}'.");
                    valueLinkArrayEditor.AssertItems(new[] { "FullName [ FullName ]" }, "Fail: Not getting expected values on the 'Values' link array editor on the 'Edit Enum Data Type' dialog.");
                    // The dialog is closed with SAVE and no changes, so the test leaves no dialog
                    // open.
                    editValueListOnPropertyGrid.SubmitValueOnPropertyGrid();
                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(editValueListOnPropertyGrid.IsDialogClosed(), "Fail: 'Edit Enum Data Type' dialog is not closed when clicked on the 'SAVE' button");
                }
                finally
                {
                    // Cleanup goes straight to the data structure service for the current user
                    // instead of the UI, so it still runs when a browser step has failed.
                    var user = UserContextHolder.GetCurrent();
                    // The existence check skips removal when the test failed before the structure
                    // was saved.
                    if (TorveNor.Design.DataStructure.DataStructureService.Instance.GetDataStructureByNamespaceAndName(user, "UnitTests.UITesting.DataStructure", valueListName) != null)
                        TorveNor.Design.DataStructure.DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(user, "UnitTests.UITesting.DataStructure", valueListName);
                }
            });
        }

        [Test]
        public void TestValueListOnFormControls()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                // The waits and element lookups below all share this one wait object.
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));// Driver.. and the maximum amount of time to wait for the condition.

                // The flow page is opened by a fixed id, and its form must render before any
                // control is checked.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f121cc19-3581-11e7-9be8-902b34b41aa4");
                var anyFormElement = waitableDriver.GetElementByCssSelector("div.form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(anyFormElement, "Fail: Unable to find Form");

                // list box element
                this.AssertElement(waitableDriver, "#ba7488cb-37ab-4ce7-b7c1-e47db374e0b1 div.SilverLinkList:visible", "Fail: List box not found or visible on form.");

                // The selectors use jQuery's :visible and :contains filters, so only displayed
                // items are counted.
                this.AssertListBoxLength(waitableDriver, driver, "#ba7488cb-37ab-4ce7-b7c1-e47db374e0b1 div.SilverLinkList ul li:visible", "List box");

                // High and Low value
                this.AssertElement(waitableDriver, "#ba7488cb-37ab-4ce7-b7c1-e47db374e0b1 div.SilverLinkList ul li:contains('High'):visible", "Fail: High value not found or visible on list box.");

                // jQuery's :contains matches substrings, so any visible item whose text includes
                // "Low" passes.
                this.AssertElement(waitableDriver, "#ba7488cb-37ab-4ce7-b7c1-e47db374e0b1 div.SilverLinkList ul li:contains('Low'):visible", "Fail: Low value not found or visible on list box.");

                // Raise event button to trigger the data flow.
                var button = this.AssertElement(waitableDriver, "#d8d21208-4928-4dba-839d-4d405297e4cf button:visible", "Fail: Raise event button not found or visible on form.");
                // Clicking raises the event that runs the data flow, which fills the second list
                // box; that list is then polled until it has four items.
                button.Click();

                // list box element
                this.AssertListBoxLength(waitableDriver, driver, "#99818eb5-3ac9-46bd-bf3b-5dc32e91844b div.SilverLinkList ul li:visible", "Data Flow List box");

                // Urgent and Medium value
                this.AssertElement(waitableDriver, "#99818eb5-3ac9-46bd-bf3b-5dc32e91844b div.SilverLinkList ul li:contains('Urgent'):visible", "Fail: Urgent value not found or visible on data flow list box.");

                // Medium is the last expected value from the data flow result.
                this.AssertElement(waitableDriver, "#99818eb5-3ac9-46bd-bf3b-5dc32e91844b div.SilverLinkList ul li:contains('Medium'):visible", "Fail: Medium value not found or visible on data flow list box.");

            }, userName: "admin@company.example", password: "admin");
        }

        /// <summary>
        /// Asserts the list box on the form.
        /// </summary>
        /// <param name="waitableDriver">The waitable driver.</param>
        /// <param name="driver">The driver.</param>
        private void AssertListBoxLength(WebDriverWait waitableDriver, RemoteWebDriver driver, string cssSelector, string controlName)
        {
            // Polls until exactly four elements match the selector; the fixed count of 4 applies
            // to every list box passed in.
            Object availableUsersLength = waitableDriver.UntilWithoutTimeout(d =>
            {
                // The condition's driver is only checked for script support; the script itself
                // runs through the driver passed in.
                IJavaScriptExecutor executor = d as IJavaScriptExecutor;
                if (executor != null)
                {
                    // The script relies on jQuery's $ on the page and returns how many elements
                    // match.
                    Object obj = driver.ExecuteScript($@"return $('{cssSelector}').length");

                    // Selenium returns script numbers as 64-bit integers, so Convert.ToInt32 is
                    // used for the comparison.
                    if (Convert.ToInt32(obj) == 4)
                    {
                        return obj;
                    }
                    else
                    {
                        // Returning null tells the wait that the condition is not met yet, so it
                        // polls again.
                        return null;
                    }
                }
                else
                    return null;
            });

            // If the wait ends with null, Convert.ToInt32(null) gives 0, so the assertion fails
            // and reports a null actual value against an expected 4.
            FrameworkUnitTestAssertion.Assert(Convert.ToInt32(availableUsersLength).Equals(4), "Fail: {0} items length doesn't matched. Actual value {1} and Expected value {2}", controlName, availableUsersLength, 4);
        }

        /// <summary>
        /// Asserts the element.
        /// </summary>
        /// <param name="waitableDriver">The waitable driver.</param>
        /// <param name="cssSelector">The CSS selector.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns></returns>
        private IWebElement AssertElement(WebDriverWait waitableDriver, string cssSelector, string errorMessage)
        {
            // The lookup waits on the shared wait object until the element is found.
            var element = waitableDriver.GetElementByCssSelector(cssSelector);
            FrameworkUnitTestAssertion.AssertNotNull(element, errorMessage);
            // The element is returned so callers can act on it, as the test does when it clicks
            // the raise-event button.
            return element;
        }
    }
}
