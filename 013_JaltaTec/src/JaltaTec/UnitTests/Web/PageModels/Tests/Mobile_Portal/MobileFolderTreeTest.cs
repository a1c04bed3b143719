/*
 * Browser-driven tests for the mobile portal's left-panel folder tree. Each test logs in, then
 * changes server-side state directly: a root folder's ShowInUserPortal flag through its Store
 * method, Favorite records and their ShowOnMobile flag through ORM<Favorite>, and PageData
 * DisplayPlatforms through ORM<PageData>. It then reloads Studio or mobile pages and asserts what
 * the header, pinned list or folder tree shows. After every navigation or refresh a new page
 * object is built before it is queried. Each test's finally block reverts the favorites, folder
 * flags and page data it may have changed, so later tests start from the default state.
 */
using System;
using System.Net.Http;

using Newtonsoft.Json;

using NUnit.Framework;

using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data_Control;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services;
using TorveNor.Data.ORMapper;
using NUnit.Framework.Legacy;
using TorveNor.Tests;
using TorveNor.ServiceLayer;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    /// <summary>
    /// Files these tests under the mobile portal folder-tree category so they can be selected as a
    /// group.
    /// </summary>
    [FrameworkUnitTestCategory("Mobile Portal", "Folder Tree")]
    [TestFixture]
    public class MobileFolderTreeTest : BaseUnitTest
    {
        /// <summary>
        /// Hides Inbox from the user portal and makes User Test Folder a mobile favorite, expecting
        /// the bare /M URL to land on that favorite. It then reverts both changes and expects /M to
        /// land on Inbox again.
        /// </summary>
        [Test]
        public void HideDefaultFolderTest()
        {
            // Every step runs inside the callback that receives the browser driver, so the page
            // objects and the service calls share one test run.
            WebTestRunner.RunTest(
            driver=> 
            {
                // The session context is reused for every service call below. Both folders are
                // looked up by root name, so they must already exist for the logged-in user.
                SessionUserContext testUser = JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext();
                TorveNor.ServiceLayer.Services.Folder.Folder inboxFolder = FolderService.Instance.GetRootFolderByName(testUser, "Inbox");
                TorveNor.ServiceLayer.Services.Folder.Folder userTestFolder = FolderService.Instance.GetRootFolderByName(testUser, "User Test Folder");
                // Left null until the favorite is actually created, so the finally block can tell
                // whether there is a record to reset.
                TorveNor.ServiceLayer.Services.Favorite fav1 = null;
                ORM<Favorite> ORM = new ORM<Favorite>();
                // Opens Inbox's MyTaskList page directly to set the baseline: before any change,
                // Inbox is the folder shown in the header.
                MobileHomePage mobile = new MobileHomePage(driver,"INBOX_FOLDER_ID","MyTaskList");
                mobile.WaitUntilSpinnerGone();
                mobile.TopBar.AssertHeaderTitle("Inbox", "Fail: On portal load not getting expected title on topbar's header.");
                try
                {
                    // Stored immediately so the next page load sees Inbox as hidden.
                    inboxFolder.ShowInUserPortal = false;
                    inboxFolder.Store();
                    // Requests the same Inbox page again now that Inbox is hidden, and calls the
                    // error-page check on it.
                    mobile = new MobileHomePage(driver, new HomePageOptions {FolderId = "INBOX_FOLDER_ID", PageName = "MyTaskList"});
                    mobile.IsErrorPageDisplayed();
                    // The favorite ties the test account to User Test Folder. ShowOnMobile is set
                    // before the store, so the saved record is already visible to the mobile
                    // portal.
                    fav1 = new Favorite(
                        testUser.GetAccount().AccountID,
                        userTestFolder.FolderID
                    );
                    fav1.ShowOnMobile = true;
                    ORM.Store(fav1);
                    // Confirms through the service layer that the favorite exists before relying
                    // on it in the UI.
                    FrameworkUnitTestAssertion.Assert(
                        FolderService.Instance.FolderInFavorites(testUser, userTestFolder.FolderID),
                        "Fail:'User Test Folder' root folder is added to favorite. "
                    );
                    // The bare /M URL names no folder, so the portal chooses the landing folder
                    // itself. With Inbox hidden, the header is expected to show the mobile
                    // favorite instead.
                    mobile.NavigateToURL($"{JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl()}/M");
                    mobile.WaitUntilSpinnerGone();
                    // Rebuilt after navigation so the page object reads the newly loaded page
                    // rather than the previous one.
                    mobile = new MobileHomePage(driver);
                    mobile.TopBar.AssertHeaderTitle("User Test Folder",
                        "Fail: When navigating to portal, after adding 'User Test Folder' to favorite " +
                        "and showing it on mobile, not getting expected title on topbar's header.");
                    // Opening the folder menu from the top bar is what reveals the left panel;
                    // both checks below depend on it.
                    mobile.TopBar.ClickOnFolderDec();
                    FrameworkUnitTestAssertion.Assert(
                        mobile.LeftPanel.IsDisplayed(),
                        "Fail: After clicking on folder dec icon present on top bar, left panel is not displayed. "
                    );
                    FrameworkUnitTestAssertion.Assert(
                        mobile.LeftPanel.FolderTree.HasFolder("User Test Folder"),
                        "Fail: 'User Test Folder' folder is not displayed on left panel's folder tree, even after " +
                        "adding it to favorite and showing it on mobile portal."
                    );
                    // Undoes the setup: clears ShowOnMobile, removes the favorite and restores
                    // Inbox. It then repeats the /M navigation to prove the landing folder falls
                    // back to Inbox.
                    fav1.ShowOnMobile = false;
                    ORM.Store(fav1);
                    FolderService.Instance.RemoveFolderFromFavorites(testUser, userTestFolder.FolderID);               
                    inboxFolder.ShowInUserPortal = true;
                    inboxFolder.Store();
                    mobile.NavigateToURL($"{JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl()}/M");
                    mobile.WaitUntilSpinnerGone();
                    mobile = new MobileHomePage(driver);
                    mobile.TopBar.AssertHeaderTitle("Inbox", "Fail: When navigating to portal after setting 'Inbox' root folder's " +
                        "visibility on portal to true then not getting expected title on topbar's header.");
                    mobile.TopBar.ClickOnFolderDec();
                    FrameworkUnitTestAssertion.Assert(
                        mobile.LeftPanel.IsDisplayed(),
                        "Fail: After clicking on folder dec icon present on top bar, left panel is not displayed. "
                    );
                    FrameworkUnitTestAssertion.Assert(
                        mobile.LeftPanel.FolderTree.HasFolder("Inbox"),
                        "Fail: 'Inbox' folder is not displayed on left panel's folder tree, even after making it visible on portal."
                    );

                }
                finally
                {
                    // Restores Inbox only if it is still hidden, which happens when a step fails
                    // between hiding it and the normal restore.
                    if (inboxFolder.ShowInUserPortal==false)
                    {
                        inboxFolder.ShowInUserPortal = true;
                        inboxFolder.Store();
                    }
                    // The favorite flag is reset only when the record was created. The removal
                    // call runs regardless, even when the main path already removed the favorite.
                    if (fav1 != null)
                    {
                        fav1.ShowOnMobile = false;
                        ORM.Store(fav1);
                    }
                    FolderService.Instance.RemoveFolderFromFavorites(testUser, userTestFolder.FolderID);
                }
            }
            );
        }

        /// <summary>
        /// Checks how the ShowOnMobile flag affects the mobile tree. A favorited 'Unit Tests' stays
        /// off the mobile tree even with the flag set, while User Test Folder follows its flag.
        /// Then a page in User Test Folder appears on mobile only once 'Mobile' is among its
        /// display platforms.
        /// </summary>
        [Test]
        public void ShowOnMobilePropertyTest()
        {
            WebTestRunner.RunTest(
               driver =>
               {
                   SessionUserContext testUser = JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext();
                   TorveNor.ServiceLayer.Services.Folder.Folder userTestFolder = FolderService.Instance.GetRootFolderByName(testUser, "User Test Folder");
                   TorveNor.ServiceLayer.Services.Folder.Folder unitTestsFolder = FolderService.Instance.GetRootFolderByName(testUser, "Unit Tests");
                   // Both favorites and the page data start null so the finally block cleans up
                   // only what was created. Two ORM instances are needed because favorites and
                   // page data are separate entity types.
                   TorveNor.ServiceLayer.Services.Favorite fav1 = null;
                   TorveNor.ServiceLayer.Services.Favorite fav2 = null;
                   PageData pageData = null;
                   ORM<Favorite> ORM = new ORM<Favorite>();
                   ORM<PageData> ORM2 = new ORM<PageData>();
                   try
                   {
                       //Log in to studio as admin and check the default favorite folders
                       LoginPage login = new LoginPage(driver);
                       // Logs in through the login page with admin credentials. The header check
                       // below waits up to 10 seconds for the Studio title.
                       HomePage studio = login.DoLogin("admin@portal.example", "admin");
                       studio.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                       studio.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal when logged in with admin credential", 10);
                       // The baseline pinned list must be exactly Inbox, which relies on earlier
                       // tests having removed their favorites.
                       studio.LeftPanel.PinnedFolder.AssertFoldersNames(new string[] { "Inbox" }, "Fail: Not getting expacted default favorite folder on studio portal.");


                       //Navigate to studion and Add 'Unit Tests' designerproject to favorite 
                       fav1 = new Favorite(
                           testUser.GetAccount().AccountID,
                          unitTestsFolder.FolderID
                        );
                       // Unit Tests is favorited with ShowOnMobile true, so the mobile check below
                       // isolates the effect of the folder itself rather than the flag.
                       fav1.ShowOnMobile = true;
                       ORM.Store(fav1);
                       // A refresh plus a fresh HomePage is needed before the pinned list reflects
                       // the newly stored favorite.
                       studio.RefreshBrowser();
                       studio.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                       studio = new HomePage(driver);
                       // The ToLower call only puts "designer project" into the failure message.
                       studio.LeftPanel.PinnedFolder.AssertFoldersNames(new string[] { "Inbox", "Unit Tests" }, $"Fail: After adding 'Unit Tests' {"Designer Project".ToLower()} to favorite, not getting expacted favorite folder on studio portal");
                       studio.NavigateToURL(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/M");
                       MobileHomePage mobile = new MobileHomePage(driver);
                       mobile.WaitUntilSpinnerGone();
                       mobile.TopBar.ClickOnFolderDec();
                       FrameworkUnitTestAssertion.Assert(
                           mobile.LeftPanel.IsDisplayed(),
                           "Fail: After clicking on folder dec icon present on top bar, left panel is not displayed. "
                       );
                       // Expects Unit Tests to be absent even though its favorite has ShowOnMobile
                       // true; the message treats it as a designer project.
                       FrameworkUnitTestAssertion.Assert(
                              !mobile.LeftPanel.FolderTree.HasFolder("Unit Tests"),
                              $"Fail: 'Unit Tests' {"Designer Project".ToLower()} is displayed on left panel's folder tree."
                       );


                       //Remove 'Unit Tests' from favorites and add 'User Test Folder' with ShowOnMobile set to false
                       fav1.ShowOnMobile = false;
                       ORM.Store(fav1);
                       FolderService.Instance.RemoveFolderFromFavorites(testUser, unitTestsFolder.FolderID);

                       fav2 = new Favorite(
                           testUser.GetAccount().AccountID,
                           userTestFolder.FolderID
                        );

                       fav2.ShowOnMobile = false;
                       ORM.Store(fav2);
                       // Returns from mobile to Studio through the /StudioH URL.
                       mobile.NavigateToURL(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/StudioH");
                       studio = new HomePage(driver);
                       studio.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                       // Studio pins User Test Folder even though its ShowOnMobile is false; only
                       // the mobile tree is expected to hide it.
                       studio.LeftPanel.PinnedFolder.AssertFoldersNames(new string[] { "Inbox", "User Test Folder" }, $"Fail: After adding 'User Test Folder' folder to favorite, not getting expacted favorite folder on studio portal");
                       studio.NavigateToURL(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/M");
                       mobile = new MobileHomePage(driver);
                       mobile.WaitUntilSpinnerGone();
                       mobile.TopBar.ClickOnFolderDec();
                       FrameworkUnitTestAssertion.Assert(
                               !mobile.LeftPanel.FolderTree.HasFolder("User Test Folder"),
                              "Fail: 'User Test Folder' folder is displayed on left panel's folder tree even after passing value as false " +
                              "to its 'Show On Mobile' property."
                        );
                       // Only the flag changes between this check and the previous one, so the
                       // folder appearing after the refresh is attributable to ShowOnMobile alone.
                       fav2.ShowOnMobile = true;
                       ORM.Store(fav2);
                       mobile.RefreshBrowser();
                       mobile = new MobileHomePage(driver);
                       mobile.WaitUntilSpinnerGone();
                       mobile.TopBar.ClickOnFolderDec();
                       FrameworkUnitTestAssertion.Assert(
                               mobile.LeftPanel.FolderTree.HasFolder("User Test Folder"),
                              "Fail: 'User Test Folder' folder is not displayed on left panel's folder tree even after passing value as true " +
                              "to its 'Show On Mobile' property."
                        );

                       //Add page to 'User Test Folder' and hide it from mobile portal
                       pageData = new PageData();
                       pageData.EntityName = "DemoPageData";
                       pageData.PageDataID = WebTestsHelper.GetUniqueText("PageData");
                       pageData.ConfigurationStorageID = "1b8ba3c4-a9cc-11e8-b112-e0d55e9239a6";
                       pageData.EntityFolderID = userTestFolder.FolderID;
                       pageData.DisplayPlatforms = new string[] {"Computer","Tablet" };
                       ORM2.Store(pageData);
                       // Opens User Test Folder's folder view in Studio. It checks that the folder
                       // is the selected tree node and that the page name appears in the
                       // navigation bar.
                       studio = new HomePage(driver, userTestFolder.FolderID, "Folder View");
                       studio.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                       FrameworkUnitTestAssertion.Assert(
                         studio.LeftPanel.FolderTree.SelectedNode == "User Test Folder",
                          $"Fail: 'User Test Folder' node is not displayed as selected on folder tree, when navigating on its folder view, getting selected folder as '{studio.LeftPanel.FolderTree.SelectedNode}'"
                      );
                       FrameworkUnitTestAssertion.Assert(
                           studio.TopBar.NavigationBar.IsPagePresent(pageData.EntityName),
                          $"Fail: '{pageData.EntityName}' page is not present on breadcrumb of 'User Test Folder' ."
                      );
                      



                       //Check in mobile portal
                       mobile = new MobileHomePage(driver, userTestFolder.FolderID, "Folder View");
                       mobile.WaitUntilSpinnerGone();
                       mobile.TopBar.AssertHeaderTitle("User Test Folder", $"Fail: After navigating to  UserTestFolder's folder view, not getting expected title on top bar's header.");
                       mobile.TopBar.ClickOnFolderDec();
                       FrameworkUnitTestAssertion.Assert(
                           !mobile.LeftPanel.FolderTree.HasPage(pageData.EntityName),
                          $"Fail: {pageData.EntityName}' page is displayed on left panel's folder tree, when not passing 'Mobile ' as display platforms for its pagedata."
                       );
                       // Adding 'Mobile' and refreshing should make the page appear; this is the
                       // only difference from the check above.
                       pageData.DisplayPlatforms = new string[] { "Computer","Tablet","Mobile"};
                       ORM2.Store(pageData);
                       mobile.RefreshBrowser();
                       mobile = new MobileHomePage(driver);
                       mobile.WaitUntilSpinnerGone();
                       mobile.TopBar.ClickOnFolderDec();
                       FrameworkUnitTestAssertion.Assert(
                           mobile.LeftPanel.FolderTree.HasPage(pageData.EntityName),
                          $"Fail: '{pageData.EntityName}' page is not displayed on left panel's folder tree, when passed 'Mobile 'as display platforms for its pagedata."
                       );
                       // Opens the page from the mobile tree and waits for it to finish loading.
                       mobile.LeftPanel.FolderTree.OpenPage(pageData.EntityName);
                       mobile.WaitUntilSpinnerGone();

                       var pageDataText1 = studio.GetComponentByID<FolderDataTextBlock>("e3876f3d-e124-4d0f-910c-8268ab9c7d15");
                       var pageDataText2 = studio.GetComponentByID<FolderDataTextBlock>("45067cb3-af63-4546-a9a7-8af97ed1d49f");
                       var pageDataText3 = studio.GetComponentByID<FolderDataTextBlock>("8b0d54d3-7489-423a-b121-3f7bb2060abc");

                   }
                   finally
                   {
                       // Each favorite's flag is reset only if that favorite was created. Removal
                       // runs for both folders regardless, and the page data is deleted by its id
                       // only if it was created.
                       if (fav1 != null)
                       {
                           fav1.ShowOnMobile = false;
                           ORM.Store(fav1);
                       }
                       FolderService.Instance.RemoveFolderFromFavorites(testUser, unitTestsFolder.FolderID);
                       if (fav2 != null)
                       {
                           fav2.ShowOnMobile = false;
                           ORM.Store(fav2);
                       }
                       FolderService.Instance.RemoveFolderFromFavorites(testUser, userTestFolder.FolderID);
                       if (pageData != null)
                       {
                           ORM2.Delete(pageData.PageDataID);
                       }
                   }
               }
            );
        }

        /// <summary>
        /// Exercises the mobile left-panel search. The filter must match User Test Folder and
        /// exclude Inbox, and the search text must survive opening a folder. A nonsense search must
        /// match nothing, and clearing the search must restore the catalog and the full tree.
        /// </summary>
        [Test]
        public void SearchBarTest()
        {
            WebTestRunner.RunTest(
                driver =>
                {
                    SessionUserContext testUser = JaltaTec.UnitTests.Tests.Utilities.Helpers.LoginAndGetSessionUserContext();
                    TorveNor.ServiceLayer.Services.Folder.Folder userTestFolder = FolderService.Instance.GetRootFolderByName(testUser, "User Test Folder");                   
                    ORM<Favorite> ORM = new ORM<Favorite>();
                    // The favorite is stored before the try block, so the finally block can reset
                    // it without a null check.
                    Favorite fav = new Favorite(
                             testUser.GetAccount().AccountID,
                            userTestFolder.FolderID
                          );
                    fav.ShowOnMobile = true;
                    ORM.Store(fav);
                    try
                    {
                        //Search for searched folders
                        MobileHomePage mobile = new MobileHomePage(driver,"INBOX_FOLDER_ID","MyTaskList");
                        mobile.WaitUntilSpinnerGone();
                        mobile.TopBar.ClickOnFolderDec();
                        FrameworkUnitTestAssertion.Assert(
                            mobile.LeftPanel.IsDisplayed(),
                            "Fail: After clicking on folder dec icon present on top bar, left panel is not displayed. "
                        );
                        FrameworkUnitTestAssertion.Assert(
                            mobile.LeftPanel.FolderTree.HasFolder("User Test Folder"),
                            "Fail: 'User Test Folder' folder is not displayed on left panel's folder tree even after passing value as true " +
                            "to its 'Show On Mobile' property."
                        );

                        FrameworkUnitTestAssertion.Assert(
                            mobile.LeftPanel.FolderTree.HasFolder("Inbox"),
                            "Fail: Default 'Inbox' folder is not displayed on left panel's folder tree."
                        );

                        // Setting the search text filters the tree: 'User Test' matches User Test
                        // Folder but not Inbox.
                        mobile.LeftPanel.SearchText = "User Test";
                        FrameworkUnitTestAssertion.Assert(
                                mobile.LeftPanel.FolderTree.HasFolder("User Test Folder"),
                                "Fail: 'User Test Folder' folder is not displayed on left panel's folder tree, when " +
                                "searching for 'User Test' on left panel ."
                        );

                        FrameworkUnitTestAssertion.Assert(
                              !mobile.LeftPanel.FolderTree.HasFolder("Inbox"),
                              "Fail: 'Inbox' folder is displayed on left panel's folder tree, when " +
                              "searching for 'User Test' on left panel ."
                        );
                        // Opening the folder from the filtered tree must update the header to that
                        // folder.
                        mobile.LeftPanel.FolderTree.OpenFolder("User Test Folder");
                        mobile.WaitUntilSpinnerGone();
                        mobile.TopBar.AssertHeaderTitle("User Test Folder", "Fail: After search when clicking on 'User Test Folder' not getting expected title on topbar's header.");

                        // The report viewer part is found by its component id and switched to text
                        // mode, whose loaded state is then asserted.
                        var pageData = mobile.GetComponentByID<MobileReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                        pageData.ReportViewer.ReportViewMode = MobileReportViewMode.Text;
                        FrameworkUnitTestAssertion.Assert(
                            pageData.ReportViewer.TextView.IsLoaded(),
                            "Fail: 'User Test Folder' is not loaded with default text view."
                        );
                        // Reopening the panel after navigating must still show the earlier search
                        // text.
                        mobile.TopBar.ClickOnFolderDec();
                        FrameworkUnitTestAssertion.Assert(
                            mobile.LeftPanel.IsDisplayed(),
                            "Fail: After clicking on folder dec icon present on top bar, left panel is not displayed. "
                        );

                        mobile.WaitUntilSpinnerGone();
                        FrameworkUnitTestAssertion.Assert(
                                mobile.LeftPanel.SearchText == "User Test",
                                "Fail: Not getting expected text inside search bar when clicked on searched folder, expected " +
                                "search text as 'User Test' but getting " +
                                $"'{mobile.LeftPanel.SearchText}' "
                        );

                        // Clearing is verified with a wait of up to 5 seconds, because the search
                        // box may not be empty immediately.
                        mobile.LeftPanel.ClearSearch();

                        FrameworkUnitTestAssertion.Assert(
                             mobile.LeftPanel.IsSearchTextCleared(TimeSpan.FromSeconds(5)),
                             $"Fail: Search bar is not cleared after clicking on cross icon, expected empty search text but getting " +
                             $"'{mobile.LeftPanel.SearchText}' "
                        );


                        // A string matching no folder must leave the tree with zero folders.
                        mobile.LeftPanel.SearchText = "12345asdv";
                        mobile.LeftPanel.FolderTree.AssertFolderCount(0,"Fail: Not getting expected folder count after searching for '12345asdv' on left panel ");

                        mobile.LeftPanel.ClearSearch();

                        FrameworkUnitTestAssertion.Assert(
                             mobile.LeftPanel.IsSearchTextCleared(TimeSpan.FromSeconds(5)),
                             $"Fail: Search bar is not cleared after clicking on cross icon, expected empty search text but getting " +
                             $"'{mobile.LeftPanel.SearchText}' "
                        );
                        // After clearing, the workflow catalog must reappear. The folder count
                        // must return to 2, matching the Inbox and User Test Folder entries
                        // asserted earlier.
                        FrameworkUnitTestAssertion.Assert(
                           mobile.LeftPanel.WorkflowCatalog.IsDisplayed(),
                           "Fail: After clearing search text workflow catelogs are not displayed on left panel."
                       );




                        mobile.LeftPanel.FolderTree.AssertFolderCount(2, "Fail: Not getting expected folder count after clearing search text on left panel. ");

                    }
                    finally
                    {
                        // Always un-flags and removes the favorite so the next test starts with
                        // only Inbox pinned.
                        fav.ShowOnMobile = false;
                        ORM.Store(fav);
                        FolderService.Instance.RemoveFolderFromFavorites(testUser, userTestFolder.FolderID);
                    }
                }
            );
        }
    }
}
