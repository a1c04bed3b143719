/*
 * Supplies a folder behavior that gives a folder four fixed actions, together with browser tests
 * that click each action and check where it leads. The one-time setup creates the folder
 * ACTION-TEST-FOLDER with its behavior type set to ActionTestFolderBehavior, so the portal asks
 * that class for the folder's actions; every test relies on this folder. The two open-URL actions
 * marked Primary are clicked by category, while the other two keep the default display type and
 * are reached through the Secondary "All" menu.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.Folder_Behavior_Test
{
    public class ActionTestFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Returns the same four new actions on every call, whatever folder, proposed actions or
        /// types are passed in, so any default actions are replaced rather than added to.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            OpenUrlAction action = new OpenUrlAction("Open Absolute URL", "", "http://www.product-site.example");
            action.DisplayType = ActionDisplayType.Primary;
            actions.Add(action);
            // The target is the portal's own base URL; OpenRelativeUrl expects the window that
            // opens to show the Primary instance in /StudioH mode with My Apps selected.
            string url = PortalHelper.GetBaseUrl();
            OpenUrlAction action1 = new OpenUrlAction("Open Relative URL Only", "", url);
            action1.DisplayType = ActionDisplayType.Primary;
            actions.Add(action1);
            // This value is a query string only; OpenRelativeUrlWithParameter expects it under
            // /Primary/StudioH/, with the space sent as %20, for example FolderId=SYSTEM%20FOLDER.
            string url1 = "?folderId=SYSTEM FOLDER&pageName=System";
            actions.Add(new OpenUrlAction("Open Relative URL With Parameter", "", url1));
            // With PassEntityIdAsInput set, the flow receives the folder's ID as input, and
            // RunFlowWithPassEntityIdAsInput expects a label showing ACTION-TEST-FOLDER.
            actions.Add(new RunFlowAction("Run Flow With Entity ID", "", "80aa7606-4feb-11e5-8f7b-902b34cef3f9") { PassEntityIdAsInput = true });
            return actions.ToArray();
        }
    }

    [TestFixture]
    public class FolderBehaviorActionWebTest : BaseUnitTest
    {
        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();
            ORM<Folder> folderOrm = new ORM<Folder>();
            Folder actionFolder = folderOrm.Fetch("ACTION-TEST-FOLDER");
            if (actionFolder == null)
            {
                actionFolder = new Folder();
                actionFolder.EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21";
                actionFolder.FolderID = "ACTION-TEST-FOLDER";
                actionFolder.EntityName = "Testing Folder Action";
                // The behavior is stored as the type's full name, so renaming or moving
                // ActionTestFolderBehavior changes the value stored in any folder created
                // afterwards.
                actionFolder.FolderBehaviorType = typeof(ActionTestFolderBehavior).FullName;
                actionFolder.Store();
            }
        }

        [Test]
        public void OpenAbsoluteUrl()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage landingPage = new HomePage(driver, "ACTION-TEST-FOLDER", "Folder View");
                landingPage.WaitForPortalSpinner();
                PortalActionsBar portalActionsBar = new PortalActionsBar(landingPage);
                // The test waits up to 10 for the action bar, and then for its actions, before
                // clicking, so that the click does not hit a bar that is still loading.
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(10), "Fail: Portal action bar not loaded on 'ACTION-TEST-FOLDER' folder");
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionsLoadedWithWait(),
                "Fail: 'Open Absolute URL' Actions within the action bar is not loaded");

                portalActionsBar.ActionBar.ClickOnActionByCategory(Web.PageModels.PageControls.ActionCategory.Primary, "Open Absolute URL");
                // The absolute-URL action opens a new window, and the assertion checks that
                // window's URL; newWindow is closed at the end so it does not remain open.
                NewWindowPage newWindow = landingPage.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(newWindow.IsURLContains("product-site.example"),
                    string.Format("Fail : URL value does not matched. Actual URL '{0}' should contain 'product-site.example'.", landingPage.GetCurrentURL()));
                newWindow.Close();
            });
        }


        [Test]
        public void OpenRelativeUrl()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage landingPage = new HomePage(driver, "ACTION-TEST-FOLDER", "Folder View");
                landingPage.WaitForPortalSpinner();
                PortalActionsBar portalActionsBar = new PortalActionsBar(landingPage);
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(10), "Fail: Portal action bar not loaded on 'ACTION-TEST-FOLDER' folder");
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionsLoadedWithWait(),
                "Fail: 'Open Relative URL Only' Actions within the action bar is not loaded");

                portalActionsBar.ActionBar.ClickOnActionByCategory(Web.PageModels.PageControls.ActionCategory.Primary, "Open Relative URL Only");
                NewWindowPage newWindow = landingPage.SwitchToNextWindow();
                // After switching windows, a new HomePage is built on the same driver so that the
                // following checks read the page in the new window.
                landingPage = new HomePage(driver);
                FrameworkUnitTestAssertion.Assert(landingPage.IsURLContains("Primary"), "Fail: URL does not contain instance name primary");
                FrameworkUnitTestAssertion.Assert(landingPage.IsURLContains("/StudioH"), "Fail: URL does not open in 'StudioH' mode.");
                // The test allows up to 15 for the folder tree to select My Apps in the new
                // window.
                FrameworkUnitTestAssertion.Assert(landingPage.LeftPanel.FolderTree.IsFolderSelected("My Apps", 15), "My Apps folder does not selected on portal load");
                newWindow.Close();
            });
        }

        [Test]
        public void OpenRelativeUrlWithParameter()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                HomePage landingPage = new HomePage(driver, "ACTION-TEST-FOLDER", "Folder View");
                landingPage.WaitForPortalSpinner();
                PortalActionsBar portalActionsBar = new PortalActionsBar(landingPage);
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(10), "Fail: Portal action bar not loaded on 'ACTION-TEST-FOLDER' folder");
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionsLoadedWithWait(),
                "Fail: 'ALL' Actions within the action bar is not loaded");

                // This action has no Primary display type, so it is clicked from the "All" menu in
                // the Secondary category.
                portalActionsBar.ActionBar.ClickOnAction(Web.PageModels.PageControls.ActionCategory.Secondary, "All", "Open Relative URL With Parameter");
                NewWindowPage newWindow = landingPage.SwitchToNextWindow();
                landingPage = new HomePage(driver);
                // The expected URL is built from the test helper's base URL, so it matches only
                // when that helper and the portal agree on the host.
                string newUrl = Tests.Utilities.Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=SYSTEM%20FOLDER&pageName=System";
                FrameworkUnitTestAssertion.Assert(landingPage.IsURLContains(newUrl),
                    $"Portal got redirected to an incorrect URL.Expected URL is '{newUrl}' but portal redirected to '{landingPage.GetCurrentURL()}'");
                FrameworkUnitTestAssertion.AssertNotNull(landingPage.LeftPanel.FolderTree.IsFolderSelected("System", 10),
                    "The 'System' folder not found in new window after clicking on 'Open Relative URL With Parameter' action.");
                newWindow.Close();
            });
        }


        [Test]
        public void RunFlowWithPassEntityIdAsInput()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The folder opens in the "List" view here, unlike the other tests, which use
                // "Folder View".
                HomePage landingPage = new HomePage(driver, "ACTION-TEST-FOLDER", "List");
                landingPage.WaitForPortalSpinner();
                PortalActionsBar portalActionsBar = new PortalActionsBar(landingPage);
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(10), "Fail: Portal action bar not loaded on 'ACTION-TEST-FOLDER' folder");
                FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionsLoadedWithWait(),
                "Fail: 'ALL' Actions within the action bar is not loaded");

                portalActionsBar.ActionBar.ClickOnAction(Web.PageModels.PageControls.ActionCategory.Secondary, "All", "Run Flow With Entity ID");
                // The flow's form appears as a dialog once the spinner clears; the label must
                // eventually show the folder ID that the action passed in.
                landingPage.WaitUntilSpinnerGone();
                PageModels.Dialogs.FormDialog dialog = new PageModels.Dialogs.FormDialog(landingPage);
                var label = dialog.GetComponentByID<SilverLabel>("48af2be9-d3dc-4cea-b329-82d6ce1b0007");
                label.AssertUntilTextMatch("ACTION-TEST-FOLDER", "Label text does not matched");
            });
        }
    }
}
