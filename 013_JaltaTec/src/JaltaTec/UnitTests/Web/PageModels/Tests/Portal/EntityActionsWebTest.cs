using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using OpenQA.Selenium.Remote;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using Decisions.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using TorveNor.ServiceLayer.Services;
using JaltaTec.UnitTests.Tests;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using FavoriteType = Decisions.UnitTests.Web.PageModels.Portal.LeftPanel.FavoriteType;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    [TestFixture]
    public class EntityActionsWebTest : BaseUnitTest
    {
        /// <summary>
        /// This test case verifies scenarios around edit page action.
        /// 1. It verifies that validation message is visible only for a single-line textbox property and not multi-line textbox property.
        /// 2. It verifies that validation message does not visible on the property even it has value with some html tag(script, style, noscript, table etc.) with text value.
        /// 3. It verifies that validation message visible on the property editor when it is an empty but has some html tag with it.
        /// </summary>
        [Test]
        public void EditPage()
        {
            WebTestRunner.RunTest(driver =>
            {
                string originalPageName = "TestPageDataName";
                HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", originalPageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Assert the initial data of the Entity TestPageDataName is correct.
                ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("2a8d626f-eced-43f7-b011-08e6ebabda66");
                // Grid mode is set before any column checks, because AssertColumnValues reads the
                // grid view.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewer.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer does not loaded with the grid view");

                String[] bikeNamesList = { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                // These four bike names are the entity's starting data; the same check is repeated
                // after every rename to show the data stays intact.
                reportViewer.ReportViewer.GridView.AssertColumnValues("Bike Name", 0, bikeNamesList ,"Grid view 'Bike Name' column data does not matched.", 5);

                // Perform edit page on the Entity TestPageDataName and set empty data for property then assert page is not saved even it has value with some html tags with text value.
                PortalActionsBar actionsBar = new PortalActionsBar(homePage);
                actionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Edit Page Data");

                // The dialog is rebuilt each time it opens, because the earlier instance refers to
                // a dialog that closed on submit.
                PropertyGridDialog getPropertyGridDialog(HomePage homePage)
                {
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Edit Page Data", true, true);
                    // The Edit Page Data dialog is a column property editor dialog, and the page
                    // model must be told so before it looks up editors.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    return propertyGridDialog;
                }

                PropertyGridDialog propertyGridDialog = getPropertyGridDialog(homePage);
                try
                {
                    // String editor getter.
                    StringEditor getPageName(PropertyGridDialog propertyGridDialog)
                    {
                       return propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Page Name");
                    }
                    StringEditor pageName = getPageName(propertyGridDialog);
                    pageName.Clear();

                    // Type script tag for single-line editor
                    var pageNameWithScriptTag = "<script> alert('MatchInlineFieldPage') </script>";
                    pageName.Text = pageNameWithScriptTag;
                    // Markup with no text, such as a script tag alone, is treated as empty, so the
                    // required-field message appears.
                    FrameworkUnitTestAssertion.Assert(pageName.Validation.HasValidationWithMessage("Page Name is Required", TimeSpan.FromSeconds(5)),
                                                      "Fail: Validation message does not visible on the page name property when page name contains script tag.");
                    pageName.Clear();
                    // Restoring a valid name between cases makes each case start with no
                    // validation showing, so a message seen in the next case comes from that case
                    // alone.
                    pageName.Text = originalPageName;
                    FrameworkUnitTestAssertion.Assert(pageName.Validation.WaitUntilAllValidationsGone(5),
                                                      "Fail: Validation does not remove from the page name property even we set the correct value.");

                    // Type style tag for single-line editor
                    pageName.Clear();
                    var pageNameWithStyleTag = "<style> h1 { color: red; }</style>";
                    pageName.Text = pageNameWithStyleTag;
                    FrameworkUnitTestAssertion.Assert(pageName.Validation.HasValidationWithMessage("Page Name is Required", TimeSpan.FromSeconds(5)),
                                                      "Fail: Validation message still visible on the page name property once it is an empty.");
                    pageName.Clear();
                    pageName.Text = originalPageName;
                    FrameworkUnitTestAssertion.Assert(pageName.Validation.WaitUntilAllValidationsGone(5),
                                                      "Fail: Validation does not remove from the page name property even we set the correct value.");

                    // Type noscript tag for single-line editor
                    pageName.Clear();
                    var pageNameWithNoscriptTag = "<noscript>Does not support JavaScript!</noscript>";
                    pageName.Text = pageNameWithNoscriptTag;
                    FrameworkUnitTestAssertion.Assert(pageName.Validation.HasValidationWithMessage("Page Name is Required", TimeSpan.FromSeconds(5)),
                                                      "Fail: Validation message still visible on the page name property once it is an empty.");
                    pageName.Clear();

                    // Type table tag with text value for single-line editor
                    String pageNameWithTableElement = "PageNameWithHtmlTag";
                    var pageNameWithHTMLtag = "<table><tr><td>" + pageNameWithTableElement +"</td></tr></table>";
                    pageName.Text = pageNameWithHTMLtag;
                    FrameworkUnitTestAssertion.Assert(pageName.Validation.WaitUntilAllValidationsGone(5),
                                                      "Fail: Validation does not remove from the page name property even we set value contains html tag with text value.");
                    // Save edit page with html table element
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    // Check it is successfully saved for table with text inside.
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), " List page report viewer part does not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "TestEditPage reeport viewer does not loaded with grid view.");
                    // The saved name is checked in the breadcrumb, which must show the text
                    // content without the table markup.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(pageNameWithTableElement), $"Fail: '{pageNameWithTableElement}' page is not present on the folder breadcrumb.");

                    homePage.TopBar.NavigationBar.ClickOnPage(pageNameWithTableElement);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("2a8d626f-eced-43f7-b011-08e6ebabda66");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer does not loaded with the grid view");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Bike Name", 0, bikeNamesList, "Grid view 'Bike Name' column data does not matched.", 5);

                    // Check the edit page and verify the page name has value as text only.
                    actionsBar = new PortalActionsBar(homePage);
                    actionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Edit Page Data");
                    propertyGridDialog = getPropertyGridDialog(homePage);

                    pageName = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Page Name");
                    // Reopening the editor confirms that the stored name is the text alone,
                    // without the tags.
                    FrameworkUnitTestAssertion.Assert(pageName.Text == pageNameWithTableElement, $"Fail: Page name value does not matched. Expected is '{pageNameWithTableElement}' and actual is '{pageName.Text}'.");
                    pageName.Clear();

                    //Type HR tag in the editor with some text, validation message will not appear since HR is a void tag element.
                    var pageNameWithVoidElement = "<hr>Test";
                    pageName.Text = pageNameWithVoidElement;

                    // Wait up to 10 seconds for the validation to be gone, since it should not be displayed.
                    bool hasValidation = true;
                    // The flag starts as true, so if the wait times out without ever seeing the
                    // validation gone, the assertion below still fails.
                    homePage.WaitUntil(() => { hasValidation = pageName.Validation.HasValidations(10);
                        return hasValidation == false;
                    }, TimeSpan.FromSeconds(10));
                    
                    FrameworkUnitTestAssertion.Assert(!hasValidation, "Fail: Validation still visible on the page name property even it has html tag on it with value.");

                    //Save page, will save it in edit page, since verification of validation on the property editor is complete
                    //It is typed after HR void tag-name
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    propertyGridDialog.WaitUntilSpinnerGone();

                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), " List page report viewer part does not loaded.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "TestEditPage reeport viewer does not loaded with grid view.");
                    // This is the breadcrumb text the saved "<hr>Test" value is expected to
                    // produce: a run of dashes where the hr tag was, then " Test".
                    string pageNameWithSpaces = "------------------------------------------------------------ Test";
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(pageNameWithSpaces), $"Fail: '{pageNameWithSpaces}' page is not present on the folder breadcrumb.");

                    homePage.TopBar.NavigationBar.ClickOnPage(pageNameWithSpaces);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("2a8d626f-eced-43f7-b011-08e6ebabda66");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer does not loaded with the grid view");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("Bike Name", 0, bikeNamesList, "Grid view 'Bike Name' column data does not matched.", 5);
                }
                finally
                {
                    // Reset the name back to original page
                    var page = new ORM<PageData>().Fetch("4bd306c0-9e36-11e9-9eb2-902b34b80ee3", false, false);
                    page.EntityName = originalPageName;
                    page.Store();
                }
            });
        }

        /// <summary>
        /// This test case verifies the translated test on the action bar, context menu and the action handler.
        /// 
        /// User Story flow:
        /// Logging in to the Account and Setting "Language" property to "Russian(Russia)" in the portal.
        /// Actions to verify:
        /// 1. Create Report (option on action bar and on context action).
        /// 2. Related action.
        /// 3. Action category (Import).
        /// 4. Sub-category (Notification).
        /// 5. After redirection to portal "Save" button (to add the data according the next step).
        /// 6. After adding the data to "Save" button on Action bootstrap dialog.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "List", "TRANSLATION ACCOUNT", "decisions");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Open the action bar inside portal and check all the actions are correctly translated.
                PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                var actionControl = portalActionsBar.ActionBar;
                actionControl.ClickOnActionByCategory(ActionCategory.Secondary, "All");

                // These are transliterated labels expected for the Russian-language account used
                // in this test.
                var createReportButtonText = "Sozdat' otchet";
                var needToTranslateButtonText = "Dobavlyat'";
                var importCategoryHeadingText = "Importirovat'";
                var setupCategoryHeadingText = "Nastroit'";
                var notificationActionText = "uvedomleniye";
                var createFolderButtonText = "Sozdat' papku";

                ContextMenu contextMenu = new ContextMenu(driver);

                // Verify all translated actions are visible on Context Menu.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(createReportButtonText, 5), $"Fail: 'Create Report' action expected to have translated text, Expected text: {createReportButtonText}");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(createFolderButtonText, 5), $"Fail: 'Create Folder' action expected to have translated text, Expected text: {createFolderButtonText}");

                contextMenu.HoverOnAction("Import/Export");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent(importCategoryHeadingText), $"Fail: 'Import' sub action expected to have translated text, Expected text: {importCategoryHeadingText}");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(needToTranslateButtonText, 5), $"Fail: 'Add' action expected to have translated text, Expected text: {needToTranslateButtonText}");

                // Hover on the action to do translation and check whether the sub-category is translated
                contextMenu.HoverOnAction(needToTranslateButtonText);
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent(setupCategoryHeadingText), $"Fail: 'Setup' sub-category expected to have translated text, Expected text: {setupCategoryHeadingText}");

                contextMenu.HoverOnSubAction(setupCategoryHeadingText);
                // Get the sub category action text.
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent(notificationActionText), $"Fail: 'Notification' sub-category action expected to have translated text, Expected text: {notificationActionText}");
            });
        }

        /// <summary>
        /// This test case verifies the favorite actions for current session.
        /// </summary>
        [Test]
        public void FavoriteActionsForCurrentSession()
        {
            WebTestRunner.RunTest(driver =>
            {
                #region Variables.
                var actionLabelFavoriteActionForSession = "Run Form";

                #endregion Variables.

                try
                {
                    HomePage homePage = new HomePage(driver, "489b5540-af2d-11e7-9c0f-902b34b80ee3", "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    #region Right click on Basic Test Form list item
                    /* 
                     * Step 1 - Right click on Basic Test Form list item
                     * The favorite action shouldn't be shown in the list because it is not added as favorite yet
                     */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Form");
                    var contextMenu = new ContextMenu(driver);

                    // Assert that the favorite action on the context menu is missing
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(actionLabelFavoriteActionForSession),
                        $"Fail: Favorite action '{actionLabelFavoriteActionForSession}' is shown even when it is not added as a favorite action");
                    #endregion Right click on Basic Test Form list item

                    #region Add As Favorite
                    /* 
                     * Step 2 - Mark 'Run Form' as favorite action for the current session only
                     */
                    contextMenu.AddAsFavorite(actionLabelFavoriteActionForSession, false);
                    HandleFavoriteDialog(homePage, FavoriteType.ForThisSession);
                    #endregion Add As Favorite

                    #region Right click on Basic Test Form list item
                    /* 
                     * Step 3 - Right click on Basic Test Form list item
                     * The favorite action should be shown in the list
                     */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Form");
                    contextMenu = new ContextMenu(driver);

                    // Assert that the favorite actions are present in the context menu
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(actionLabelFavoriteActionForSession),
                        $"Fail: Favorite action '{actionLabelFavoriteActionForSession}' is shown even when it is not added as a favorite action");
                    #endregion Right click on Basic Test Form list item

                    #region Validate that on an after-login session favorite actions are not present.
                    // Clearing the session and logging in again starts a new session, so a
                    // favorite kept only for the previous session must not appear.
                    HomePageOptions homePageOptions = new HomePageOptions() {
                        IsClearSession = true,
                        PageName = "List",
                        FolderId = "489b5540-af2d-11e7-9c0f-902b34b80ee3",
                        Password = "admin",
                        UserId = "admin@mail.example"
                    };

                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    // Right click on Basic Test Form list item
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Form");
                    contextMenu = new ContextMenu(driver);

                    // Assert that the favorite action on the context menu is missing
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(actionLabelFavoriteActionForSession),
                        $"Fail: Favorite action '{actionLabelFavoriteActionForSession}' is shown on this (new) session, even when it was added as a favorite action, only for previous session");
                    #endregion Validate that on an after-login session favorite actions are not present.
                }
                finally
                {
                    // Delete all favorites
                    FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.Action, $"{actionLabelFavoriteActionForSession}:none:none:ElementRegistration", null, true);
                }
            });
        }

        /// <summary> This test verifies the FavoriteActionsForMe test cases.
        /// Non-admin users can't access favorites of other users.
        /// </summary>
        [Test]
        public void FavoriteActionsForMe()
        {
            WebTestRunner.RunTest(driver =>
            {
                #region Variables.
                var accountName = Guid.NewGuid().ToString().Substring(0, 5);
                Account account = AccountTestUtility.AddNewAccountInDesignerGroup($"Favorite_{accountName}", $"favorite.{accountName}@mail.example", "decisions", "en-US");

                var actionCopyReportActionLabel = "Copy Report";
                var actionCopyReportActionLabelOverriden = "Copy This Report";
                #endregion  Variables.

                try
                {
                    #region Validate Regular Report actions.
                    /* * * * * * * * * * * * * * * * * *
                     * Path [[REGULAR REPORT ACTIONS]] #
                     * * * * * * * * * * * * * * * * * */
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 1.a - Load a list of system folder -> RegularReport List page
                     * * * * * * * * * * * * * * * * * */
                    HomePage homePage = new HomePage(driver, "39305ddc-e3dc-11e7-b04a-902b34bb47a3", "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    /* * * * * * * * * * * * * * * * * *
                     * Step 1.b - Click on Edit button
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("BasicGridViewTestReport");
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(actionCopyReportActionLabel), $"Fail: Favorite action '{actionCopyReportActionLabel}' is shown even when it is not added as a favorite action");
                    contextMenu.HoverOnAction("Edit");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent(actionCopyReportActionLabel), $"Fail: Sub-Action '{actionCopyReportActionLabel}' not found");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 2.a - Add Copy Report as For Me favorite action
                     * * * * * * * * * * * * * * * * * */
                    contextMenu.AddAsFavorite(actionCopyReportActionLabel, true);
                    // Passing a name makes the favorite appear under 'Copy This Report', which is
                    // why the following checks look for the overridden label.
                    HandleFavoriteDialog(homePage, FavoriteType.ForMe, false, actionCopyReportActionLabelOverriden);

                    // Assert favorite for me is saved with an over-ridden name
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("BasicGridViewTestReport");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(actionCopyReportActionLabelOverriden), $"Fail: Favorite action '{actionCopyReportActionLabelOverriden}' is not shown even when action {actionCopyReportActionLabel} is added as favorite action with overridden mane '{actionCopyReportActionLabelOverriden}'");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 2.b - Close the browser, and reopen the same page (reportviewer with new login not super admin)
                     * * * * * * * * * * * * * * * * * */
                    HomePageOptions homePageOptions = new HomePageOptions() {
                        IsClearSession = true,
                        PageName = "List",
                        FolderId = "39305ddc-e3dc-11e7-b04a-902b34bb47a3",
                        Password = account.GetPassword(account),
                        UserId = account.EmailAddress
                    };
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == account.EmailAddress, $"Fail: Username on portal header is not matching when logged in after creating new account, Expected '{account.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");

                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    /* * * * * * * * * * * * * * * * * *
                     * Step 2.c - Click on Edit button
                     * * * * * * * * * * * * * * * * * */

                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("BasicGridViewTestReport");
                    contextMenu = new ContextMenu(driver);
                    // The new account has its own favorites, so neither the original nor the
                    // overridden label may appear for it.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(actionCopyReportActionLabelOverriden), $"Fail: Favorite action '{actionCopyReportActionLabelOverriden}' is shown even when it was never added as a favorite action for THIS user");
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(actionCopyReportActionLabel), $"Fail: Favorite action '{actionCopyReportActionLabel}' is shown even when it was never added as a favorite action for THIS user");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 3.a - Close the browser, and reopen the same page (RegularReport List page)
                     * * * * * * * * * * * * * * * * * */
                    homePageOptions = new HomePageOptions() {
                        IsClearSession = true,
                        PageName = "List",
                        FolderId = "39305ddc-e3dc-11e7-b04a-902b34bb47a3",
                        Password = "admin",
                        UserId = "admin@mail.example"
                    };
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    /* * * * * * * * * * * * * * * * * *
                     * Step 3.b - Click on Edit button
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("BasicGridViewTestReport");
                    contextMenu = new ContextMenu(driver);
                    // Logging back in as admin in a new session shows that a For Me favorite lasts
                    // beyond the session, unlike For This Session Only.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(actionCopyReportActionLabelOverriden), $"Fail: Favorite action '{actionCopyReportActionLabelOverriden}' is not shown even when it was added as a favorite action only for THIS user");
                    #endregion Validate Regular Report actions.
                }
                finally
                {
                    // The category part is "Edit" because 'Copy Report' was favorited from the
                    // Edit sub-menu, and the label is the original action name, not the overridden
                    // one.
                    FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.Action, $"{actionCopyReportActionLabel}:Edit:none:ElementRegistration", null, true);
                    new ORM<Account>().Delete(account, true);
                }
            });
        }

        /// <summary> This test verifies the FavoriteActionsForAllUsers test cases.
        /// Non-admin users can't access favorites of other users.
        /// </summary>
        [Test]
        public void FavoriteActionsForAllUsers()
        {
            WebTestRunner.RunTest(driver =>
            {
                #region Variables.
                // The first five GUID characters make the account name unique per run, so a
                // leftover account from an earlier run cannot clash with this one.
                var accountName = Guid.NewGuid().ToString().Substring(0, 5);
                //create new user and assign role
                Account account = AccountTestUtility.AddNewAccountInDesignerGroup($"Favorite_{accountName}", $"favorite.{accountName}@mail.example", "decisions", "en-US");

                var deleteFlowFavoriteActionLabel = "Delete Flow";
                var showpreviewFavoriteActionLabel = "Show Preview";
                var showMyPreviewFavoriteActionLabel = "Show My Preview";
                var moveToFavoriteActionLabel = "Move To";
                var moveToFavoriteActionLabelConfig = "Move To Folder";
                #endregion Variables.

                try
                {
                    #region Favorite - flow on system folder (top level)
                    /* * * * * * * * * * * * * * * * * *
                     * Path [[FAVORITE FLOW ACTIONS]] #
                     * * * * * * * * * * * * * * * * * */
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 1.a - Load a list of system folder -> FavoriteRegularReportFlowFormList page
                     * * * * * * * * * * * * * * * * * */
                    HomePage homePage = new HomePage(driver, "65befdc4-c625-11e4-ab69-902b34ce825b", "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    /* * * * * * * * * * * * * * * * * *
                     * Step 1.b - Right click on Favorite Regular Report List Page - Flow list item
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("FavoriteActionFlow");
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(deleteFlowFavoriteActionLabel), $"Fail: Favorite action '{deleteFlowFavoriteActionLabel}' is shown even when it is not added as a favorite action");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 2.a - Add 'Delete Flow' as favorite on 'For All Users'
                     * * * * * * * * * * * * * * * * * */
                    contextMenu.AddAsFavorite(deleteFlowFavoriteActionLabel, false);
                    HandleFavoriteDialog(homePage, FavoriteType.ForAllUsers);

                    /* * * * * * * * * * * * * * * * * *
                     * Step 2.b - Right click on Favorite Regular Report List Page - Flow list item 
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("FavoriteActionFlow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(deleteFlowFavoriteActionLabel), $"Fail: Favorite action '{deleteFlowFavoriteActionLabel}' is not shown even when it is added as a favorite action");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 3.a - Add 'Show Preview' as favorite on 'For All Users'
                     * * * * * * * * * * * * * * * * * */
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(showpreviewFavoriteActionLabel), $"Fail: Favorite action '{showpreviewFavoriteActionLabel}' is shown even when it is not added as a favorite action");
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(showMyPreviewFavoriteActionLabel), $"Fail: Favorite action '{showMyPreviewFavoriteActionLabel}' is shown even when it is not added as a favorite action");
                    
                    contextMenu.AddAsFavorite(showpreviewFavoriteActionLabel, false);
                    // Saved with the override 'Show My Preview', so the menu afterwards should
                    // show that label and not 'Show Preview'.
                    HandleFavoriteDialog(homePage, FavoriteType.ForAllUsers, false, showMyPreviewFavoriteActionLabel);

                    /* * * * * * * * * * * * * * * * * *
                     * Step 3.b - Right click on Favorite Regular Report List Page - Flow list item
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("FavoriteActionFlow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(showpreviewFavoriteActionLabel), $"Fail: Favorite action '{showpreviewFavoriteActionLabel}' is shown even when it is not added as a favorite action");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(showMyPreviewFavoriteActionLabel), $"Fail: Favorite action '{showMyPreviewFavoriteActionLabel}' is not shown even when it is added as a favorite action");
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is shown even when it is not added as a favorite action");
                    
                    
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 4.a - Add 'Move To' from 'Manage' category as favorite on 'For All Users'
                     * * * * * * * * * * * * * * * * * */
                     
                    contextMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent(moveToFavoriteActionLabel), $"Fail: Sub-action '{moveToFavoriteActionLabel}' is not present");
                    // The second argument is true here because 'Move To' sits in the Manage
                    // sub-menu opened by the hover above.
                    contextMenu.AddAsFavorite(moveToFavoriteActionLabel, true);
                    HandleFavoriteDialog(homePage, FavoriteType.ForAllUsers);

                    /* * * * * * * * * * * * * * * * * *
                     * Step 4.b - Right click on Favorite Regular Report List Page - Flow list item
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("FavoriteActionFlow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is not shown even when it is added as a favorite action");
                    
                    
                     /* * * * * * * * * * * * * * * * * *
                     * Step 5.a - Click on 'Delete Flow' (added in STEP 1)
                     * * * * * * * * * * * * * * * * * */
                    contextMenu.ClickOnFavoriteAction(deleteFlowFavoriteActionLabel);
                    
                    // The Confirm Delete dialog only has to appear; it is not confirmed, so the
                    // flow is not deleted and can be used again in the steps that follow.
                    var confirmDeleteDialog = new ConfirmActionHandler(homePage, "Confirm Delete");
                    FrameworkUnitTestAssertion.Assert(confirmDeleteDialog.DialogBodyElement.Displayed, $"Fail: 'Confirm Delete' dialog is not displayed even after clicking on '{deleteFlowFavoriteActionLabel}' favorite action");

                    #endregion Favorite - flow on system folder (top level)

                    #region Favorite - flow form on system folder (top level)

                    /* * * * * * * * * * * * * * * * * *
                     * Path [[FAVORITE FLOW FORM ACTIONS]] #
                     * * * * * * * * * * * * * * * * * */
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 6.a - Load a list of system folder -> FlowAndFormOnFolderList page
                     * * * * * * * * * * * * * * * * * */
                    homePage = new HomePage(driver, "489b5540-af2d-11e7-9c0f-902b34b80ee3", "List");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();

                    /* * * * * * * * * * * * * * * * * *
                     * Step 6.b - Right click on Flow and form list item -> Basic Test - Flow
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Flow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(deleteFlowFavoriteActionLabel), $"Fail: Favorite action '{deleteFlowFavoriteActionLabel}' is not shown even when it is added as a favorite action");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(showMyPreviewFavoriteActionLabel), $"Fail: Favorite action '{showMyPreviewFavoriteActionLabel}' is not shown even when it is added as a favorite action");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is not shown even when it is added as a favorite action");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 6.c - Right click on Flow and form list item -> Basic Test - form
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Form");
                    contextMenu = new ContextMenu(driver);
                    // Only 'Move To' is checked on the form, because 'Delete Flow' and 'Show My
                    // Preview' were added from a flow.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is not shown even when it is added as a favorite action");

                    // Log in as the new account and validate that it has the same set of favorite actions.
                    HomePageOptions homePageOptions = new HomePageOptions() {
                        IsClearSession = true,
                        PageName = "List",
                        FolderId = "489b5540-af2d-11e7-9c0f-902b34b80ee3",
                        Password = account.GetPassword(account),
                        UserId = account.EmailAddress
                    };
                    // Logging in as the non-admin account shows that For All Users favorites are
                    // visible to other users as well.
                    homePage = new HomePage(driver, homePageOptions);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == account.EmailAddress, $"Fail: Username on portal header is not matching when logged in after creating new account, Expected '{account.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 7.a - Right click on Flow and form list item -> Basic Test - Flow
                     * * * * * * * * * * * * * * * * * */
                    reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Flow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(deleteFlowFavoriteActionLabel), $"Fail: Favorite action '{deleteFlowFavoriteActionLabel}' is not shown on this user even when it is added as a favorite action for all users");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(showMyPreviewFavoriteActionLabel), $"Fail: Favorite action '{showMyPreviewFavoriteActionLabel}' is not shown on this user even when it is added as a favorite action for all users");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is not shown on this user even when it is added as a favorite action for all users");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 7.b - Right click on Flow and form list item -> Basic Test - form
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Form");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is not shown on this user even when it is added as a favorite action for all users");
                    #endregion Favorite - flow form on system folder (top level)
                    
                    #region Edit favorites
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 8.a - Unfavorite 'Delete Flow' action by editing the favorite
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Flow");
                    contextMenu = new ContextMenu(driver);
                    contextMenu.EditFavorite(deleteFlowFavoriteActionLabel);
                    // Editing an existing favorite opens the dialog titled 'Edit Action Favorite',
                    // which is why isEditingFavorite is true here.
                    HandleFavoriteDialog(homePage, FavoriteType.Unfavorite, true);
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 8.b - Right click on Flow and form list item -> Basic Test - Flow #
                     * Validate that the favorite was removed
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Flow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(deleteFlowFavoriteActionLabel), $"Fail: Favorite action '{deleteFlowFavoriteActionLabel}' is shown even when it is removed from favorites");

                    /* * * * * * * * * * * * * * * * * *
                     * Step 9.a - Rename 'Move To' action by editing the favorite = 'Move To Folder' and set renamed favorite 'For All Users'
                     * * * * * * * * * * * * * * * * * */
                    contextMenu.EditFavorite(moveToFavoriteActionLabel);
                    // Renaming through the edit dialog should replace the old label, so 'Move To'
                    // must disappear and 'Move To Folder' appear.
                    HandleFavoriteDialog(homePage, FavoriteType.ForAllUsers, true, moveToFavoriteActionLabelConfig);
                    
                    /* * * * * * * * * * * * * * * * * *
                     * Step 9.b - Right click on Flow and form list item -> Basic Test - Flow # 
                     * * * * * * * * * * * * * * * * * */
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity("Basic Test Flow");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasFavoriteAction(moveToFavoriteActionLabel), $"Fail: Favorite action '{moveToFavoriteActionLabel}' is shown even when it is renamed to '{moveToFavoriteActionLabelConfig}'");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasFavoriteAction(moveToFavoriteActionLabelConfig), $"Fail: Favorite action '{moveToFavoriteActionLabelConfig}' is not shown even when it is added as a favorite action");
                    #endregion Edit favorites
                }
                finally
                {
                    // Delete all favorites
                    FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.Action, $"{deleteFlowFavoriteActionLabel}:none:none:ElementRegistration", null, true);
                    FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.Action, $"{showpreviewFavoriteActionLabel}::none:ElementRegistration", null, true);
                    // The category part is "Manage" because 'Move To' was favorited from the
                    // Manage sub-menu.
                    FavoritesManager.RemoveAsFavorite(FavoriteReferenceType.Action, $"{moveToFavoriteActionLabel}:Manage:none:ElementRegistration", null, true);
                    new ORM<Account>().Delete(account, true);
                }
            });
        }      

        /// <summary>
        /// The test verifies 'Show Preview' action on different entities.
        /// 1. On designer folder, select any Flow enitty and {right click on the list row then select 'Show Preview'}
        /// 2. Make sure Show Preview popup shows the information for the selected entity like On the mock - up Right Top corner - Info Icon, page name
        /// 3. Close the popup
        /// </summary>
        [Test]
        public void ShowPreviewTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Open the list page and run Show Preview action on different kind of entities:- Flow, SimpleForm, RegularReport, FlowFormPairGenerator and TypedRule.
                HomePage testHomePage = new HomePage(driver, "a992c9f0-450e-11e6-b239-902b34b80ee3", "List");
                testHomePage.WaitForPortalSpinner();
                // Check show review action on flow
                CheckShowPreviewAction(testHomePage, "Simple Test Flow", "45cceef5-4511-11e6-b239-902b34b80ee3");

                // Check show review action on simple text box form
                CheckShowPreviewAction(testHomePage, "Textbox Form", "9a9212b5-96aa-4917-8b0c-da5c10c46f7b");

                // Check show review action on regular report
                CheckShowPreviewAction(testHomePage, "PagingReport", "340edee8-df82-43b5-8d68-a9146ba3f8e7");

                // Check show preview action on typed rule data
                CheckShowPreviewAction(testHomePage, "SimpleTextboxRule", "03b475bb-caab-4cea-946c-24ffb3647b4e");

                // The entities after this point live in other folders, so the page is reloaded for
                // each folder before the preview check.
                HomePageOptions homepageOptions = new HomePageOptions() { FolderId = "0cd89e5d-f655-11e9-97d1-902b34399dbf" };
                testHomePage = new HomePage(driver, homepageOptions);

                // Check show preview action on flow form pair generator.
                CheckShowPreviewAction(testHomePage, "FilterActionsPage", "0cd89e92-f655-11e9-97d1-902b34399dbf");


                // Open the page with showing entity in the folder structure and check show preview action on the flow form pair generator
                HomePageOptions homePageOptions = new HomePageOptions() { FolderId = "f91be1f9-3313-11eb-aa7c-408d5c973c5c" };
                testHomePage = new HomePage(driver, homePageOptions);

                CheckShowPreviewAction(testHomePage, "DataFlowTestForm", "6ee27f2e-3484-11eb-aa7e-408d5c973c5c");
            });
        }


        private static void CheckShowPreviewAction(HomePage homePage, string entityName, string entityID)
        {
            // Assert the entity is visible for folder.
            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(entityName), $"Fail: '{entityName}' entity is not present on the designer folder.");

            // right click on the row and then click on Show Preview action.
            homePage.ListPageGridView.ExecuteActionForRow(entityName, "Show Preview");
            var showPreviewDialog = new ShowPreviewDialog(homePage, "Show Preview");

            // Get the component registration id of the entity.
            AbstractUserContext adminUserContext = UserContextHolder.GetCurrent();
            // The preview icon's image source is expected to contain the entity's component
            // registration id, which is read here on the server side as the current user.
            var showPreviewIconSRC = ((IBaseEntityService<ElementRegistration>)ConfigurationStorageService.Instance).GetByID(adminUserContext, entityID).ComponentRegistrationId;

            // Assert the image SRC for the Show Preview icon.
            showPreviewDialog.AssertImageSRC(showPreviewIconSRC);

            // Close and assert the dialog is closed.
            showPreviewDialog.Close();
            // The dialog must close after the cross icon is clicked, so the next check starts with
            // no preview dialog left open.
            FrameworkUnitTestAssertion.Assert(showPreviewDialog.IsDialogClosed(), "Fail: 'Show Preview' dialog does not gets closed after clicking on cross icon.");
        }

        /// <summary>
        /// Handle the dialog configuration to save it as favorite action.
        /// </summary>
        private static void HandleFavoriteDialog(HomePage homePage, FavoriteType favoriteType, bool isEditingFavorite = false, string overridenName = "")
        {
            PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, (isEditingFavorite) ? "Edit Action Favorite" : "Add Action Favorite", true, true);
            propertyGridDialog.IsColumnPropertyEditorDialog = true;
            // An empty override name leaves the name field untouched, so the favorite keeps the
            // action's own label.
            if (overridenName != string.Empty)
            {
                StringEditor nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("OverrideName");
                nameEditor.Clear();
                nameEditor.Text = overridenName;
            }
            RadioListEditor typeOfFavoriteEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<RadioListEditor>("TypeOfFavorite");

            // Select between: ForAllUsers, ForMe, ForThisSession, Unfavorite
            switch (favoriteType)
            {
                case FavoriteType.ForAllUsers:
                    typeOfFavoriteEditor.SelectOption("For All Users");
                    break;
                case FavoriteType.ForMe:
                    typeOfFavoriteEditor.SelectOption("For Me");
                    break;
                case FavoriteType.ForThisSession:
                    typeOfFavoriteEditor.SelectOption("For This Session Only");
                    break;
                case FavoriteType.Unfavorite:
                    typeOfFavoriteEditor.SelectOption("Unfavorite");
                    break;
            }

            propertyGridDialog.SubmitValueOnPropertyGrid();
            propertyGridDialog.IsDialogClosed();
            // The portal spinner is awaited so that the next context click sees the refreshed
            // favorites.
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
        }
    }
}
