/*
 * Prepares and cleans up service-catalog state for browser tests and checks the catalog and folder
 * trees on the page. Static helpers change the portal settings that hide the workflow catalog and
 * set its root folder, then save them. Others create flow-backed catalog items and delete the
 * items carrying the two test names from three fixed folders. Private helpers find the tree
 * elements through the CSS selector constants and compare element heights.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;
using TorveNor.ServiceLayer.Utilities;
using Image = TorveNor.ServiceLayer.Services.Image.ImageInfo;

using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Interactions;
using System;

namespace JaltaTec.UnitTests.Web
{
    internal class ServiceCatalogTreeWebTest
    {
        private const string SIMPLE_FLOW = "7acfb954-a861-11e4-9f9e-005056c00008";
        private const string ADD_IMAGE_ID = "SHARED IMAGES FOLDER.basic_foun.24x24.plain|add.png";
        private const string SERVICE_CATALOG_TREE_SECTION_SELECTOR = ".service-catelog";
        private const string SERVICE_CATALOG_TREE_HEADER_SELECTOR = ".panel-tree-header";
        private const string SERVICE_CATALOG_TREE_SELECTOR = ".service-catelog-tree";
        /// <summary>
        /// The :not('.service-catelog') part keeps the folder-tree selectors from matching an open
        /// service-catalog section.
        /// </summary>
        private const string FOLDER_TREE_SECTION_SELECTOR = ".nav-item.open:not('.service-catelog')";
        private const string FOLDER_TREE_SELECTOR = ".nav-item.open:not('.service-catelog') .submenu";
        private const string ACTION_BUTTON_SELECTOR = ".nav-item.open:not('.service-catelog') .pin-folder-div";
        /// <summary>
        /// Cleanup deletes an item only when its name equals one of these two values, so items
        /// created under other names survive.
        /// </summary>
        private const string CATLOG_1_NAME = "Run Flow item";
        private const string CATLOG_2_NAME = "Run Another Flow item";

        /// <summary>
        /// Changes HideWorkflowCatalog on the internal portal settings and then saves module
        /// settings; SetDefaultWorkflowCatalogFolder follows the same change-then-save order.
        /// </summary>
        public static void SetHideWorkflowCatalog(bool hideCatalog)
        {
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
            portalSettings.HideWorkflowCatalog = hideCatalog;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        public static void SetDefaultWorkflowCatalogFolder(string folderId)
        {
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
            portalSettings.RootWorkflowCatalogItems = folderId;
            // A non-empty folder id also unhides the catalog, while null or empty is stored as
            // given and leaves HideWorkflowCatalog as it was.
            if (!string.IsNullOrEmpty(folderId))
            {
                portalSettings.HideWorkflowCatalog = false;
            }
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        /// <summary>
        /// Creates a catalog item that runs the given flow in folderId, shown on mobile, and saves
        /// it under the current user context. The image may be left null.
        /// </summary>
        public static void AddFlowCatalogItem(
            string folderId,
            string flowId,
            string name,
            Image image = null)
        {
            ServiceCatalogItem catalogItem = new ServiceCatalogItem();
            catalogItem.EntityName = name;
            catalogItem.Handler = new FlowServiceCatalogItemHandler(flowId);
            catalogItem.EntityFolderID = folderId;
            catalogItem.ImageInfo = image;
            catalogItem.ShowOnMobile = true;
            ServiceCatalogService.Instance.Save(UserContextHolder.GetCurrent(), catalogItem);
        }

        private static void RemoveAllServiceCatalogItemsFromFolder(string folderId)
        {
            ServiceCatalogItem[] items = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(
                UserContextHolder.GetCurrent(),folderId);

            // A null result means there is nothing to delete, so the loop is skipped.
            if (items == null)
                return;

            foreach (ServiceCatalogItem item in items)
            {
                // The name comparison is exact and case-sensitive, so an item named run flow item
                // stays, while every item with a matching name is deleted, duplicates included.
                if (item.EntityName == CATLOG_1_NAME 
                    || item.EntityName == CATLOG_2_NAME)
                {
                    ServiceCatalogService.Instance.Delete(UserContextHolder.GetCurrent(),item.ServiceCatalogId);
                }
            }
        }

        /// <summary>
        /// Cleans only the three listed folders, so test items in any other folder are left behind.
        /// </summary>
        public static void RemoveAllServiceCatalogItems()
        {
            RemoveAllServiceCatalogItemsFromFolder("SERVICE CATALOG DEFAULT FOLDER");
            RemoveAllServiceCatalogItemsFromFolder("SERVICE CATALOG GENERAL FOLDER");
            RemoveAllServiceCatalogItemsFromFolder("SERVICE CATALOG ADMINISTRATION SERVICE FOLDER");
        }

        private static void AssertFolderTreeSize(RemoteWebDriver driver)
        {
            // Each lookup builds its own 60-second wait, and the section must be found before the
            // tree inside it is searched for.
            var folderTreeSectionElement = WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByCssSelector(FOLDER_TREE_SECTION_SELECTOR, false);
            FrameworkUnitTestAssertion.AssertNotNull(folderTreeSectionElement, "Fail: Folder tree container not found.");
            var folderTreeElement = WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByCssSelector(FOLDER_TREE_SELECTOR, false);
            FrameworkUnitTestAssertion.AssertNotNull(folderTreeElement, "Fail: Folder tree not found");

            double folderTreeSectionHeight = folderTreeSectionElement.Size.Height;
            double folderTreeHeight = folderTreeElement.Size.Height;

            // Passes when the tree fits in its section: a 400 px section with a 380 px tree
            // passes, and a 420 px tree fails.
            FrameworkUnitTestAssertion.Assert((folderTreeSectionHeight >= folderTreeHeight), "Action button is outside viewport");
        }

        private IWebElement FindAndAssertCatalogTree(RemoteWebDriver driver, string message)
        {
            // The caller's message is used only when the section is missing; a missing tree inside
            // it is reported with its own fixed message.
            driver.FindAndAssertElement(By.CssSelector(SERVICE_CATALOG_TREE_SECTION_SELECTOR), message);
            IWebElement catalogTree =
                driver.FindAndAssertElement(By.CssSelector(SERVICE_CATALOG_TREE_SELECTOR), "ServiceCatalog tree not found");
            return catalogTree;
        }
    }
}
