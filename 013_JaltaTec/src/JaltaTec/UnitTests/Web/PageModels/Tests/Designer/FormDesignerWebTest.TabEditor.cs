/*
 * Runs one NUnit browser test, inside WebTestRunner, of how a flow's form moves keyboard focus
 * between its controls and how the form designer's tab editor changes that order. It first runs
 * the flow and checks the focus sequence by tabbing out of each control in turn, then backs up the
 * stored form. Each later round reopens the designer, changes tab settings (deselecting, explicit
 * indexes, the Respect Tabbing property, a rename, select/deselect all, dropping new controls),
 * saves, reruns the flow and checks the new sequence. Each round starts from the form as the
 * previous round saved it, so reordering rounds changes what later rounds must expect. The
 * captured backup is restored in a finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Utilities;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using static JaltaTec.UnitTests.Web.PageModels.Designer.Helper.CodeEditorExtentions;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest : BaseUnitTest
    {

        /// <summary>
        /// Walks the same six runtime controls through several designer edit and rerun rounds; any
        /// failed assertion throws, which ends the lambda and sends control to the finally block
        /// that restores the form.
        /// </summary>
        [Test]
        public void TabEditorTest()
        {
            // Identifiers of the flow that is run at runtime and of the form it shows; the form is
            // both edited in the designer and backed up and restored by this id.
            const string flowId = "b7bc2705-a713-11ea-aa2e-408d5c973c5c";
            const string formId = "ca3c37c8-a713-11ea-aa2e-408d5c973c5c";
            var folderId = FORM_DESIGNER_FOLDER_ID;

            // Declared outside the lambda so the finally block inside it can tell whether a backup
            // was actually taken; it stays null if the test fails before the backup call returns,
            // and then nothing is restored.
            ElementRegistration? formbackup = null;
            WebTestRunner.RunTest(
               driver =>
                {
                    // The first run sees the form as stored before this test edits it, because the
                    // backup and the first designer edit come only after these checks.
                    var page = new RunFlowPage(driver, flowId);
                    page.WaitForPortalSpinner();

                    // Each control is looked up by its component id on this page instance; every
                    // later rerun looks all six up again on the new page.
                    var textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                    var dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                    var checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                    var combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                    var button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                    var textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                    // Expected starting sequence before any edit: check box, date-time picker,
                    // button, combo box, textbox, then textbox0 last. Each step tabs out of the
                    // control just checked and asserts, with a wait, that the next one holds
                    // focus.
                    FrameworkUnitTestAssertion.Assert(checkBox.IsActiveWithWait(),
                        "Fail: Check box with tab index 1 does not active after tabbing out from combobox");

                    checkBox.Tabout();

                    FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                        "Fail: Date Time Picker with tab index 2 does not active after tabbing out from checkbox");

                    dateTimePicker.Tabout();

                    FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(),
                        "Fail: Silver Button with tab index 3 does not active after tabbing out from DataRepeater");

                    button.Tabout();

                    FrameworkUnitTestAssertion.Assert(combobox.IsActiveWithWait(),
                        "Fail: Combo box with tab index 4 does not active on form load");

                    combobox.Tabout();

                    FrameworkUnitTestAssertion.Assert(textbox.IsActiveWithWait(),
                        "Fail: Textbox with tab index 5 does not active after tabbing out from Button");

                    textbox.Tabout();

                    // textbox0 is only checked here, not tabbed out of, so this first run does not
                    // check where focus wraps to after the last control.
                    FrameworkUnitTestAssertion.Assert(textbox0.IsActiveWithWait(),
                        "Fail: Textbox with tab index 0 should get active on last");

                    // Everything from the backup onwards sits in this try so that the form is
                    // restored even when a later assertion throws.
                    try
                    {
                        // The backup is taken with a freshly logged-in session context before the
                        // designer changes anything, so the restore in the finally block returns
                        // the form to its state at this point.
                        formbackup = ElementRegistrationBackup.CreateBackup(Helpers.LoginAndGetSessionUserContext(), formId);
                        // A new designer object is built for every round because the previous one
                        // was closed by its save step.
                        var designer = new FormDesigner(
                        driver: driver,
                        folderId: folderId,
                        id: formId,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();

                        // The tab editor is opened from the left side bar; its list of controls is
                        // what SelectUnselectControl, SetTabIndex and Apply act on.
                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        var tabEditor= designer.LeftSideBar.TabEditor;
                        // Toggles the check box out of the tab order; Apply commits the change,
                        // and the assertion then requires its tab index input to be disabled.
                        tabEditor.SelectUnselectControl("checkbox");
                        tabEditor.Apply();
                        FrameworkUnitTestAssertion.Assert(tabEditor.IsTabIndexInputDisabled("checkbox"), "Tab index input does not get disabled after deselecting it");

                        // Save sequence: close the designer, confirm the "Save Form" dialog, wait
                        // for saving to finish and for the spinner to go, and only then rerun the
                        // flow so the new page loads the saved form.
                        designer.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(designer, "Save Form").Save();
                        designer.Header.WaitForSaving();
                        designer.WaitUntilSpinnerGone();

                        // Rerunning the flow gives a new page, so every control is fetched again
                        // below rather than reused from the previous run.
                        page = new RunFlowPage(driver, flowId);
                        page.WaitForPortalSpinner();

                        textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                        dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                        checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                        combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                        button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                        textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                        // With the check box deselected the sequence starts at the date-time
                        // picker and the check box is never reached: date-time picker, button,
                        // combo box, textbox, textbox0.
                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");

                        dateTimePicker.Tabout();

                        FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(),
                            "Fail: Silver Button with tab index 5 does not active after tabbing out from DataRepeater");

                        button.Tabout();

                        FrameworkUnitTestAssertion.Assert(combobox.IsActiveWithWait(),
                            "Fail: Combo box with tab index 1 does not active on form load");

                        combobox.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox0.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        // Tabbing out of textbox0 is now checked too, and focus is expected to
                        // wrap back to the date-time picker, the first control in the new order.
                        textbox0.Tabout();

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");


                        designer = new FormDesigner(
                        driver: driver,
                        folderId: folderId,
                        id: formId,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();

                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        // Toggles the check box back in and gives it index 5, and sets
                        // controlWithTabIndex0 to 10; Apply commits both.
                        tabEditor.SelectUnselectControl("checkbox");
                        tabEditor.SetTabIndex("checkbox", 5);
                        tabEditor.SetTabIndex("controlWithTabIndex0", 10);
                        tabEditor.Apply();
                        // Setting an index of -1 and applying again is expected to take the check
                        // box out of the order once more, which the disabled-input assertion below
                        // checks.
                        tabEditor.SetTabIndex("checkbox", -1);
                        tabEditor.Apply();
                        FrameworkUnitTestAssertion.Assert(tabEditor.IsTabIndexInputDisabled("checkbox"), "Tab index input does not get disabled after deselecting it");

                        designer.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(designer, "Save Form").Save();
                        designer.Header.WaitForSaving();
                        designer.WaitUntilSpinnerGone();

                        // The expected sequence is the same as after the first edit, including the
                        // wrap back to the date-time picker, so neither the -1 removal nor the
                        // value 10 moves any checked control.
                        page = new RunFlowPage(driver, flowId);
                        page.WaitForPortalSpinner();

                        textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                        dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                        checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                        combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                        button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                        textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");

                        dateTimePicker.Tabout();

                        FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(),
                            "Fail: Silver Button with tab index 5 does not active after tabbing out from DataRepeater");

                        button.Tabout();

                        FrameworkUnitTestAssertion.Assert(combobox.IsActiveWithWait(),
                            "Fail: Combo box with tab index 1 does not active on form load");

                        combobox.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox0.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox0.Tabout();

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");


                        designer = new FormDesigner(
                        driver: driver,
                        folderId: folderId,
                        id: formId,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();

                        // This round edits the textbox through the Explorer and the property grid
                        // instead of the tab editor: selecting its node loads its properties in
                        // the right side bar.
                        designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                        designer.LeftSideBar.Explorer.NodeTree.Click("textbox [TextBox]");
                        designer.RightSideBar.WaitForLoading();

                        var props = designer.RightSideBar.Properties;
                        // Opens the "Size and Tabs" group in a dialog; Respect Tabbing is read
                        // from that dialog's own property grid and committed with
                        // SubmitValueOnPropertyGrid.
                        var dialog = props.Edit("Size and Tabs");
                        dialog.IsColumnPropertyEditorDialog = true;
                        var respectTabEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Respect Tabbing");
                        respectTabEditor.Value = false;
                        dialog.SubmitValueOnPropertyGrid();

                        designer.WaitUntilSpinnerGone();
                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        // With Respect Tabbing false the control is expected to disappear from the
                        // tab editor list altogether, not just be shown as deselected.
                        FrameworkUnitTestAssertion.Assert(!tabEditor.HasControlInTabEditor("textbox"), "Fail: Control should not be displayed in the tab editor when control's Respect Tabbing property is false");
                        designer.RightSideBar.WaitForLoading();
                        designer.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(designer, "Save Form").Save();
                        designer.Header.WaitForSaving();
                        designer.WaitUntilSpinnerGone();

                        page = new RunFlowPage(driver, flowId);
                        page.WaitForPortalSpinner();

                        textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                        dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                        checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                        combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                        button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                        textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");

                        // Here the Tab key is sent straight to the control with SendKey instead of
                        // Tabout; the expected sequence skips the textbox: date-time picker,
                        // button, combo box, textbox0, then back to the date-time picker.
                        dateTimePicker.SendKey(Keys.Tab);

                        FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(),
                            "Fail: Silver Button with tab index 5 does not active after tabbing out from DataRepeater");

                        button.SendKey(Keys.Tab);

                        FrameworkUnitTestAssertion.Assert(combobox.IsActiveWithWait(),
                            "Fail: Combo box with tab index 0 does not active on form load");

                        combobox.SendKey(Keys.Tab);

                        FrameworkUnitTestAssertion.Assert(textbox0.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox0.Tabout();

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");


                        designer = new FormDesigner(
                        driver: driver,
                        folderId: folderId,
                        id: formId,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();

                        // Turns Respect Tabbing back on for the same textbox and gives it index 5
                        // in the same dialog, then checks that it is listed in the tab editor
                        // again.
                        designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                        designer.LeftSideBar.Explorer.NodeTree.Click("textbox [TextBox]");
                        designer.RightSideBar.WaitForLoading();

                        props = designer.RightSideBar.Properties;
                        dialog = props.Edit("Size and Tabs");
                        dialog.IsColumnPropertyEditorDialog = true;
                        respectTabEditor = dialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Respect Tabbing");
                        respectTabEditor.Value = true;
                        var tabIndexEditor = dialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Tab Index");
                        // The digits editor is cleared first so that writing 5 replaces the stored
                        // index rather than adding to the existing text.
                        tabIndexEditor.Clear();
                        tabIndexEditor.ValueAsInt = 5;
                        dialog.SubmitValueOnPropertyGrid();

                        designer.WaitUntilSpinnerGone();
                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        FrameworkUnitTestAssertion.Assert(tabEditor.HasControlInTabEditor("textbox"), "Fail: Control should be displayed in the tab editor when control's Respect Tabbing property is true");
                        // Sets controlWithTabIndex0 to 0 and applies it before switching the side
                        // bar back to the Explorer.
                        tabEditor.SetTabIndex("controlWithTabIndex0", 0);
                        tabEditor.Apply();

                        designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                        designer.LeftSideBar.WaitUntilSpinnerGone();
                        // Renames the control listed as "SButton" to "SubmitButton" through its
                        // Name property; the two assertions below require the tab editor to show
                        // only the new name.
                        designer.LeftSideBar.Explorer.NodeTree.Click("SButton [Button]");
                        designer.RightSideBar.WaitForLoading();
                        props = designer.RightSideBar.Properties;
                        var name = props.GetEditorByDataLabel<StringEditor>("Name");
                        name.Clear();
                        name.Text = "SubmitButton";
                        designer.WaitUntilSpinnerGone();
                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        FrameworkUnitTestAssertion.Assert(tabEditor.HasControlInTabEditor("SubmitButton"), "Fail: Control Name in Tab editor does not get updated after changing it");
                        FrameworkUnitTestAssertion.Assert(!tabEditor.HasControlInTabEditor("SButton"), "Fail: Control Name in Tab editor does not get updated after changing it");
                        // The renamed button is still the selected node, so this "Size and Tabs"
                        // dialog edits the button; here Tab Index is read through a string editor
                        // and typed as "5".
                        designer.RightSideBar.WaitForLoading();
                        props = designer.RightSideBar.Properties;
                        dialog = props.Edit("Size and Tabs");
                        dialog.IsColumnPropertyEditorDialog = true;
                        var tabIndexTextEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Tab Index");
                        tabIndexTextEditor.Clear();
                        tabIndexTextEditor.Text = "5";
                        dialog.SubmitValueOnPropertyGrid();

                        designer.WaitUntilSpinnerGone();
                        tabEditor = designer.LeftSideBar.TabEditor;
                        // Checks that the index typed in the property grid appears in the tab
                        // editor row of the renamed button.
                        tabEditor.AssertTabIndex("SubmitButton", 5);

                        // The combo box gets 1 and the date-time picker 6; after saving, the run
                        // expects combo box, button, textbox, date-time picker, textbox0.
                        tabEditor.SetTabIndex("ComboBox", 1);
                        tabEditor.SetTabIndex("DateTime Picker", 6);
                        tabEditor.Apply();

                        designer.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(designer, "Save Form").Save();
                        designer.Header.WaitForSaving();
                        // This round waits for the designer to close instead of for the spinner
                        // before rerunning the flow.
                        designer.WaitUntilDesignerClosed();

                        page = new RunFlowPage(driver, flowId);
                        page.WaitForPortalSpinner();

                        textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                        dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                        checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                        combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                        button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                        textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                        FrameworkUnitTestAssertion.Assert(combobox.IsActiveWithWait(),
                            "Fail: Combo box with tab index 0 does not active on form load");

                        combobox.Tabout();

                        FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(),
                            "Fail: Silver Button with tab index 5 does not active after tabbing out from DataRepeater");

                        button.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox.Tabout();

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActiveWithWait(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");

                        dateTimePicker.Tabout();

                        // textbox0 is the last control checked in this run; no wrap check follows
                        // it.
                        FrameworkUnitTestAssertion.Assert(textbox0.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        // Select/Deselect all functionality Test
                        designer = new FormDesigner(
                        driver: driver,
                        folderId: folderId,
                        id: formId,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();

                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        // First click is expected to select every control in the tab editor; after
                        // waiting for the spinner, the second click is expected to leave none
                        // selected, and that state is what gets saved.
                        tabEditor.SelectOrDeselectAll();
                        FrameworkUnitTestAssertion.Assert(tabEditor.IsAllControlSelected , "Fail: All controls should be selected after click on SelectOrDeselectAll button");
                        designer.WaitUntilSpinnerGone();
                        tabEditor.SelectOrDeselectAll();
                        FrameworkUnitTestAssertion.Assert(!tabEditor.IsAnyControlSelected, "Fail: All controls should be deselected after click on SelectOrDeselectAll button");

                        designer.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(designer, "Save Form").Save();
                        designer.Header.WaitForSaving();
                        designer.WaitUntilSpinnerGone();

                        page = new RunFlowPage(driver, flowId);
                        page.WaitForPortalSpinner();

                        textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                        dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                        checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                        combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                        button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                        textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                        // With every control deselected none of them should hold focus; these
                        // checks use IsActive with no wait and are negated, and each control is
                        // still tabbed out of before the next check.
                        FrameworkUnitTestAssertion.Assert(!combobox.IsActive(),
                            "Fail: Combo box with tab index 0 does not active on form load");

                        combobox.Tabout();

                        FrameworkUnitTestAssertion.Assert(!button.IsActive(),
                            "Fail: Silver Button with tab index 5 does not active after tabbing out from DataRepeater");

                        button.Tabout();

                        FrameworkUnitTestAssertion.Assert(!textbox.IsActive(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox.Tabout();

                        FrameworkUnitTestAssertion.Assert(!dateTimePicker.IsActive(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");

                        dateTimePicker.Tabout();

                        FrameworkUnitTestAssertion.Assert(!textbox0.IsActive(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");



                        designer = new FormDesigner(
                        driver: driver,
                        folderId: folderId,
                        id: formId,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();

                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        // A single click selects every control again; here the spinner wait comes
                        // before the assertion.
                        tabEditor.SelectOrDeselectAll();
                        designer.WaitUntilSpinnerGone();
                        FrameworkUnitTestAssertion.Assert(tabEditor.IsAllControlSelected, "Fail: All controls should be selected after click on SelectOrDeselectAll button");

                        designer.Header.ClickOnCloseIcon();
                        new ElementRegistrationDialog(designer, "Save Form").Save();
                        designer.Header.WaitForSaving();
                        designer.WaitUntilSpinnerGone();

                        page = new RunFlowPage(driver, flowId);
                        page.WaitForPortalSpinner();

                        textbox = page.GetComponentByID<SilverTextBox>("9ffaaea5-bfd8-4664-9ae4-cc58385aa7ea");
                        dateTimePicker = page.GetComponentByID<SilverDateTimePicker>("6de9e709-3dce-44b8-bbef-e421bf058ff6");
                        checkBox = page.GetComponentByID<SilverCheckBox>("c089c490-761b-466f-81cf-eb4bead45e79");
                        combobox = page.GetComponentByID<SilverCombo>("a138d121-1f17-4975-9564-cf7529f071d9");
                        button = page.GetComponentByID<SilverButton>("c04742df-2fa3-4d7d-9bb3-e7d561b2e485");
                        textbox0 = page.GetComponentByID<SilverTextBox>("6e2a4089-6d62-45f0-abff-0d20d3fa10dd");

                        // After selecting all, the run expects check box, combo box, date-time
                        // picker, textbox, textbox0, then button, and ends by tabbing out of the
                        // button.
                        FrameworkUnitTestAssertion.Assert(checkBox.IsActiveWithWait(),
                            "Fail: Check box with tab index 1 does not active after tabbing out from combobox");

                        checkBox.Tabout();

                        FrameworkUnitTestAssertion.Assert(combobox.IsActiveWithWait(),
                            "Fail: Combo box with tab index 0 does not active on form load");

                        combobox.Tabout();

                        FrameworkUnitTestAssertion.Assert(dateTimePicker.IsActive(),
                            "Fail: Date Time Picker with tab index 3 does not active after tabbing out from checkbox");

                        dateTimePicker.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox.IsActive(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox.Tabout();

                        FrameworkUnitTestAssertion.Assert(textbox0.IsActiveWithWait(),
                            "Fail: Textbox with tab index 6 does not active after tabbing out from Button");

                        textbox0.Tabout();

                        FrameworkUnitTestAssertion.Assert(button.IsActive(),
                            "Fail: Silver Button with tab index 5 does not active after tabbing out from DataRepeater");

                        button.Tabout();

                        // The last round opens a designer with the class constants
                        // FORM_DESIGNER_FOLDER_ID and FORM_ID rather than the local ids, and works
                        // on the grid found by GRID_ROOT_CONTAINER_ID.
                        designer = new FormDesigner(
                        driver: driver,
                        folderId: FORM_DESIGNER_FOLDER_ID,
                        id: FORM_ID,
                        formName: "formId",
                        userEmail: "admin@company.example",
                        password: "admin");
                        designer.WaitForPortalSpinner();
                        var grid = designer.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                        // Target grid cells, paired by position with the entries of testData:
                        // index 0 drops "Text Box" at cell (1, 1), index 1 drops "Button" at cell
                        // (7, 2).
                        var coordinates = new List<(int X, int Y)>()
                        {
                            (1, 1),
                            (7, 2)
                        };

                        var testData = new List<string>();
                        testData.Add("Text Box");
                        testData.Add("Button");
        
                        // The names go into an array so the loop can index them next to the
                        // coordinate list; both lists must keep the same length and order.
                        var controlName = testData.ToArray();

                        // drag and drop the control and check its new position on the grid
                        for (var i = 0; i < testData.Count; i++)
                        {
                            // For each pair the cell is turned into a point on the grid, the
                            // toolbox item is dragged there in the editor, and the grid is
                            // asserted to show the control at that point.
                            var (X, Y) = coordinates[i];
                            var expectedPoint = grid.GetCellCoordinates(X, Y);
                            designer.LeftSideBar.ToolBox.DragAndDrop(controlName: controlName[i], targetElement: grid, targetPoint: expectedPoint, inEditor: true);
                            grid.AssertControlPosition(name:controlName[i], expectedPoint: expectedPoint);
                        }

                        // Controls dropped onto the form are expected to get tab indexes in drop
                        // order: the text box dropped first gets 1 and the button dropped second
                        // gets 2.
                        designer.LeftSideBar.Toggle(LeftSideToggler.TabEditor);
                        tabEditor = designer.LeftSideBar.TabEditor;
                        tabEditor.AssertTabIndex("TextBox", 1);
                        tabEditor.AssertTabIndex("Button", 2);
                    }
                    finally
                    {
                        // Restores only when a backup was taken, using the current user context
                        // and the registration id stored in the backup.
                        if (formbackup != null)
                        {
                            ElementRegistrationBackup.RestoreBackup(UserContextHolder.GetCurrent(), formbackup.ComponentRegistrationId);
                        }
                    }
                });

        }
    }
}
