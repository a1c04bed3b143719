/*
 * Runs browser-driven checks that values entered in a flow's input dialog reach the form the flow
 * opens. Each test loads the same folder's "List" page and switches the report viewer to grid
 * view. It then starts a flow from a grid row, fills a property grid reached through a popup
 * editor, runs the flow, and compares the resulting form's controls, found by component ID, with
 * the values typed in. The first test covers a flat structure with bool, date-time, integer,
 * decimal and string fields. The second covers a nested structure whose child array item is added
 * and then re-opened through stacked dialogs. Each dialog page model is created right after the UI
 * step that opens it.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium.Remote;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    [FrameworkUnitTestCategory("Form Controls","Flow Input Data Mapping")]
    [TestFixture]
    public class FlowInputDataTest : BaseUnitTest
    {
        /// <summary>
        /// Folder shared by both tests; each opens its "List" page and the same report viewer
        /// component on it.
        /// </summary>
        private const string FLOWINPUTDATA_FOLDERID = "1fca010b-022c-11ea-9ca2-902b34b3f4ae";
        
        [Test]
        public void FlowInputDataMappingTest()
        {
            // The whole scenario runs inside the lambda, which receives the browser driver from
            // the runner.
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FLOWINPUTDATA_FOLDERID, "List");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is required because the row action below is run through the grid view.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Waiting for the spinner after the mode switch lets the row lookup run against
                // the refreshed grid.
                reportViewerPart.WaitUntilSpinnerGone();
                string actionName = "FlowInputDataUsingCustomDataStructure";
                // Finds the row identified by actionName and runs its "Run Flow" action, which
                // opens the flow input dialog asserted next.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(actionName, "Run Flow");
                FlowInputDialog flowInputDialog = new FlowInputDialog(homePage);
                FrameworkUnitTestAssertion.Assert(flowInputDialog.IsDialogDisplayed(),"Fail: 'Form Input Data' dialog is not displayed after clicking on the 'Run Flow' action.");

                // The data path selects the CustomStructure property under Input Data; PickValue
                // opens the structure's edit dialog.
                GridPopupEditor gridPopupEditor = flowInputDialog.PropertyGrid.GetEditorByDataPath<GridPopupEditor>("[Input Data,CustomStructure]");
                gridPopupEditor.PickValue();
                homePage.WaitForPortalSpinner();
                // The page model is told this "Edit" dialog has no Add or Cancel buttons and is a
                // column property editor dialog, so it matches the dialog the popup opens.
                PropertyGridDialog editDialog = new PropertyGridDialog(homePage, "Edit",hideAddAndCancelButton:true);
                editDialog.IsColumnPropertyEditorDialog = true;
                FrameworkUnitTestAssertion.Assert(editDialog.IsDialogDisplayed(),"Fail: 'Edit' dialog is not displayed after clicking on the edit icon present on the group pop-up editor.");

                BoolEditor isWorkingBoolEditor = editDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("[Data,ISWORKING]");
                FrameworkUnitTestAssertion.Assert(isWorkingBoolEditor.IsLoaded(),"Fail: Boolean editor as 'Is Working' is not loaded on the Edit dialog.");
                isWorkingBoolEditor.Value = true;

                // Unlike the other fields, this editor is found by its label rather than by a data
                // path.
                DateAndTimeEditor currentDateEditor = editDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("CURRENTDATE");
                FrameworkUnitTestAssertion.Assert(currentDateEditor.IsLoaded(),"Fail: DateTime editor as 'Current Date' is not loaded on the Edit dialog.");
                // Kept in a variable because the same value is checked against the form's date
                // picker at the end.
                var expectedDateTime=new DateTime(2018, 4, 25, 20, 20, 20);
                currentDateEditor.SelectDateTimeFromCalendar(expectedDateTime, true);


                DigitsEditor ageEditor = editDialog.PropertyGrid.GetEditorByDataPath<DigitsEditor>("[Data,AGE]");
                FrameworkUnitTestAssertion.Assert(ageEditor.IsLoaded(),"Fail: Digits editor as 'Age' is not loaded on the Edit dialog.");
                ageEditor.ValueAsInt = 30;

                DigitsEditor experienceEditor = editDialog.PropertyGrid.GetEditorByDataPath<DigitsEditor>("[Data,EXPERIENCE]");
                FrameworkUnitTestAssertion.Assert(experienceEditor.IsLoaded(), "Fail: Digits editor as 'Experience' is not loaded on the Edit dialog.");
                // The cast turns the double literal into a decimal; the final check uses the same
                // cast, so both sides compare the same decimal value.
                experienceEditor.ValueAsDecimal=(decimal) 4.4;

                StringEditor nameEditor = editDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("[Data,NAME]");
                FrameworkUnitTestAssertion.Assert(nameEditor.IsLoaded(), "Fail: String editor as 'Name' is not loaded on the Edit dialog.");
                nameEditor.Text = "Bob";
                // MatchTextWithWait polls until the editor shows "Bob"; the failure message
                // reports whatever text is present.
                FrameworkUnitTestAssertion.Assert(nameEditor.MatchTextWithWait("Bob"), "Fail: Not getting entered value inside name string editor, expected 'Bob' but getting "+nameEditor.Text);

                // Submitting commits the edited structure back to the flow input dialog; the
                // dialog must be closed before Run is clicked.
                editDialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(editDialog.IsDialogClosed(),"Fail: After clicking on OK button Edit dialog does not get closed");

                // Run starts the flow with the mapped input; the spinner wait lets the form dialog
                // open before it is looked up.
                flowInputDialog.Run();
                homePage.WaitUntilSpinnerGone();

                FormDialog formDialog=new FormDialog(homePage);
                // Controls are located by fixed component IDs, which must match the form the flow
                // opens.
                SilverTextBox nameText = formDialog.GetComponentByID<SilverTextBox>("5c7ff321-db7d-4c42-ad0d-54c6ef3153c1");
                SilverNumberBox age = formDialog.GetComponentByID<SilverNumberBox>("bf7c27be-0367-43fc-a217-e8cc13d17b61");
                SilverNumberBox experience = formDialog.GetComponentByID<SilverNumberBox>("8da86d45-58b0-415a-aa8f-89b5bb4f48d3");
                SilverCheckBox isWorking = formDialog.GetComponentByID<SilverCheckBox>("e62a988f-5f17-4c99-8ff7-85e306d615e1");
                SilverDateTimePicker currentDate = formDialog.GetComponentByID<SilverDateTimePicker>("609b464d-3a47-4771-8da6-70a513ff3b34");
                SilverButton okButton = formDialog.GetComponentByID<SilverButton>("038446be-a8e7-46c0-9168-daf596a1ef53");

                // Load checks come first, so a missing control fails with its own message rather
                // than as a value mismatch.
                FrameworkUnitTestAssertion.Assert(nameText.IsLoaded, "Fail: Name text box is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(age.IsLoaded, "Fail: Age number box is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(experience.IsLoaded,"Fail: Experience number box is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(isWorking.IsLoaded, "Fail: Is Working check box is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(currentDate.IsLoaded, "Fail: Date time picker control is not loaded on form.");

                // These value checks read each control once, without waiting.
                FrameworkUnitTestAssertion.Assert(nameText.Text == "Bob", "Name text box value does not match. Expected:'Bob', Getting: '" + nameText.Text+ "'.");
                FrameworkUnitTestAssertion.Assert(age.ValueAsInt == 30, "Age number box value does not match. Expected: 30, Getting: '" + age.Text + "'");
                FrameworkUnitTestAssertion.Assert(experience.ValueAsDecimal == (decimal) 4.4, "Experience number box value does not match. Expected:'4.4', Getting: '"+ experience.Text + "'");
                FrameworkUnitTestAssertion.Assert(isWorking.Value == true, $"Is Working check box value does not match. Expected value: 'true', Getting: '{isWorking.Value}.'");
                // HasDateTimeValue compares the picker with the same expectedDateTime that was
                // picked in the calendar.
                FrameworkUnitTestAssertion.Assert(currentDate.DateControl.HasDateTimeValue(expectedDateTime), "Date Time picker value does not match. expected:'"+expectedDateTime+"' Getting:'" + currentDate.DateControl.Value + "'");
            });
        }

        /// <summary>
        /// Verifies that a nested structure, with parent fields and a child array, is mapped from
        /// the flow input dialog to labels on the resulting form.
        /// </summary>
        [Test]
        public void FlowWithNestedDataStructureAsInput()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, FLOWINPUTDATA_FOLDERID, "List");
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // This test asserts that the grid view loaded instead of only waiting for the
                // spinner.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Fail: Report viewer is no loaded with grid view.");

                string actionName = "FlowWithNestedDataStructureAsInput";
                // A right-click on the row identified by actionName opens the action menu; the
                // menu is then checked for visibility with a wait of 5.
                reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(actionName);
                ContextMenu contextMenu=new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after context clicking on row containing text as '"+actionName+"'.");

                // Hovering opens the "Run [Advanced]" submenu, which makes "Run Flow In Dialog"
                // clickable.
                contextMenu.HoverOnAction("Run [Advanced]");
                contextMenu.ClickOnSubAction("Run Flow In Dialog");
                FlowInputDialog flowInputDialog = new FlowInputDialog(homePage);
                
                GridPopupEditor gridPopupEditor = flowInputDialog.PropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Input");
                gridPopupEditor.PickValue();
                homePage.WaitForPortalSpinner();
                // The first-level edit dialog is created with no title or button options, unlike
                // the flat test.
                PropertyGridDialog firstLevelEditDialog=new PropertyGridDialog(homePage);

                StringEditor nameEditor = firstLevelEditDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "Test";
                DigitsEditor parentAge = firstLevelEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("ParentAge");
                parentAge.ValueAsInt = 60;
                StringEditor parentName = firstLevelEditDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("ParentName");
                parentName.Text = "Parent";
                LinkArrayEditor childEditorField= firstLevelEditDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("ChildData");

                // Add opens a second dialog on top of the first; it is modelled with the
                // first-level dialog as its parent and the title "Add ChildData".
                childEditorField.Add();
                PropertyGridDialog secondLevelAddItemDialog=new PropertyGridDialog(firstLevelEditDialog,"Add ChildData");
                DigitsEditor childAge = secondLevelAddItemDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("ChildAge");
                childAge.ValueAsInt = 30;
                StringEditor childName = secondLevelAddItemDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("ChildName");
                childName.Text = "Child";
                secondLevelAddItemDialog.SubmitValueOnPropertyGrid();
                // After the child dialog is submitted, the wait is on the first-level dialog, so
                // the link editor's list is refreshed before it is checked.
                firstLevelEditDialog.WaitUntilSpinnerGone();

                // The expected entry is how the link editor displays the child's name and age,
                // here "Child" and 30.
                childEditorField.AssertItems(new []{"Child Data_ Data :Child, 30"},"Fail: Added data is not displayed on the 'ChildData' link editor.");
                // Edit(0) re-opens the single added item; childAge and childName are then re-bound
                // to editors in the new "Edit ChildData" dialog.
                childEditorField.Edit(0);
                PropertyGridDialog secondLevelEditItemDialog=new PropertyGridDialog(firstLevelEditDialog,"Edit ChildData");
                childAge = secondLevelEditItemDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("ChildAge");
                FrameworkUnitTestAssertion.Assert(childAge.MatchTextWithWait("30"),"Fail: Not getting expected value after editing the added data, expected '30' but getting "+childAge.Text);
                childName = secondLevelEditItemDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("ChildName");
                FrameworkUnitTestAssertion.Assert(childName.MatchTextWithWait("Child"), "Fail: Not getting expected value after editing the added data, expected 'Child' but getting " + childName.Text);
                // The item is submitted unchanged, so the list must still show the same single
                // entry.
                secondLevelEditItemDialog.SubmitValueOnPropertyGrid();

                firstLevelEditDialog.WaitUntilSpinnerGone();
                childEditorField.AssertItems(new []{"Child Data_ Data :Child, 30"},"Fail: Added data is not displayed on the 'ChildData' link editor after editing and saving it.");

                // Submitting the first-level dialog commits the whole nested value, child array
                // included, to the flow input dialog before the flow is run.
                firstLevelEditDialog.SubmitValueOnPropertyGrid();
                flowInputDialog.WaitUntilSpinnerGone();
                flowInputDialog.Run();
                homePage.WaitUntilSpinnerGone();

                FormDialog formDialog=new FormDialog(homePage);
                SilverLabel childAgeFormValue= formDialog.GetComponentByID<SilverLabel>("6ad5f875-1a2b-4d5e-86df-b605fb33a717");
                SilverLabel childNameFormValue= formDialog.GetComponentByID<SilverLabel>("f003fc63-bed3-48bd-b491-c0a95044a707");
                SilverLabel parentAgeFormValue= formDialog.GetComponentByID<SilverLabel>("09e82cbe-ab1e-440c-8d21-1d585e1794be");
                SilverLabel parentNameFormValue= formDialog.GetComponentByID<SilverLabel>("999d864f-3047-49a7-b58c-4c60342227b3");
                
                // AssertUntilTextMatch retries until each label shows the value entered for its
                // field.
                childAgeFormValue.AssertUntilTextMatch("30","Fail: 'ChildAge' value is not mapped to the form.");
                childNameFormValue.AssertUntilTextMatch("Child","Fail: 'ChildName' value is not mapped to the form.");
                parentAgeFormValue.AssertUntilTextMatch("60","Fail: 'ParentAge' value is not mapped to the form.");
                parentNameFormValue.AssertUntilTextMatch("Parent","Fail: 'ParentName' value is not mapped to the form.");
            });
        }
        
    }
}
