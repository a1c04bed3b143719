/*
 * Browser tests for the folder actions page control, run as an NUnit fixture. Each test hands a
 * callback to WebTestRunner.RunTest, which supplies the driver. The callback opens a HomePage for
 * one shared folder and a named page, waits for the portal spinner, then fetches FolderActions
 * models by component ID. BasicPropertyTest only reads rendered state: part type, help text,
 * visibility, enablement, title bar, CSS and button style. ActionsTest checks how each control
 * filters its actions. It then clicks actions and closes each dialog they open, waiting after
 * every click before binding a dialog model to it.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    /// <summary>
    /// Carries both the framework's category attribute and NUnit's fixture attribute, so the class
    /// is grouped under the two page-control category names shown.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Action Controls")]
    [TestFixture]
    public class FolderActionsTest :  BaseUnitTest
    {
        /// <summary>
        /// Both tests open their page in this same folder, passing it to HomePage together with a
        /// page name.
        /// </summary>
        private const string FolderID = "01a15d60-472d-11ea-97fc-902b34399dbf";
        
        [Test]
        public void BasicPropertyTest()
        {
            // All work happens inside this callback, and the page and component models built from
            // its driver are used only within this run.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FolderID, "BasicPropertyTestPage");
                // Components are looked up only after the spinner wait, so the lookups run against
                // a page that has finished loading, with a limit of five seconds.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Each variable name records which configuration of the control its fixed ID is
                // expected to carry; if a control on the page is recreated, its ID here must be
                // updated.
                FolderActions folderActionsWithBaseContentType = homePage.GetComponentByID<FolderActions>("2ae63630-52d0-4323-aefa-6b4ff8442d5c");
                FolderActions folderActionsWithContainerType = homePage.GetComponentByID<FolderActions>("d8dfc6db-18cd-4cac-a6e2-04d38613ba60");
                FolderActions folderActionsWithChildType = homePage.GetComponentByID<FolderActions>("88e6961e-eb3b-40f6-a85c-6dc83fcfafdd");
                FolderActions folderActionsWithChromolessType = homePage.GetComponentByID<FolderActions>("d006cf73-432c-4a01-adb0-8175367cf1cc");
                FolderActions folderActionsWithVisible = homePage.GetComponentByID<FolderActions>("b949124c-4868-46b6-bfb3-88d517b872b2");
                FolderActions folderActionsWithHiddenTitleBar = homePage.GetComponentByID<FolderActions>("577f3726-561e-4cd5-8377-04edef3c5cff");
                FolderActions folderActionsDisable = homePage.GetComponentByID<FolderActions>("0d7a8dc4-987f-40e1-b747-d0e20327cfe9");
                FolderActions controlForCssStyle = homePage.GetComponentByID<FolderActions>("1bed4792-6450-4555-9301-aa3826389a48");
                FolderActions folderActionsHidden = homePage.GetComponentByID<FolderActions>("eb15e98a-b264-46d9-9f12-59520e0c6ec6");

                // Check whether component is loaded with the expected part type
                FrameworkUnitTestAssertion.Assert(folderActionsWithBaseContentType.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type for folderActionsWithBaseContentType");

                // Part type checks use the string passed in, not the variable name, so each
                // control is compared against the literal on its own line.
                FrameworkUnitTestAssertion.Assert(folderActionsWithContainerType.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type for folderActionsWithContainerType");

                FrameworkUnitTestAssertion.Assert(folderActionsWithChildType.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type for folderActionsWithChildType");

                FrameworkUnitTestAssertion.Assert(folderActionsWithChromolessType.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type for folderActionsWithChromolessType");

                // Check Help Message
                FrameworkUnitTestAssertion.Assert(folderActionsDisable.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on folderActionsDisable. Expected '{WebTestConstants.HelpMessage}' and actual is '{folderActionsDisable.HelpMessage}'");

                // Check Initial Visible
                FrameworkUnitTestAssertion.Assert(folderActionsWithBaseContentType.IsVisible, $"Fail: folderActionsWithBaseContentType is not visible, even after making its 'Initially Visible' property as true.");
                // The hidden control is expected to be fetchable yet report IsVisible as false,
                // unlike the BaseContent control checked just above.
                FrameworkUnitTestAssertion.Assert(!folderActionsHidden.IsVisible, $"Fail: folderActionsHidden is visible, even after making its 'Initially Visible' property as false.");

                // Check Initial Enable
                FrameworkUnitTestAssertion.Assert(folderActionsWithChildType.IsEnable , $"Fail: folderActionsWithChildType is not enable, even after making its 'Initially Enable' property as true.");
                // Enablement is checked on two different controls, the Child-type one as enabled
                // and the disabled one as not, mirroring the visibility pair above.
                FrameworkUnitTestAssertion.Assert(!folderActionsDisable.IsEnable , $"Fail: folderActionsDisable is enable, even after making its 'Initially Enable' property as false.");

                // Check Use Small TitleBar
                FrameworkUnitTestAssertion.Assert(folderActionsWithBaseContentType.Header.IsTitleBarSmall, "Fail: folderActionsWithBaseContentType does not obey 'Use Small TitleBar' property as true");
                // The small title bar is checked twice: first through the IsTitleBarSmall flag,
                // then through AssertTitleBarStyle with TitleBarStyle.Small.
                folderActionsWithBaseContentType.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                FrameworkUnitTestAssertion.Assert(!folderActionsWithContainerType.Header.IsTitleBarSmall, "Fail: folderActionsWithContainerType does not obey 'Use Small TitleBar' property as false");
                // The Container control is the counterpart case, expected to report a large title
                // bar on both checks.
                folderActionsWithContainerType.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // Check Hide TitleBar
                FrameworkUnitTestAssertion.Assert(!folderActionsWithBaseContentType.Header.IsTitleBarHidden, $"Fail: TitleBar on folderActionsWithBaseContentType is not visible, even after passing No to its 'Hide TitleBar' property.");

                // Only this control is set to hide its title bar; the BaseContent control above is
                // the case where the bar stays shown.
                FrameworkUnitTestAssertion.Assert(folderActionsWithHiddenTitleBar.Header.IsTitleBarHidden, $"Fail: TitleBar on folderActionsWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");
 
                // The title is compared as an exact string, including the inner quotes around
                // Large, so any change to the title text on the page fails this check.
                FrameworkUnitTestAssertion.Assert(folderActionsWithContainerType.Header.Title == "Folder Actions As Link With Container Type and Having 'Large' Title Bar", $"Fail: Title of folderDataRichTextBoxPartAsBaseContent is not matching to expected title, expected 'Folder Actions As Link With Container Type and Having 'Large' Title Bar' and actual is '{folderActionsWithContainerType.Header.Title}'. ");

                // Check CSS Style
                string actionName = "Create Folder";
                // All five style checks target the same action inside one control, picked by its
                // visible name. Expected values are written the way the browser reports computed
                // styles, as rgba for colors and px for widths.
                controlForCssStyle.AssertCssStyle(actionName, "background-color", "rgba(173, 216, 230, 1)", "Fail: Expected background-color is not applied on folderAction control");
                controlForCssStyle.AssertCssStyle(actionName, "border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on folderAction control");
                controlForCssStyle.AssertCssStyle(actionName, "border-style", "solid", "Fail: Expected border-style is not applied on folderAction control");
                controlForCssStyle.AssertCssStyle(actionName, "border-width", "2px", "Fail: Expected border-width is not applied on folderAction control");
                controlForCssStyle.AssertCssStyle(actionName, "color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on font of folderAction control");

                // Check Button type
                FrameworkUnitTestAssertion.Assert(folderActionsWithBaseContentType.HasType(ButtonType.Button , "Manage Move To"), "Fail: FolderAction is not loaded in button type.");
                FrameworkUnitTestAssertion.Assert(folderActionsWithContainerType.HasType(ButtonType.Link, "Manage Delete Folder"), "Fail: FolderAction is not loaded in link type.");
            });
        }

        [Test]
        public void ActionsTest()
        {
            // Runs against a different page from the first test, but in the same folder.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FolderID, "AcitonTestPage");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Each control here is set up with its own action filter, and the variable names
                // say which filter setting it carries.
                FolderActions folderActionWithAll = homePage.GetComponentByID<FolderActions>("90b1a18a-fd23-4781-9e62-c98fc3852ca3");
                FolderActions folderActionStartWith = homePage.GetComponentByID<FolderActions>("1e15f51e-858f-457f-a149-64590cb8127a");
                FolderActions folderActionMatches = homePage.GetComponentByID<FolderActions>("1391d731-fd19-4953-bc66-2d2d6e893e1d");
                FolderActions folderActionContains = homePage.GetComponentByID<FolderActions>("83cc441a-b0ef-45ee-aec0-dbbc9d1d0811");
                FolderActions folderActionWithShortName = homePage.GetComponentByID<FolderActions>("d820ae8e-a3a3-4b05-82f3-cb3cfc50da76");
                FolderActions folderActionWithSearchForMore = homePage.GetComponentByID<FolderActions>("db6f11e1-ffc4-4bb6-805e-fed5c3a80e42");

                // Check text search mode
                FrameworkUnitTestAssertion.Assert(folderActionMatches.ActionCount == 0, $"Fail: Not getting expected number of action when given action text as 'Create' and type as 'Matches', expected action count as '0' but getting '{folderActionMatches.ActionCount}'");
                // Both this control and the next show zero actions, so these two checks compare
                // how the 'No Action Found' message behaves under the two 'Hide When No Action'
                // settings.
                FrameworkUnitTestAssertion.Assert(folderActionMatches.IsNoActionFoundMessageDisplayed(5), "Fail: 'No Action Found' message is not displayed when no action is present and 'Hide When No Action' property is set to false.");

                FrameworkUnitTestAssertion.Assert(folderActionContains.ActionCount == 0, $"Fail: Not getting expected number of action when given action text as 'delete' and type as 'Contains', expected action count as '0' but getting '{folderActionContains.ActionCount}'");
                FrameworkUnitTestAssertion.Assert(!folderActionContains.IsNoActionFoundMessageDisplayed(5), "Fail: 'No Action Found' message is displayed when no action is present and 'Hide When No Action' property is set to true.");

                // Three actions are expected here. 'Create Form' is checked by name, and 'Create
                // Flow' is clicked just below, so both must be among the three.
                FrameworkUnitTestAssertion.Assert(folderActionWithAll.ActionCount == 3, $"Fail: Not getting expected number of action when given action text as 'Create F' and type as 'Contains', expected action count as '3' but getting '{folderActionWithAll.ActionCount}'");
                FrameworkUnitTestAssertion.Assert(folderActionWithAll.HasAction("Create Form", 5), "Fail: 'Create Form' action is not displayed when given action text as 'Create F' and type as 'Contains.");

                // Check create new entity dialog close by cross
                folderActionWithAll.ClickOnAction("Create Flow");
                // The click opens a chooser titled 'Create Flow', and the wait lets it render
                // before EitherOrDialog binds to it by that title.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var dialog = new EitherOrDialog(homePage, "Create Flow");             
                // Choosing 'Create New' in the chooser produces the entity creation dialog that is
                // closed and checked next.
                CreateEntityDialog createEntityDialog =  dialog.Create<CreateEntityDialog>("Create New");

                createEntityDialog.Close();
                // The creation dialog is confirmed closed before the next control is used, so
                // later dialogs open on a page without it.
                FrameworkUnitTestAssertion.Assert(createEntityDialog.IsDialogClosed(), $"Fail: CreateEntityDialog does not get closed when clicking on its cross icon.");

                // Check action type of delete
                FrameworkUnitTestAssertion.Assert(folderActionStartWith.ActionCount == 1, $"Fail: Not getting expected number of action when given action text as 'Delete Folder' and type as 'Matches', expected action count as '1' but getting '{folderActionStartWith.ActionCount}'");
                // Exactly one action is expected on this control, and it is the one clicked next.
                FrameworkUnitTestAssertion.Assert(folderActionStartWith.HasAction("Manage Delete Folder", 5), "Fail: 'Manage Delete Folder' action is not displayed when given action text as 'Delete Folder' and type as 'Matches.");

                folderActionStartWith.ClickOnAction("Manage Delete Folder");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The dialog model is found by its title 'Delete', so it can only bind after the
                // click and wait above have opened that dialog.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Delete");

                // Check whether property grid dialog closes successfully
                propertyGridDialog.Close();
                // Closing the dialog here keeps it from remaining open while the short-name
                // control is tested.
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), $"Fail: Delete dialog does not get closed when clicking on its cross icon.");


                // Check with Short Name
                FrameworkUnitTestAssertion.Assert(folderActionWithShortName.HasAction("Q_Editor", 5), "Fail: Action with short name as 'Q_Editor' is not displayed when given action text as 'Query Editor' and type as 'Matches.");
                // The action is both found and clicked by its short name, 'Q_Editor', rather than
                // by its full name.
                folderActionWithShortName.ClickOnAction("Q_Editor");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The dialog opened by the short-named action is expected to be titled 'New
                // Database Query'.
                PropertyGridDialog propertyGridDialog2 = new PropertyGridDialog(homePage, "New Database Query");

                // Check whether property grid dialog closes successfully
                propertyGridDialog2.Close();
                FrameworkUnitTestAssertion.Assert(propertyGridDialog2.IsDialogClosed(), $"Fail: 'New Database Query' dialog does not get closed when clicking on its cross icon.");


                // Check Search For More
                FrameworkUnitTestAssertion.Assert(folderActionWithSearchForMore.ActionCount == 3, $"Fail: Not getting expected number of action when 'Search For More' property is set as true and type as 'Matches', expected action count as '3' but getting '{folderActionWithSearchForMore.ActionCount}'");
                // This control is expected to list three actions once 'Search For More' is on, and
                // 'Choose Default Page' must be one of them.
                FrameworkUnitTestAssertion.Assert(folderActionWithSearchForMore.HasAction("Choose Default Page", 5), "Fail: Action with short name as 'Choose Default Page' is not displayed when given 'Search For More' property is set as true.");
                // A different action from the one checked by name is clicked, which shows that a
                // second action on this control also opens its dialog.
                folderActionWithSearchForMore.ClickOnAction("Import Entities");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Bound by title like the earlier property grid dialogs, then closed with the same
                // Close call before the run ends.
                PropertyGridDialog propertyGridDialog3 = new PropertyGridDialog(homePage, "Import Entities");

                // Check whether property grid dialog closes successfully
                propertyGridDialog3.Close();
            });
        }
    }
}
