/*
 * Tests that the portal UI updates after flows change folder contents. Running a flow should add
 * an entity row to the parent folder's report grid, running a flow that adds a folder extension
 * should add a sub-folder to the tree, and deleting a folder through the grid's context menu
 * should remove it. Every test works under the single parent FOLDER_ID. RunFolderAdd and
 * RunFolderDelete set up state around a test body and then call EnsureNoDummyExtention in a
 * finally block, which deletes each child folder with the dummy behaviour type. DeleteFolder
 * drives the right-click Manage, then Delete Folder path, and the delete test repeats it until no
 * matching details bar remains.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Web;
using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Events
{
    [TestFixture]
    public class FolderChangeEventFromFlow : BaseUnitTest
    {
        /// <summary>
        /// The jQuery scripts below compare against the literal 'DummyFolderExtention', so this
        /// name and those literals must stay equal.
        /// </summary>
        public const string FOLDER_TO_DELETE = "DummyFolderExtention";
        public const string FOLDER_NAME = "FolderChangeEvent";
        public const string EVENT_FOLDER_NAME = "Events";
        public const string FOLDER_ID = "a45818b3-4717-11e5-ab86-902b34b3ba26";
        public const string FLOW_NAME = "AddDummyEntity";
        public const string DUMMY_ENTITY_NAME = "Ahab";
        public const string ADD_FOLDER_EXTENTION_FLOW = "AddDummyFolderExtention";
        public const string FOLDER_EXTENTION_NAME = "DummyExtention";
        /// <summary>
        /// Resolved by full name at run time in RunFolderDelete. If the type doesn't derive from
        /// AbstractEntityExtensionData, the as cast leaves the folder's ExtensionData null.
        /// </summary>
        public const string EXTENTION_TYPE_NAME = "UnitTests.UITesting.Events.FolderChangeEvent.DummyFolderExtention";

        [Test]
        public void OnFolderView()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                PageModels.HomePage page = new PageModels.HomePage(driver, FOLDER_ID, "Folder View");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                PageModels.Report.ReportViewerPart reportViewer = page.GetComponentByID<PageModels.Report.ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                // Switches the report to grid mode so that GridView's row actions and row lookup
                // can be used.
                reportViewer.ReportViewer.ReportViewMode = PageModels.Report.ReportViewMode.Grid;

                page.WaitUntilSpinnerGone();
                // Runs FLOW_NAME through its row's "Run Flow" action; the flow is expected to add
                // a row named DUMMY_ENTITY_NAME to this grid.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(FLOW_NAME, "Run Flow");

                // The sync-flow message dialog is closed first so the grid underneath can be
                // checked.
                WebElementHelper.CloseSyncFlowMessageDialog(waitableDriver);
                page.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(DUMMY_ENTITY_NAME, 10), "Fail: Folder is not refreshed after folder change event");
            });
        }

        [Test]
        public void OnDesignerView()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Runs the same flow through a helper, then waits up to 60 seconds for a grid cell
                // whose trimmed text is exactly the entity name.
                WebElementHelper.RunFlow(driver, FOLDER_ID, FLOW_NAME);

                // The doubled braces in this interpolated string become single braces in the
                // JavaScript sent to the browser.
                WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByJavaScript(
                    $"return $('.reportViewerData .gridView .dp-report-grid-viewer__row .dp-report-grid-viewer__cell').filter(function(){{return $.trim($(this).text())=='{DUMMY_ENTITY_NAME}'}})[0]",
                    assertNotNull: true, errorMessage: "Folder is not refreshed after folder change event");
            });
        }

        [Test]
        public void SubFolderAddedAtProperLevelOnFolderChange()
        {
            // By the time this body runs, RunFolderAdd has already cleared old dummy folders and
            // run ADD_FOLDER_EXTENTION_FLOW.
            RunFolderAdd(treeCommand =>
            {
                IWebElement element = GetNewlyAddedFolder(treeCommand);
                FrameworkUnitTestAssertion.AssertNotNull(element, $"Folder with name = {FOLDER_EXTENTION_NAME} not found");

                IWebElement refreshElement = treeCommand.WaitableDriver.GetElementByCssSelector("div[data-component-name='ReportViewerPart'] a.gridrefresh", assertNotNull: false);
                FrameworkUnitTestAssertion.AssertNotNull(refreshElement, "Refresh button not found on report viewer.");
                refreshElement.Click();

                // The node is looked up again rather than reused, so the test shows the folder is
                // still in the tree after the report viewer refresh.
                element = GetNewlyAddedFolder(treeCommand);
                FrameworkUnitTestAssertion.AssertNotNull(element, $"Folder with name = {FOLDER_EXTENTION_NAME} not found after clicking on refresh button present on report viewer");
            });
        }

        [Test]
        public void DeleteSubFolderAddedAtProperLevelOnFolderChange()
        {
            RunFolderDelete(treeCommand =>
            {
                IWebElement element = GeFolderToDelete(treeCommand);
                FrameworkUnitTestAssertion.AssertNotNull(element, $"Folder with name = {FOLDER_TO_DELETE} not found");

                // Waits on the dialog overlay so the refresh click below is not blocked by it.
                WebElementHelper.DetectLoadingOverlay(treeCommand.WaitableDriver, ".ui-dialog-content-overlay");

                IWebElement refreshElement = treeCommand.WaitableDriver.GetElementByCssSelector("div[data-component-name='ReportViewerPart'] a.gridrefresh", assertNotNull: false);
                FrameworkUnitTestAssertion.AssertNotNull(refreshElement, "Refresh button not found on report viewer.");
                refreshElement.Click();

                DeleteFolder(treeCommand);

                // The lambda is polled: returning null means try again, and any non-null value
                // ends the wait. Each poll that still finds the folder's details bar runs
                // DeleteFolder again, so the menu path repeats until the count reaches zero.
                object result = treeCommand.WaitableDriver.UntilWithoutTimeout((d) =>
                {
                    if (d is IJavaScriptExecutor jsExecutor)
                    {
                        // clone().children().remove().end().text() keeps only the element's own
                        // text and drops the text of its child elements, so the name is matched
                        // exactly.
                        object jsResult = jsExecutor.ExecuteScript(@"return $('div.designerDetailsTextBar').filter(function(){{return $.trim($(this).clone().children().remove().end().text())=='DummyFolderExtention'}}).length");
                        int resultCount = Convert.ToInt32(jsResult);
                        if (resultCount != 0)
                        {
                            DeleteFolder(treeCommand);
                            return null;
                        }
                        else
                        {
                            return "deleted";
                        }
                    }
                    // A driver that cannot run JavaScript never produces a result here, so polling
                    // continues.
                    return null;
                });

                // "deleted" is only a marker that the loop ended because the folder was gone.
                FrameworkUnitTestAssertion.AssertNotNull(result, $"Folder must be deleted after click on Delete Folder action");
            });
        }

        /// <summary>
        /// Deletes FOLDER_TO_DELETE through the UI: it right-clicks the folder's grid cell, hovers
        /// Manage to open its submenu, picks Delete Folder, confirms, and then reloads the page.
        /// The tree node is checked first so the grid step is not attempted for a folder that isn't
        /// shown.
        /// </summary>
        private void DeleteFolder(FolderTreeCommandHandler treeCommand)
        {
            IWebElement element = GeFolderToDelete(treeCommand);
            FrameworkUnitTestAssertion.AssertNotNull(element, $"Folder with name = {FOLDER_TO_DELETE} not found after clicking on refresh button present on report viewer");

            IWebElement folderExtentionElement = treeCommand.WaitableDriver.UntilWithoutTimeout(d => ((IJavaScriptExecutor)d).ExecuteScript(@"return $('.reportViewerData .dp-report-grid-viewer__row .dp-report-grid-viewer__cell').filter(function(){{return $.trim($(this).clone().children().remove().end().text())=='DummyFolderExtention'}})[0]", FOLDER_EXTENTION_NAME)) as IWebElement;
            FrameworkUnitTestAssertion.AssertNotNull(folderExtentionElement, $"Unable to find folder extention with name 'DummyFolderExtention'");
            folderExtentionElement.ContextClick();

            IWebElement manageActionHolder = treeCommand.WaitableDriver.UntilWithoutTimeout(d => ((IJavaScriptExecutor)d).ExecuteScript(@"return $('.menu-holder-base:visible li a').filter(function(){{return $.trim($(this).text())=='Manage'}})[0]")) as IWebElement;
            FrameworkUnitTestAssertion.AssertNotNull(manageActionHolder, "Manage action still not visible.");

            // The Delete Folder entry only appears in the submenu that hovering opens, so the
            // submenu is checked before the entry is searched for.
            manageActionHolder.Hover();

            IWebElement subActions = treeCommand.WaitableDriver.GetElementByCssSelector("ul.ActiveSubmenu:visible", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(subActions, "Unable to find Sub Actions after hover on Manage action.");

            IWebElement deleteActionElement = treeCommand.WaitableDriver.UntilWithoutTimeout(d => ((IJavaScriptExecutor)d).ExecuteScript(@"return $('span:visible').filter(function(){return $.trim($(this).html())=='Delete Folder'})[0]", FOLDER_EXTENTION_NAME)) as IWebElement;
            FrameworkUnitTestAssertion.AssertNotNull(deleteActionElement, "Unable to find 'Delete Folder' action.");
            deleteActionElement.Click();

            // Confirms the deletion in the dialog that the Delete Folder action opens.
            IWebElement deleteButton = treeCommand.WaitableDriver.GetElementByCssSelector(".dp-button:contains('DELETE FOLDER')", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(deleteButton, "Unable to find Ok button after click on 'Delete Folder' action.");
            deleteButton.Click();

            WebTestsHelper.WaitForSpinner(treeCommand.Driver);
            // The page is reloaded after deleting, so the next poll in the delete test reads a
            // freshly rendered grid.
            IWebElement refreshElement = treeCommand.WaitableDriver.GetElementByCssSelector(".dp-portal-topbar__refresh-page", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(refreshElement, "Refresh button not found for page.");
            WebTestsHelper.DoSafeFromStaling(treeCommand.WaitableDriver,
                () => { refreshElement.Click(); });
        }


        /// <summary>
        /// element is set only inside the callback, so if PerformActionOnNode never calls it the
        /// method returns null, which the callers assert against.
        /// </summary>
        private IWebElement GetNewlyAddedFolder(FolderTreeCommandHandler treeCommand)
        {
            IWebElement element = null;
            PageModels.HomePage page = new PageModels.HomePage(treeCommand.Driver);
            page.LeftPanel.FolderTree.PerformActionOnNode(FOLDER_EXTENTION_NAME, (e) =>
            {
                element = e;
            });
            return element;
        }

        private IWebElement GeFolderToDelete(FolderTreeCommandHandler treeCommand)
        {
            IWebElement element = null;
            PageModels.HomePage page = new PageModels.HomePage(treeCommand.Driver);
            page.LeftPanel.FolderTree.PerformActionOnNode(FOLDER_TO_DELETE, (e) =>
            {
                element = e;
            });
            return element;
        }

        private void RunFolderAdd(Action<FolderTreeCommandHandler> test)
        {
            WebTestRunner.RunTest(driver =>
            {
                // Clears leftovers from earlier runs first, so a node found afterwards can only
                // come from this run's flow.
                EnsureNoDummyExtention();
                FolderTreeCommandHandler treeCommand = new FolderTreeCommandHandler(driver);
                try
                {
                    WebElementHelper.RunFlow(driver, FOLDER_ID, ADD_FOLDER_EXTENTION_FLOW);
                    test(treeCommand);
                }
                finally
                {
                    EnsureNoDummyExtention();
                }
            });
        }

        private void RunFolderDelete(Action<FolderTreeCommandHandler> test)
        {
            WebTestRunner.RunTest(driver =>
            {
                //Add folder with extention
                Folder folder = new Folder(FOLDER_TO_DELETE, FOLDER_ID);
                // A new GUID gives each run its own folder ID instead of the one the constructor
                // sets up.
                folder.FolderID = Guid.NewGuid().ToString();
                folder.EntityDescription = string.Empty;
                Type type = TypeUtilities.FindTypeByFullName(EXTENTION_TYPE_NAME);
                var extData = Activator.CreateInstance(type) as AbstractEntityExtensionData;
                folder.ExtensionData = extData;
                // This behaviour type must match the one EnsureNoDummyExtention searches for, or
                // the folder would not be cleaned up.
                folder.FolderBehaviorType = "UnitTests.UITesting.Events.FolderChangeEvent.DummyFolderExtentionFolderBehavior";
                FolderService.Instance.Save(UserContextHolder.GetCurrent(), folder);

                FolderTreeCommandHandler treeCommand = new FolderTreeCommandHandler(driver);
                // Opens the parent folder before the test body, so the new folder is there when
                // the body looks for it.
                PageModels.HomePage page = new PageModels.HomePage(driver, FOLDER_ID, "List");
                page.WaitForPortalSpinner();
                try
                {
                    test(treeCommand);
                }
                finally
                {
                    EnsureNoDummyExtention();
                }

            });
        }

        private void EnsureNoDummyExtention()
        {
            // Finds every child of FOLDER_ID with the dummy behaviour type, whichever test created
            // it, and deletes each one.
            Folder[] folder = FolderService.Instance.GetFoldersByBehaviorType(UserContextHolder.GetCurrent(), FOLDER_ID, "UnitTests.UITesting.Events.FolderChangeEvent.DummyFolderExtentionFolderBehavior");
            foreach (Folder f in folder)
            {
                FolderService.Instance.DeleteFolder(UserContextHolder.GetCurrent(), f.FolderID, false);
            }

        }

        private class DummyFolderCommand : AbstractFolderTreeCommand
        {
            public DummyFolderCommand(string folderName, RemoteWebDriver driver) : base(folderName, driver)
            {
            }

            public override void Run(IWebElement element)
            {
            }
        }

    }
}
