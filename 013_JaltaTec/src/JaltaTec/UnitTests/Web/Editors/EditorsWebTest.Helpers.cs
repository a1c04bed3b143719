using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using NUnit.Framework.Constraints;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torsanix.UnitTests.Web.PageModels.Dialogs;
using static JaltaTec.UnitTests.WebTestsHelper;
using static JaltaTec.UnitTests.WebTestRunner;
using ContextMenu = JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu;
using OpenQA.Selenium.Support.UI;
using static JaltaTec.UnitTests.CapabilitiesHandling;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        #region Editor Dialog Helpers

        /// <summary>
        /// Opens Editor Test dialog form edtor-testing folder.
        /// </summary>
        /// <param name="driver"> see <see cref="RemoteWebDriver"/>.</param>
        /// <param name="entityName">Enter entity name.</param>
        /// <param name="homePage">see <see cref="homePage"/>.</param>
        /// <param name="userId">User id for login.</param>
        /// <param name="password">Password for login.</param>
        /// <returns>Returns Editor Test dialog.</returns>

        private static PropertyGridDialog OpenEditorTestDialog(RemoteWebDriver driver, out HomePage homePage, string entityName = null, string userId = "admin@company.example", string password = "admin")
        {
            // Opens the editors test folder in folder view and logs in with the given credentials,
            // so every caller starts from the same portal page.
            homePage = new HomePage(driver, "EDITORS-TEST-FOLDER", "Folder View", userId, password);
            homePage.WaitForPortalSpinner();

            //Opening Editor Test page
            PortalActionsBar portalActionsBar = new(homePage);
            // The Editor Test action sits under the secondary "All" category, so the dialog is
            // reached through that menu rather than a direct button.
            portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Editor Test");

            //Getting Test Dialog
            PropertyGridDialog dialog = new(homePage, "Editors Test", true, true);
            // The editor dialogs here lay properties out in columns, and the page model must know
            // this before any editor is looked up.
            dialog.IsColumnPropertyEditorDialog = true;
            dialog.WaitUntilSpinnerGone();

            //Verifying properties on Editors Test Dialog
            StringEditor nameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            // A fresh dialog must flag the empty required Name, which proves validation runs
            // before any input is given.
            FrameworkUnitTestAssertion.Assert(nameEditor.Validation.HasValidationWithMessage("Name is Required"), "Fail: 'Name is Required' Validation is not displayed on 'Name' property when opening 'Editors Test' dialog.");
            // With the default null entityName the Name stays empty and the next assertion fails,
            // so callers must pass a name.
            nameEditor.Text = entityName;
            // Waits up to 5 seconds for the required-name validation to clear after typing.
            FrameworkUnitTestAssertion.Assert(nameEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: 'Name' property has value then also validation is displayed on it.");

            // Filters the property grid by the entity name so that the caller finds its editors
            // already narrowed down.
            dialog.Search.Text = entityName;
            dialog.Search.Submit();
            dialog.WaitUntilSpinnerGone();

            return dialog;
        }

        /// <summary>
        /// Saves and edit created entity(tcl or form) and opens editor dialog.
        /// </summary>
        /// <param name="driver"> see <see cref="RemoteWebDriver"/>.</param>
        /// <param name="dialog">see <see cref="PropertyGridDialog"/>.</param>
        /// <param name="homePage">see <see cref="homePage"/>.</param>
        /// <param name="editorName">Editor name.</param>
        /// <returns>Returns editor's dialog on editors page.</returns>

        private static PropertyGridDialog SaveAndEditCreatedEntity(RemoteWebDriver driver, PropertyGridDialog dialog, HomePage homePage, string editorName)
        {
            // Submitting is only expected to close the dialog once every required property, such
            // as Name, has a value.
            dialog.SubmitValueOnPropertyGrid();
            dialog.WaitUntilSpinnerGone();

            //Validating property has values then Editors Test dialog should be closed
            FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Editors Test' dialog does not get closed after clicking on 'OK' button");

            //Opening report viewer of 'Testing Editor' folder to check editor saving scenario
            homePage = new HomePage(driver);
            // The report viewer part is found by its fixed component id on the editors folder
            // page, so this id must match that page's layout.
            ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");

            //Setting report viewer mode to grid view by default to get data which is easier in grid view
            reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
            // Grid mode is switched on first because row lookup and row actions below work on the
            // grid view.
            FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer of 'Testing Editor' folder is not loaded.");

            // Allows up to 10 seconds for the saved row to appear, which proves the entity was
            // persisted under editorName.
            FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(editorName, 10), $"Fail: '{editorName}' is not displayed on report viewer of 'Testing Editor' folder, editor's data doesn't save.");

            //Editing saved entity to open its editor dialog
            reportViewer.ReportViewer.GridView.ExecuteActionForRow(editorName, "Edit Editor");
            // The row action opens the saved entity in an "Edit Form Editors" dialog, and the
            // spinner must finish before that dialog can be found.
            reportViewer.WaitForPortalSpinner();
            PropertyGridDialog editorDialog = new(homePage, "Edit Form Editors", true, true);
            editorDialog.IsColumnPropertyEditorDialog = true;
            editorDialog.WaitUntilSpinnerGone();

            //Verifying properties on editor's dialog
            FrameworkUnitTestAssertion.Assert(editorDialog.PropertyGrid.Search.IsDisplayed(60), "Fail: Search box is not displayed on property grid.");
            // Filters the reopened dialog by the editor name, as was done when the entity was
            // created.
            editorDialog.Search.Text = editorName;
            editorDialog.Search.Submit();
            // This waits on the first dialog's spinner even though the reopened dialog is the one
            // returned.
            dialog.WaitUntilSpinnerGone();
            return editorDialog;
        }

        /// <summary>
        /// Deletes entity which is created for validation of saved data.
        /// </summary>
        /// <param name="editorName">Name of editor</param>

        private static void DeleteCreatedEntity(string editorName)
        {
            //Creating ORM object for form editor doc
            ORM<FormEditors> formORM = new();
            // Deletes only the first entity whose name matches exactly; if no entity matches,
            // nothing happens, so cleanup can run even when creation failed.
            FormEditors existingEntity = formORM.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, editorName) }, false, false).FirstOrDefault();
            if (existingEntity != null)
                formORM.Delete(existingEntity.Id, true);
        }

        /// <summary>
        /// Adds dateTime value on dateTimeLink array editor.
        /// </summary>
        /// <param name="dialog"><see cref="PropertyGridDialog"/>.</param>
        /// <param name="dateTimeLinkArrayEditor"><see cref="LinkArrayEditor"/>.</param>
        /// <param name="dateTime">Value of datetime.</param>

        private static void AddDateTimeOnDateTimeArrayEditor(PropertyGridDialog dialog, LinkArrayEditor dateTimeLinkArrayEditor, DateTime dateTime)
        {
            //Clicking add button of dateTimeLinkArrayEditor
            dateTimeLinkArrayEditor.Add();
            // The add dialog is only built after the portal spinner is gone, because it may not
            // exist in the page before then.
            dialog.WaitForPortalSpinner();

            //Opening dateTimeLinkArrayEditorAdd dialog
            PropertyGridDialog dateTimeLinkArrayEditorDialog = new(dialog, "Add DateTimeLinkArrayEditor", true, true);
            dateTimeLinkArrayEditorDialog.IsColumnPropertyEditorDialog = true;

            //Selecting dateTime value on dateTimeLinkArrayEditorDialog
            DateAndTimeEditor dateTimeEditor = dateTimeLinkArrayEditorDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DateTime");
            // Picks the value through the calendar widget instead of typing it, so the picker
            // itself is exercised.
            dateTimeEditor.SelectDateTimeFromCalendar(dateTime);

            //Verifying dateTime value is added on dateTimeLinkArrayEditor after submitting dateTimeLinkArrayEditorDialog
            dateTimeLinkArrayEditorDialog.SubmitValueOnPropertyGrid();
            dialog.WaitForPortalSpinner();
            FrameworkUnitTestAssertion.Assert(dateTimeLinkArrayEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add DateTimeLinkArrayEditor' dialog does not get closed after clicking on 'OK' button");
            // The list shows entries in en-US general short format ("g"), so 2021-03-05 14:07 is
            // expected as "3/5/2021 2:07 PM".
            string dateTimeLinkArray = ConvertDateTimeToDifferentFormat(dateTime, format: "g", new CultureInfo("en-US"));
            dateTimeLinkArrayEditor.AssertItemAdded(dateTimeLinkArray, "Not getting expected dateTime value on dateTimeLinkArrayEditor");
        }

        /// <summary>
        /// Adds complexType value on complexTypeLink array editor.
        /// </summary>
        /// <param name="dialog"><see cref="PropertyGridDialog"/>.</param>
        /// <param name="complexTypeLinkArrayEditor"><see cref="LinkArrayEditor"/>.</param>
        /// <param name="age">Person age.</param>
        /// <param name="name">Person name.</param>

        private static void AddValuesOnComplexTypeLinkArrayEditor(PropertyGridDialog dialog, LinkArrayEditor complexTypeLinkArrayEditor, int age, string name)
        {
            //Clicking add button of complexTypeLinkArrayEditor
            complexTypeLinkArrayEditor.Add();
            // Waits up to 10 seconds for the spinner before building the add dialog.
            dialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            //Opening complexTypeLinkArrayEditorAdd dialog
            PropertyGridDialog complexTypeLinkArrayEditorDialog = new(dialog, "Add ComplexTypeLinkArrayEditor", true, true);
            complexTypeLinkArrayEditorDialog.IsColumnPropertyEditorDialog = true;

            //Setting age,name values on complexTypeLinkArrayEditorDialog and submitting it
            DigitsEditor ageEditor = complexTypeLinkArrayEditorDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
            StringEditor nameEditor = complexTypeLinkArrayEditorDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
            ageEditor.Text = age.ToString();
            nameEditor.Text = name;
            complexTypeLinkArrayEditorDialog.SubmitValueOnPropertyGrid();
            // No check is made that the item was added to the list; callers must check it
            // themselves.
            FrameworkUnitTestAssertion.Assert(complexTypeLinkArrayEditorDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add ComplexTypeLinkArrayEditor' dialog does not get closed after clicking on 'OK' button");
        }

        /// <summary>
        /// Asserts that only elementType of defined entity should be displayed on pick entity dialog.
        /// </summary>
        /// <param name="pickEntityDialog"><see cref="PickEntityDialog"/>.</param>
        /// <param name="entityType"><see cref="ElementType"/>.</param>

        private static void OnlyExpectedEntityTypeShouldDisplay(PickEntityDialog pickEntityDialog, ElementType? entityType)
        {
            //Validating only expected entities types are displaying on pick entity dialog
            bool flow = false, form = false, rule = false, report = false, page = false;
            // At most one flag becomes true; a null or any other type leaves all five false, so
            // every search below must then find nothing.
            switch (entityType)
            {
                case ElementType.Flow:
                    {
                        flow = true;
                    }
                    break;
                case ElementType.Form:
                    {
                        form = true;
                    }
                    break;
                case ElementType.Rule:
                    {
                        rule = true;
                    }
                    break;
                case ElementType.Report:
                    {
                        report = true;
                    }
                    break;
                case ElementType.Page:
                    {
                        page = true;
                    }
                    break;

                default:
                    break;
            }

            //Verifying flow by searching its name which will display in result if flow is expected entity type and will not if not
            pickEntityDialog.Searchbox.Text = "TexboxFlow";
            pickEntityDialog.Searchbox.Submit();
            // Sets the wording inserted into the failure message, so it states the opposite of
            // what was expected.
            string visible = flow ? " not" : " ";
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("TexboxFlow", flow), $"Fail: 'TexboxFlow' flow is{visible} displayed after searching for 'TexboxFlow' on pick entity dialog of selectElementRegistrationEditor for {entityType.ToString()}.");

            //Verifying form by searching its name which will display in result if form is expected entity type and will not if not
            pickEntityDialog.Searchbox.Remove();
            pickEntityDialog.Searchbox.Text = "Textbox Form";
            pickEntityDialog.Searchbox.Submit();
            visible = form ? " not" : " ";
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Textbox Form", form), $"Fail: 'Textbox Form' form is{visible} displayed after searching for 'Textbox Form' on pick entity dialog of selectElementRegistrationEditor for {entityType.ToString()}.");

            //Verifying rule by searching its name which will display in result if rule is expected entity type and will not if not
            pickEntityDialog.Searchbox.Remove();
            pickEntityDialog.Searchbox.Text = "SimpleTextboxRule";
            pickEntityDialog.Searchbox.Submit();
            visible = rule ? " not" : " ";
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("SimpleTextboxRule", rule), $"Fail: 'SimpleTextboxRule' rule is{visible} displayed after searching for 'SimpleTextboxRule' on pick entity dialog of selectElementRegistrationEditor for {entityType.ToString()}.");

            //Verifying report by searching its name which will display in result if report is expected entity type and will not if not
            pickEntityDialog.Searchbox.Remove();
            pickEntityDialog.Searchbox.Text = "Simple Account Report";
            pickEntityDialog.Searchbox.Submit();
            visible = report ? " not" : " ";
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Simple Account Report", report), $"Fail: 'Simple Account Report' report is{visible} displayed after searching for 'Simple Account Report' on pick entity dialog of selectElementRegistrationEditor for {entityType.ToString()}.");

            //Verifying page by searching its name which will display in result if page is expected entity type and will not if not
            pickEntityDialog.Searchbox.Remove();
            pickEntityDialog.Searchbox.Text = "PageWithJSControl";
            pickEntityDialog.Searchbox.Submit();
            visible = page ? " not" : " ";
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("PageWithJSControl", page), $"Fail: 'PageWithJSControl' page is{visible} displayed after searching for 'PageWithJSControl' on pick entity dialog of selectElementRegistrationEditor for {entityType.ToString()}.");
        }

        /// <summary>
        /// Adds group for groupPickerEditor.
        /// </summary>
        /// <param name="dialog">see <see cref="PropertyGridDialog"/>.</param>
        /// <param name="homePage">see <see cref="homePage"/>.</param>
        /// <param name="groupPickerEditor">Groups editor.</param>
        /// <param name="group">Name of group.</param>

        private static void AddGroupForGroupPickerEditor(PropertyGridDialog dialog, HomePage homePage, GroupPickerEditor groupPickerEditor, string group)
        {
            //Adding new groups on groupPickerEditor
            groupPickerEditor.ClickOnAddNewButton();
            // Waits up to 10 seconds for the spinner before looking for the picker dialog.
            dialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            //Opening pickEntityDialog for picking new groups
            PickEntityDialog pickEntityDialog = new(homePage, dialogName: "Pick Entity");

            //Verifying group node on pickEntityDialog
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Groups"), "Fail: 'Groups' node is not displayed on pick entity dialog of group picker Editor.");

            //Verifying group node is expanded by default on pickEntityDialog
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsExpanded("Groups"), "Fail: 'Groups' node is not expanded  by default on pick entity dialog of group picker Editor.");

            //Verifying group node on pickEntityDialog
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible(group), $"Fail: '{group}' node is not displayed on pick entity dialog of group picker Editor.");

            //Selecting group node on pickEntityDialog
            pickEntityDialog.TreeView.ClickOnChildNode("Groups", group);
            // Checks that the click actually selected the node before picking, so a click that
            // missed fails here rather than later.
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.SelectedNode == group, $"Fail: '{group}' node  present under 'Groups' parent node is not selected on pick entity dialog of group picker Editor.");

            //Clicking on pick button its & checking for pickEntityDialog
            pickEntityDialog.ClickOnPickButton();
            FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), "Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");

            //Waiting for dialog to refresh
            dialog.WaitUntilSpinnerGone();
        }
        #endregion

        #region Flow Design Helper

        /// <summary>
        /// Creates new flow on folder and opens its designer.
        /// </summary>
        /// <param name="driver"><see cref="RemoteWebDriver"/>.</param>
        /// <param name="folderID">Folder ID.</param>
        /// <param name="flowName">Name of the flow.</param>
        /// <param name="flowID">Flow ID.</param>
        /// <param name="homePage"> see <see cref="HomePage"/>.</param>
        /// <param name="flowDesigner">see <see cref="FlowDesignerPage"/>.</param>

        private static void CreateNewFlowAndOpenItsDesigner(RemoteWebDriver driver, string folderID, string flowName, out string flowID, out HomePage homePage, out FlowDesignerPage flowDesigner)
        {
            // Opens the target folder in list view, where the secondary actions used below are
            // available.
            homePage = new HomePage(driver, folderID, "List");
            homePage.WaitForPortalSpinner();

            //Going to portal action bar->all for creating flow
            {
                PortalActionsBar portalActionsBar = new(homePage);
                portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            }

            //Verifying action menu is displayed with 'Create Flow' option
            ContextMenu actionMenu = new(driver);
            // Allows 5 seconds for the menu to show and for the Create Flow entry to be listed.
            FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of designer portal.");
            FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Create Flow", 5), "Fail: 'Create Flow' Action is not displayed after clicking on 'All' action of designer portal.");

            //Selecting flow from 'Create New Entity' dialog
            actionMenu.ClickOnAction("Create Flow");
            // Chooses the "Create New" branch of the either-or dialog; only the Flow template is
            // expected to be offered.
            var entityDlg = new EitherOrDialog(homePage, "Create Flow").Create<CreateEntityDialog>("Create New");
            entityDlg.AssertTemplateNames("Flow");
            entityDlg.SelectTemplate("Flow");

            //Creating 'Flow' on typed name
            {
                var createNewFlowDialog = new CreateEntityNameDialog(homePage, "Create Default");
                createNewFlowDialog.Name = flowName;//Specify flow name

                createNewFlowDialog.Create();
            }
            // Waits up to 10 seconds for creation to finish before attaching to the designer tab.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

            //Verifying created 'Flow' is opened on new tab
            flowDesigner = new FlowDesignerPage(driver, flowName, 0);

            //Getting flow id by flow name
            flowID = DataFormHelper.GetEntityIDByName(folderID, flowName);
        }
        #endregion

        #region ColorPicker Dialog Helper

        /// <summary>
        /// Adds color on colorPaletteEditor.
        /// </summary>
        /// <param name="colorPaletteEditor"> see <see cref="ColorPaletteEditor"/>.</param>
        /// <param name="rgbaColor">Color in rgba format.</param>
        /// <param name="hexColor">Color in hex format.</param>

        private static void AddColorOnColorPaletteEditor(HomePage homePage, ColorPaletteEditor colorPaletteEditor, string rgbaColor, string hexColor)
        {
            //Clicking on add color button
            colorPaletteEditor.AddColor();

            //Opening color picker dialog
            ColorPickerDialog colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");

            //Setting color on colorPickerDialog via hex code
            colorPickerDialog.PickColor(hexColor);

            //Verifying current color; it should be in rgba format
            colorPickerDialog.AssertCurrentColor(rgbaColor);

            //Pick color
            colorPickerDialog.Pick();
            // The hex value is entered while the rgba value is checked, so the two arguments must
            // describe the same colour.
            FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");
        }
        #endregion
    }
}
