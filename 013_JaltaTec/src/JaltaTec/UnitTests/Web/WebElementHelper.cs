/*
 * Drives a Selenium browser session against the portal UI for tests. Elements are mostly found by
 * running jQuery snippets through the driver, then clicked, hovered or typed into, and checked
 * with FrameworkUnitTestAssertion using messages that name what was missing. Most lookups poll a
 * WebDriverWait through UntilWithoutTimeout: a null or false result means keep polling, and a
 * later assertion turns a result that never arrived into a test failure. Many helpers first close
 * the notification box or wait for #loading-overlay to vanish, so clicks are not blocked. A few
 * methods skip the browser and call platform services directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Portal;
using JaltaTec.UnitTests.Web.PageModels.Portal.TopBar;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Common;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using Welnotec.Components.Page.ReportViewer;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Stateless helper class; every member is static and works only on the driver, wait or
    /// elements passed in, so tests can call these helpers in any order, as long as the page is
    /// already in the state the helper expects.
    /// </summary>
    public static class WebElementHelper
    {

        /// <summary>
        /// Closes any visible notifications before clicking, because an open notification box can
        /// sit over the toolbar; both steps get their own 60-second wait from WebTestsHelper.
        /// </summary>
        public static void PortalToolBarActions(RemoteWebDriver driver)
        {
            CheckNotification(WebTestsHelper.GetWaitableDriver(driver, 60), driver);
            // The Actions entry is looked up only after CheckNotification has returned, so the
            // click hits the toolbar and not a notification.
            IWebElement element = WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByCssSelector("#PortalToolbar-Actions");
            FrameworkUnitTestAssertion.AssertNotNull(element, "Unable to find Actions on Portal Tool Bar.");
            element.Click();
        }

        /// <summary>
        /// Hovering rather than clicking is what opens the Add submenu, so callers hover here
        /// before choosing a submenu entry such as the one PortalToolBarAtRootActionHover finds.
        /// </summary>
        public static void PortalToolBarAddActionHover(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            // Matches the trimmed inner HTML of the span against "Add" exactly, and excludes the
            // folder action list so the folder context menu's own Add entry is not picked.
            IWebElement element = GetElementFilterByContent(waitableDriver, ".menu-container:not(.folder-action-list) li a.ShowSubmenu span.Action-text-center", "Add");
            FrameworkUnitTestAssertion.AssertNotNull(element, "Unable to find Add action.");
            Actions actions = new Actions(driver);
            actions.MoveToElement(element).Perform();
        }

        /// <summary>
        /// Fills the text box of the open add-folder dialog, then waits until the dialog shows no
        /// validation error, and for a root folder also ticks the root checkbox; call it after the
        /// dialog is open and before AddFolderOkButton.
        /// </summary>
        public static void AddFolderInput(WebDriverWait waitableDriver, string folderName, bool isRootFolder = false)
        {
            // Finds the first text input in the dialog that contains a title span; polling
            // continues while the script returns nothing.
            IWebElement element =
                waitableDriver.UntilWithoutTimeout(
                    d => (d as IJavaScriptExecutor)?.ExecuteScript("return $('span.ui-dialog-title').closest('div.ui-dialog').find('input[type=\"text\"]')[0]") as
                        IWebElement);

            FrameworkUnitTestAssertion.AssertNotNull(element, "Unable to find input to add Folder.");
            // Clearing first means any text already in the field does not stay in front of the new
            // folder name.
            element.Clear();
            element.SendKeys(folderName);
            // The lambda returns null while any .vi-bl-error element exists inside a dialog, which
            // keeps the wait polling; once the count is 0 it returns a non-null marker string that
            // ends the wait.
            string elementVisible = waitableDriver.UntilWithoutTimeout(d =>
            {
                if ((d as IJavaScriptExecutor) != null)
                {
                    var script = "return $('.ui-dialog .vi-bl-error').length";
                    object searchValue = (d as IJavaScriptExecutor).ExecuteScript(script);
                    if (Convert.ToInt32(searchValue) != 0) // ele vi-bl-error -> visible error message
                    {
                        return null;
                    }
                    return "validation disappear";
                }
                return null;
            });

            // If errors never went away, elementVisible stays null and this assertion fails the
            // test.
            FrameworkUnitTestAssertion.AssertNotNull(elementVisible, "Fail :  Validation on input element is visible on add folder dialog.");
            if (isRootFolder)
            {
                // The root checkbox is toggled by clicking its label, so calling this twice on the
                // same dialog would untick it again.
                IWebElement element2 = waitableDriver.GetElementByCssSelector(".ui-dialog .booleditor label");
                FrameworkUnitTestAssertion.AssertNotNull(element2, "Fail : Checkbox for root folder not found on add folder dialog.");
                element2.Click();
            }
        }

        /// <summary>
        /// Returns the CSS background-position string a centered background reports: "50%" when the
        /// driver's browser name is exactly "internet explorer", and "50% 50%" for any other
        /// browser; TestHorizontalAndVerticalAlignedImage compares against this with exact string
        /// equality.
        /// </summary>
        public static string GetCenterBackgrounPosition(RemoteWebDriver driver)
        {
            var name = CapabilitiesHandling.GetBrowserName(driver.Capabilities);
            if (name.Equals("internet explorer"))
                return "50%";
            else
                return "50% 50%";
        }

        /// <summary>
        /// Sets a dropdown inside parent to the item whose text contains type. Nothing happens if
        /// the button text already contains type (a substring test), so choosing "Map" while
        /// "Mapping" is shown does no click.
        /// </summary>
        internal static void SelectCommonDropdownItem(WebDriverWait waitableDriver, string type, IWebElement parent)
        {
            IWebElement dropDown = waitableDriver.GetElementByCssSelector(parent, ".dpc-pick-button");
            if (!dropDown.Text.Contains(type))
            {
                dropDown.Click();
                // After opening the dropdown, waits for the first callout section that is not
                // stale, is displayed, and is not the property-grid layer, because that layer uses
                // the same section selector and would otherwise match first.
                IWebElement section = waitableDriver.UntilWithoutTimeout(d =>
                {
                    var sections = d.FindElements(By.CssSelector(new CalloutLayer().SectionCssSelector));
                    return sections.FirstOrDefault(s => !s.IsStale() && s.Displayed && !s.HasClass("dp-property-grid-layer"));
                });
                // The :contains filter is a jQuery substring match with type put in unquoted, so
                // the first link whose text includes type is clicked.
                IWebElement mappingTypeSelect = waitableDriver.GetElementByCssSelector(section, ".dpc-action-link:contains(" + type + ")");
                mappingTypeSelect.Click();
                // A fixed one-second pause after the click, so the dropdown can close before the
                // caller continues.
                Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// Uses the visible popup layer as the parent for SelectCommonDropdownItem, so the dropdown
        /// button is searched only inside the callout that is currently open.
        /// </summary>
        internal static void SelectMappingType(WebDriverWait waitableDriver, string type)
        {
            IWebElement callOutContainer = waitableDriver.GetElementByCssSelector(".dp-popup-layer:visible");
            SelectCommonDropdownItem(waitableDriver, type, callOutContainer);
        }

        internal static IWebElement GetPropertyEditorTextInput(WebDriverWait waitableDriver, IWebElement parent, string dataPathPart)
        {
            // Returns the first text input inside the editor whose data-path contains
            // dataPathPart.
            return waitableDriver.GetElementByCssSelector(parent, $"div[data-path*='{dataPathPart}'] input[type='text']", assertNotNull: true);
        }

        /// <summary>
        /// Like GetPropertyEditorTextInput, data-path*= is a substring match, so the first editor
        /// whose data-path contains dataPathPart anywhere supplies the label.
        /// </summary>
        internal static IWebElement GetPropertyEditorLabel(WebDriverWait waitableDriver, IWebElement parent, string dataPathPart)
        {
            return waitableDriver.GetElementByCssSelector(parent, $"div[data-path*='{dataPathPart}'] label", assertNotNull: true);
        }

        internal static void ClickPropertyEditorButton(WebDriverWait waitableDriver, IWebElement parent, string dataPathPart, string buttonValue)
        {
            // The button must match value exactly, but the editor is still chosen by a data-path
            // substring.
            IWebElement button = waitableDriver.GetElementByCssSelector(parent, $"div[data-path*='{dataPathPart}'] input[type='button'][value='{buttonValue}']", assertNotNull: true);
            button.Click();
        }

        /// <summary>
        /// Clicks a node in the entity picker tree whose span HTML, after trimming, is exactly
        /// &lt;p&gt;nodeName&lt;/p&gt;. When parentName is given, the parent's tree icon is clicked
        /// first so the child node gets rendered.
        /// </summary>
        internal static void SelectEntityPickerItem(WebDriverWait waitableDriver, IWebElement parent, string nodeName, string parentName = null)
        {
            if (parentName != null)
            {
                // jQuery filter on the exact trimmed HTML; the expander is the .jstree-icon under
                // the matching node's anchor.
                IWebElement arrowToExpand = waitableDriver.GetElementByJavaScript(
                    $"return $('.EntityPickerControlData a span').filter(function(){{return $.trim($(this).html())=='<p>{parentName}</p>'}}).parent().find('.jstree-icon')",
                    assertNotNull: true, msgOnRetryTimeout: $"Node with name = {parentName} not found");

                // Scrolling the icon into view before clicking keeps it inside the viewport; Until
                // repeats the scroll-and-click until the lambda returns true, which it does once
                // the click did not throw.
                waitableDriver.Until(d =>
                {
                    (d as IJavaScriptExecutor).ExecuteScript("arguments[0].scrollIntoView(false);", arrowToExpand);
                    arrowToExpand.Click();
                    return true;
                });
            }

            // Located only after the optional expansion, because the child node is looked up by
            // the same HTML rule.
            IWebElement node = waitableDriver.GetElementByJavaScript(
                $"return $('.EntityPickerControlData a span').filter(function(){{return $.trim($(this).html())=='<p>{nodeName}</p>'}})[0]",
                assertNotNull: true, msgOnRetryTimeout: $"Node with name = {nodeName} not found");

            // Same scroll-then-click sequence as for the parent, with false aligning the node to
            // the bottom edge of the view.
            waitableDriver.Until(d =>
            {
                (d as IJavaScriptExecutor).ExecuteScript("arguments[0].scrollIntoView(false);", node);
                node.Click();
                return true;
            });
        }

        /// <summary>
        /// Clicks the Save button of the titled dialog and then blocks until #loading-overlay is
        /// gone, so the new folder has been handled before GetNewAddedFolderElement looks for it.
        /// </summary>
        public static void AddFolderOkButton(WebDriverWait waitableDriver)
        {
            // The id filter is a substring match, so any button whose id contains btnSave in that
            // dialog's button pane counts.
            IWebElement element =
                waitableDriver.UntilWithoutTimeout(
                    d => (d as IJavaScriptExecutor)?.ExecuteScript("return $('span.ui-dialog-title').closest('div.ui-dialog').find('.dp-dialog-buttonpane [id*=\"btnSave\"]')[0]") as
                        IWebElement);

            FrameworkUnitTestAssertion.AssertNotNull(element, "Unable to find Ok button to add folder.");
            element.Click();
            DetectLoadingOverlay(waitableDriver, "#loading-overlay");
        }

        /// <summary>
        /// Returns the tree li for the folder whose anchor text, trimmed, equals folderName
        /// exactly; the li, not the anchor, is returned so callers can act on the whole tree node.
        /// </summary>
        public static IWebElement GetNewAddedFolderElement(WebDriverWait waitableDriver, string folderName)
        {
            IWebElement folderEle = waitableDriver.UntilWithoutTimeout(d =>
                ((d as IJavaScriptExecutor) != null)
                    ? (IWebElement) (d as IJavaScriptExecutor).ExecuteScript(
                        $"return $('#FoldersTree a').filter(function(){{return $.trim($(this).text())=='{folderName}'}}).closest('li')[0]")
                    : null);

            FrameworkUnitTestAssertion.AssertNotNull(folderEle, $"Unable find {folderName}.");
            return folderEle;
        }

        /// <summary>
        /// Hovers the visible Manage entry and checks that a submenu opened, hovering again until
        /// it does; only the first visible match of the :contains filter is used.
        /// </summary>
        public static void HoverOverManageActionOnFolder(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            IWebElement manageAction = waitableDriver.GetElementByCssSelector(".menu-container li a span.Action-text-center:contains('Manage'):visible");
            FrameworkUnitTestAssertion.AssertNotNull(manageAction, "Unable to find Manage action.");
            manageAction.Hover();
            // Check on sub menu visibility,else hover again
            object value = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    var function = "return $('.submenu-container:visible').length";
                    object searchValue = (d as IJavaScriptExecutor).ExecuteScript(function);
                    if (Convert.ToInt32(searchValue) == 0)
                    {
                        // issue : mouse hover not working properly,to fixing this mouse hover again until submenu gets displayed
                        manageAction = waitableDriver.GetElementByCssSelector(".menu-container li a span.Action-text-center:contains('Manage'):visible");
                        FrameworkUnitTestAssertion.AssertNotNull(manageAction, "Unable to find Manage action.");
                        manageAction.Hover();
                        return null;
                    }
                    return "Hover on manage action done successfully.";
                }
                return null;
            });

            // Fails the test if the submenu never appeared while the wait was polling.
            FrameworkUnitTestAssertion.AssertNotNull(value, "Fail : Hover on manage action not done properly.");
        }

        /// <summary>
        /// Expects the Manage submenu to be open already (see HoverOverManageActionOnFolder) and
        /// clicks Delete Folder inside it.
        /// </summary>
        public static void DeleteFolderAction(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            // Looked up with assertNotNull false so that the explicit assertion below reports its
            // own message.
            IWebElement subManageAction = GetElementFilterByContent(waitableDriver, ".temparory_sub_menu_container li a span", "Delete Folder", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(subManageAction, "Unable find Delete Folder Action.");
            // The click runs as a jQuery click on every span whose trimmed HTML is exactly "Delete
            // Folder", not as a native click on the element found above.
            driver.ExecuteScript($"$('.temparory_sub_menu_container li a span').filter(function(){{return $.trim($(this).html())=='Delete Folder'}}).click()");
        }

        /// <summary>
        /// Confirms the delete dialog by clicking the first btnSave button found in any dialog
        /// button pane through a script click, which does not depend on the button being
        /// unobstructed.
        /// </summary>
        public static void DeleteFolderComplete(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            IWebElement element =
                waitableDriver.UntilWithoutTimeout(
                    d => (d as IJavaScriptExecutor)?.ExecuteScript("return $('.dp-dialog-buttonpane [id*=\"btnSave\"]')[0]") as
                        IWebElement);
            FrameworkUnitTestAssertion.AssertNotNull(element, "Unable find OK button on delete dialog.");
            element.ExecuteClickEvent(driver);
        }

        /// <summary>
        /// Hovers the At Root entry in the temporary submenu, which is only there after the Add
        /// hover has opened it; its span HTML must be exactly "At Root" after trimming.
        /// </summary>
        public static void PortalToolBarAtRootActionHover(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            IWebElement element = waitableDriver.UntilWithoutTimeout(d =>
                ((d as IJavaScriptExecutor) != null)
                    ? (IWebElement) (d as IJavaScriptExecutor).ExecuteScript(
                        $"return $('.temparory_sub_menu_container').find('ul li a.ShowSubmenu span.Action-text-center').filter(function(){{return $.trim($(this).html())=='At Root'}})[0]")
                    : null);

            FrameworkUnitTestAssertion.AssertNotNull(element, "Unable to find At Root action.");
            // A pointer move through the Actions API, not a click, so the At Root submenu opens
            // for the next step.
            Actions actions = new Actions(driver);
            actions.MoveToElement(element).Perform();
        }

        /// <summary>
        /// Waits for the loading overlay to go first, then returns the visible primary action whose
        /// trimmed text equals primaryActionName exactly.
        /// </summary>
        public static IWebElement PrimaryActionButtonInActionsBar(WebDriverWait waitableDriver, string primaryActionName)
        {
            DetectLoadingOverlay(waitableDriver, "#loading-overlay");
            IWebElement primaryActionButton = waitableDriver.UntilWithoutTimeout(d =>
                ((d as IJavaScriptExecutor) != null)
                    ? (IWebElement)(d as IJavaScriptExecutor).ExecuteScript(
                        $"return $('section[data-component-name=ActionsBar]').find('div.ActionsPrimary:visible .Action-text-center').filter(function(){{return $.trim($(this).text())=='{primaryActionName}'}})[0]")
                    : null);

            FrameworkUnitTestAssertion.AssertNotNull(primaryActionButton, $"{primaryActionName} action button not found.");
            return primaryActionButton;
        }

        /// <summary>
        /// Unlike the primary lookup, this one has no :visible filter and does not wait for the
        /// loading overlay, so hidden secondary actions can match.
        /// </summary>
        public static IWebElement GetSecondaryActionButtonInActionsBar(WebDriverWait waitableDriver, string secondaryActionName)
        {
            IWebElement secondaryActionBtn = waitableDriver.UntilWithoutTimeout(d =>
                ((d as IJavaScriptExecutor) != null)
                    ? (IWebElement)(d as IJavaScriptExecutor).ExecuteScript(
                        $"return $('section[data-component-name=ActionsBar]').find('div.ActionsSecondary .Action-text-center').filter(function(){{return $.trim($(this).text())=='{secondaryActionName}'}})[0]")
                    : null);

            FrameworkUnitTestAssertion.AssertNotNull(secondaryActionBtn, $"{secondaryActionName} action button not found in action bar.");
            return secondaryActionBtn;
        }

        /// <summary>
        /// Finds a menu span by exact trimmed text and scrolls the menu so that span's top lines up
        /// with the list's scroll position before returning it.
        /// </summary>
        public static IWebElement FindActionElement(WebDriverWait waitableDriver, string actionName, bool ignoreError = false)
        {
            IWebElement secondaryActionBtn = waitableDriver.UntilWithoutTimeout(d =>
            {
                try
                {
                    // The menu list is picked by its full class attribute string, so a list whose
                    // classes are in another order or include extra classes does not match.
                    return ((d as IJavaScriptExecutor) != null)
                        ? (IWebElement) (d as IJavaScriptExecutor).ExecuteScript(
                            $"var menuUL=$('ul[class=\"menu-holder-base Menu Menu-Alternate\"]');var actionSpan=menuUL.find('span:contains(\"{actionName}\")').filter(function(){{return $.trim($(this).text())=='{actionName}'}});menuUL.scrollTop(actionSpan.position().top); return actionSpan[0];")
                        : null;
                }
                catch
                {
                    // With no matching span, position() returns undefined and the script throws;
                    // ignoreError turns that into null so polling goes on, otherwise the exception
                    // leaves the lambda.
                    if (!ignoreError)
                        throw;
                    return null;
                }
            });

            // The failure message calls it an action-bar button, although the lookup is in the
            // menu list.
            FrameworkUnitTestAssertion.AssertNotNull(secondaryActionBtn, $"{actionName} action button not found in action bar.");
            return secondaryActionBtn;
        }

        /// <summary>
        /// Returns the first visible element matching containerSelector, which defaults to any
        /// jQuery UI dialog; with assertNotNull false a missing dialog yields null and no failure.
        /// </summary>
        public static IWebElement GetDialog(WebDriverWait waitableDriver, string containerSelector = ".ui-dialog", bool assertNotNull = true)
        {
            IWebElement dialog = waitableDriver.UntilWithoutTimeout(d =>
            {
                // :visible is appended to the selector inside the script, so containerSelector
                // must be one simple selector that jQuery can take that suffix on.
                return (d as IJavaScriptExecutor) != null
                    ? (IWebElement) (d as IJavaScriptExecutor).ExecuteScript($"return $('{containerSelector}:visible')[0]")
                    : null;
            });

            if (assertNotNull)
                FrameworkUnitTestAssertion.AssertNotNull(dialog, "Dialog not found.");

            return dialog;
        }

        /// <summary>
        /// Extension method: finds the title span whose trimmed text equals dialogTitle exactly and
        /// returns its enclosing visible dialog; a hidden dialog with the same title is skipped by
        /// the :visible filter.
        /// </summary>
        public static IWebElement GetDialogByTitle(this WebDriverWait waitableDriver, string dialogTitle, bool assertNotNull = true)
        {
            string selector = $"return $('span.ui-dialog-title').filter(function(){{return $.trim($(this).text())==\"{dialogTitle}\"}}).closest('.ui-dialog:visible')[0]";
            IWebElement dialog = waitableDriver.UntilWithoutTimeout(d =>
                (d as IJavaScriptExecutor)?.ExecuteScript(selector) as IWebElement);

            if (assertNotNull)
                FrameworkUnitTestAssertion.AssertNotNull(dialog, $"{dialogTitle} dialog not found.");

            return dialog;
        }

        /// <summary>
        /// Clicks the grid refresh link inside the report viewer part; this does not wait for the
        /// grid to reload.
        /// </summary>
        public static void RefreshReport(WebDriverWait waitableDriver)
        {
            IWebElement refreshBtn = waitableDriver.UntilWithoutTimeout(d =>
                (d as IJavaScriptExecutor)?.ExecuteScript($"return $('div[data-component-name=\"ReportViewerPart\"]').find('a.gridrefresh')[0]") as IWebElement);

            FrameworkUnitTestAssertion.AssertNotNull(refreshBtn, "Refresh button not found on report viewer.");
            refreshBtn.Click();
        }

        /// <summary>
        /// Looks only at action cells in data rows of the report grid and matches the cell text
        /// exactly after trimming, returning the first hit.
        /// </summary>
        public static IWebElement GetEntityElementByEntityNameOnReport(WebDriverWait waitableDriver, string entityName)
        {
            IWebElement entityEle = waitableDriver.UntilWithoutTimeout(d => (d as IJavaScriptExecutor)?.ExecuteScript($"" +
                                                                                                                      $"return $('div[data-component-name=\"ReportViewerPart\"]')" +
                                                                                                                      $".find('div.reportViewerData div.ui-jqgrid-view div.ui-jqgrid-bdiv table.ui-jqgrid-btable tr.jqgrow td[role=gridcell] .GridAction')" +
                                                                                                                      $".filter(function(){{return $.trim($(this).text())=='{entityName}'}})[0]") as IWebElement);
            FrameworkUnitTestAssertion.AssertNotNull(entityEle, $"{entityName} entity not found on report.");
            return entityEle;
        }

        /// <summary>
        /// Reads the entityid attribute from the div that encloses the table holding the span whose
        /// trimmed HTML is flowName. The script returns undefined until such a div exists, which
        /// keeps the wait polling, and the assertion rejects null or empty ids.
        /// </summary>
        public static string GetFlowEntityIdByFlowName(WebDriverWait waitableDriver, string flowName)
        {
            string selector = $"return $('span').filter(function(){{return $.trim($(this).html())=='{flowName}'}}).closest('table').closest('div').attr('entityid')";
            string entityId = waitableDriver.UntilWithoutTimeout(d => (d as IJavaScriptExecutor)?.ExecuteScript(selector) as string);
            FrameworkUnitTestAssertion.AssertStringNotEmpty(entityId, $"Entity Id for {flowName} flow is empty or null");
            return entityId;
        }

        /// <summary>
        /// Same exact-HTML match as other menu lookups, limited to spans inside items of a base
        /// menu list.
        /// </summary>
        public static IWebElement GetBaseFlowActionElementByActionName(WebDriverWait waitableDriver, string actionName)
        {
            string selector = $"return $('ul.menu-holder-base').find('li').find('span').filter(function(){{return $.trim($(this).html())=='{actionName}'}})[0]";
            IWebElement action = waitableDriver.UntilWithoutTimeout(d => (d as IJavaScriptExecutor)?.ExecuteScript(selector) as IWebElement);
            FrameworkUnitTestAssertion.AssertNotNull(action, $"{actionName} action not found.");
            return action;
        }

        /// <summary>
        /// Opens the folder in List view, asserts the flow's row is present, then runs the row's
        /// Run Flow action and waits for the spinner; the HomePage is returned so the caller can
        /// continue on the same page model.
        /// </summary>
        public static HomePage RunFlow(RemoteWebDriver driver, string folderId, string flowName)
        {
            var homePage = new HomePage(driver, folderId, "List");
            //check flow name present or not on main page then click on it
            homePage.WaitForPortalSpinner();
            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(flowName), "Fail: '" + flowName + "' flow is not present the folder.");
            homePage.ListPageGridView.ExecuteActionForRow(flowName, "Run Flow");
            homePage.WaitUntilSpinnerGone();
            return homePage;
        }

        /// <summary>
        /// Polls until the array link with exact trimmed HTML title exists, is displayed and is
        /// enabled, and returns the element from the last poll.
        /// </summary>
        public static IWebElement GetLinkArrayItem(WebDriverWait waitableDriver, string title)
        {
            string getItemScript = $"return $('ul.array-elements li a').filter(function(){{return $.trim($(this).html())=='{title}'}})[0]";
            IWebElement arrayItem = null;
            // No assertion follows, so when the wait ends without success the caller may get null,
            // or an element that was never displayed or enabled.
            waitableDriver.UntilWithoutTimeout(d =>
            {
                arrayItem = ((d as IJavaScriptExecutor)?.ExecuteScript(getItemScript) as IWebElement);
                return (arrayItem != null && arrayItem.Displayed && arrayItem.Enabled);
            });
            return arrayItem;
        }


        #region Errors Handling
        /// <summary>
        /// Asserts that no .error-dialog is on the page, using a short two-second wait; folderName
        /// only adds context to the failure message.
        /// </summary>
        public static void DetectErrorDialog(RemoteWebDriver driver, string folderName = null)
        {
            var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(2));
            IWebElement errorDialog = waitableDriver.GetElementByCssSelector(".error-dialog", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertIsNull(errorDialog, $"Error Dialog is present on the Folder '{folderName}'");
        }


        /// <summary>
        /// A one-second wait for any visible jQuery UI overlay; finding one fails the test with
        /// folderName in the message.
        /// </summary>
        public static void DetectOverlay(RemoteWebDriver driver, string folderName)
        {
            var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(1));
            IWebElement overlay = waitableDriver.UntilWithoutTimeout(d =>
                (d as IJavaScriptExecutor)?.ExecuteScript($"return $('.ui-widget-overlay:visible')[0]") as IWebElement);
            FrameworkUnitTestAssertion.AssertIsNull(overlay, "Overlay is present on the folder '{0}'", folderName);
        }

        #endregion


        /// <summary>
        /// Finds a base (first-level) menu action by exact trimmed text, excluding the folder
        /// action list and only matching anchors of class ShowTooltipForAction.
        /// </summary>
        public static IWebElement GetActionElementFromBaseMenuContainer(WebDriverWait waitableDriver, string baseActionName)
        {
            IWebElement action = waitableDriver.UntilWithoutTimeout(d =>
                ((d as IJavaScriptExecutor) != null)
                    ? (IWebElement)(d as IJavaScriptExecutor).ExecuteScript(
                        $"return $('.menu-container:not(.folder-action-list)')" +
                        $".find('li a.ShowTooltipForAction span.Action-text-center').filter(function(){{return $.trim($(this).text())=='{baseActionName}'}})[0]")
                    : null);

            FrameworkUnitTestAssertion.AssertNotNull(action, $"Unable to find {baseActionName} base action.");
            return action;
        }

        /// <summary>
        /// Same rules as the base menu lookup, but searches the temporary submenu container that
        /// opens after hovering a base entry.
        /// </summary>
        public static IWebElement GetActionElementFromSubMenuContainer(WebDriverWait waitableDriver, string subMenuActionName)
        {
            IWebElement action = waitableDriver.UntilWithoutTimeout(d =>
                ((d as IJavaScriptExecutor) != null)
                    ? (IWebElement)(d as IJavaScriptExecutor).ExecuteScript(
                        $"return $('.temparory_sub_menu_container').find('ul li a.ShowTooltipForAction span.Action-text-center').filter(function(){{return $.trim($(this).text())=='{subMenuActionName}'}})[0]")
                    : null);

            FrameworkUnitTestAssertion.AssertNotNull(action, $"Unable to find {subMenuActionName} sub menu action.");
            return action;
        }

        /// <summary>
        /// Types into the designer search box and clicks the search icon, closing the notification
        /// panel first when one is found.
        /// </summary>
        public static void SearchItemFromSearchBoxDesignerFolder(WebDriverWait waitableDriver, string searchItemText)
        {
            IWebElement searchBox = waitableDriver.GetElementByCssSelector("input[id^='DesignerSearchText']", false);
            FrameworkUnitTestAssertion.AssertNotNull(searchBox, "SearchBox on the Designer Project not found");
            // The wait timeout is cut to five seconds for the typing loop and the old value is put
            // back afterwards, so the caller's wait keeps its own timeout.
            var so = waitableDriver.Timeout;
            waitableDriver.Timeout = TimeSpan.FromSeconds(5);
            waitableDriver.UntilWithoutTimeout(s =>
            {
                // Each poll clears the field and types the text again. The loop stops only
                // when the field's value equals the search text exactly.
                searchBox.Clear();
                searchBox.SendKeys(searchItemText);
                return searchBox.GetAttribute("value") == searchItemText;
            });
            waitableDriver.Timeout = so;
            // Both lookups pass false, so a missing element comes back as null and the explicit
            // assertions give the message.
            IWebElement searchIcon = waitableDriver.GetElementByCssSelector("input[id^='DesignerSearchIcon']", false);
            FrameworkUnitTestAssertion.AssertNotNull(searchIcon, "SearchIcon on the Search Box on the Designer Project not found");

            // Wait for silverlight notification dialog (the element not really hidden but its a few pixels to the bottom to display:none, so the element is visible)
            var to = waitableDriver.Timeout;
            // A one-second timeout here means a missing notification costs about a second rather
            // than the caller's full timeout.
            waitableDriver.Timeout = TimeSpan.FromSeconds(1);
            IWebElement silverlightNotificationCloseBtn = waitableDriver.GetElementByCssSelector("div.NotificationClose", false);
            if (silverlightNotificationCloseBtn != null)
                silverlightNotificationCloseBtn.Click();
            waitableDriver.Timeout = to;

            // The icon click comes last, after any notification has been closed, so it is not
            // blocked.
            searchIcon.Click();
        }

        /// <summary>
        /// Switches to the Tiles page, searches for entityName, then clicks the designer item title
        /// bar whose text contains it.
        /// </summary>
        public static void SearchAndClickDesignerElement(RemoteWebDriver driver, WebDriverWait waitableDriver, string entityName)
        {
            // ClickOnPage only clicks the navigation bar when Tiles is not already active.
            ClickOnPage(driver, "Tiles");

            IWebElement searchBox = waitableDriver.GetElementByCssSelector("[id^=DesignerSearchText_]:visible", false);
            FrameworkUnitTestAssertion.AssertNotNull(searchBox, "Unable to find Designer Search box on Designer page.");
            searchBox.Click();
            searchBox.Clear();
            searchBox.SendKeys(entityName);

            // Waits until the box reports the full text, since SendKeys can return before every
            // character has arrived.
            waitableDriver.UntilWithoutTimeout(d =>
            {
                return searchBox.GetAttribute("value") == entityName;
            });

            IWebElement searchIcon = waitableDriver.GetElementByCssSelector("[id^='DesignerSearchIcon']:visible", false);
            FrameworkUnitTestAssertion.AssertNotNull(searchIcon, "SearchIcon on the Search Box on the Designer Project not found");
            // A notification left open could intercept the icon click, so it is closed first.
            CheckNotification(waitableDriver, driver);
            searchIcon.Click();
            WebTestsHelper.WaitForSpinner(driver);

            // DoSafeFromStaling wraps the lookup and the click together, because the results
            // re-render after the search and an element found earlier could go stale.
            waitableDriver.DoSafeFromStaling(() =>
            {
                // jQuery :contains with entityName unquoted: the first title bar whose text
                // includes entityName as a substring is clicked.
                IWebElement stageMapPage = waitableDriver.GetElementByCssSelector(".designerItemTitleBar:contains(" + entityName + ")", false);
                stageMapPage.Click();
            });

        }

        /// <summary>
        /// Polls until jQuery returns a display value for the first element matching searchElement;
        /// with no match the script returns undefined, so polling continues.
        /// </summary>
        public static string GetDisplayCss(WebDriverWait waitableDriver, string searchElement)
        {
            string css = waitableDriver.UntilWithoutTimeout(d =>
                (d as IJavaScriptExecutor)?.ExecuteScript($"return $(\"{searchElement}\").css('display')") as string);
            return css;
        }

        /// <summary>
        /// Sets a ten-second timeout, waits until no element matches searchElement, then puts back
        /// the timeout; the wait's result is not checked, so a still-present element does not fail
        /// the test.
        /// </summary>
        public static void CheckVisibility(WebDriverWait waitableDriver, string searchElement)
        {
            var timeSpanValue = waitableDriver.Timeout.TotalSeconds;
            waitableDriver.Timeout = TimeSpan.FromSeconds(10);
            bool elementVisible = waitableDriver.UntilWithoutTimeout(d =>
                waitableDriver.GetElementByCssSelector(searchElement, false) == null);
            // The previous timeout is rebuilt from its TotalSeconds value read at the start.
            waitableDriver.Timeout = TimeSpan.FromSeconds(timeSpanValue);
        }

        /// <summary>
        /// A single script call with no wait: an element absent at that moment gives null.
        /// </summary>
        public static string GetDisplayCss(RemoteWebDriver driver, string searchElement)
        {
            return driver.ExecuteScript($"return $(\"{searchElement}\").css('display')") as string;
        }

        /// <summary>
        /// Extension method that, going by its code, waits until no element matches the selector
        /// and returns true when the last poll found none, false if one was still there when the
        /// wait ended.
        /// </summary>
        public static bool WaitUntilElementExists(this WebDriverWait waitableDriver, string searchElementSelector)
        {
            IWebElement element = null;
            waitableDriver.UntilWithoutTimeout(driver =>
            {
                // FindElementSafe is expected to return null rather than throw when nothing
                // matches, which is what lets the lambda test for null.
                element = driver.FindElementSafe(By.CssSelector(searchElementSelector));
                return element == null;
            });
            return element == null;
        }

        /// <summary>
        /// Polls the display value of searchQuery until it reads "block", then returns the matching
        /// element; any other value, such as "none", keeps it polling.
        /// </summary>
        public static IWebElement CheckFormLoadOrNot(WebDriverWait waitableDriver, string searchQuery)
        {
            string formDisplayCss = "";
            // Each poll first checks the value stored by the previous poll and only then reads a
            // new one, so success is seen one poll after the form shows. For example, first poll:
            // stored "" so read "none", return null; second: read "block", return null; third:
            // stored "block" is returned.
            string finalDisplayCss = waitableDriver.UntilWithoutTimeout(d =>
                {
                    if (formDisplayCss == "block")
                    {
                        return formDisplayCss;
                    }
                    // GetDisplayCss polls on the same WebDriverWait, so each outer poll can itself
                    // wait for the element to exist.
                    formDisplayCss = GetDisplayCss(waitableDriver, searchQuery);
                    return null;
                }
            );
            // Fails the test if "block" was never returned before the wait ended.
            FrameworkUnitTestAssertion.AssertNotNull(finalDisplayCss, $"Fail : Form not displayed");

            IWebElement form = waitableDriver.GetElementByCssSelector(searchQuery, false);
            return form;
        }

        /// <summary>
        /// Sends each key string in order to the text input found by data-path substring, then
        /// waits until the textbox loses the error outline class, so the editor has accepted the
        /// input before the caller goes on.
        /// </summary>
        public static void SendKeysToPropertyEditorTextBox(WebDriverWait driver, IWebElement parent, string dataPathPart, params string[] keys)
        {
            IWebElement textbox = GetPropertyEditorTextInput(driver, parent, dataPathPart);
            foreach (var key in keys)
                textbox.SendKeys(key);

            driver.UntilWithoutTimeout(d => !textbox.HasClass("dpc-validation-outline--error"));
        }

        /// <summary>
        /// Page-model overload: finds the property grid under parent and sets the StringEditor with
        /// the given data label, one key string per assignment.
        /// </summary>
        public static void SendKeysToPropertyEditorTextBox(BasePage basePage, IWebElement parent, string datalabel, params string[] keys)
        {
            // Grid lookup, editor lookup and text setting run inside DoSafeFromStaling, so all
            // three are in the same scope if the grid re-renders.
            basePage.DoSafeFromStaling(() =>
            {
                IWebElement propertyGrid = parent.FindElementSafe(By.ClassName("dpc-property-grid"));
                var pg = new BasePropertyGrid(basePage, propertyGrid);
                StringEditor editor = pg.GetEditorByDataLabel<StringEditor>(datalabel);
                foreach (var key in keys)
                    editor.Text = key;
            });
        }

        /// <summary>
        /// Sets a property-grid checkbox to isCheck with one or two clicks, opening the named root
        /// category first when rootCategory is given.
        /// </summary>
        public static void CheckPropertyEditorCheckBox(RemoteWebDriver webDriver, WebDriverWait driver, IWebElement parent, string dataLabel, bool isCheck, string rootCategory = null)
        {
            bool? isCheckBoxInChecked = GetPropertyEditorCheckBoxValue(webDriver, parent, dataLabel);
            // Already in the requested state: nothing is clicked. An indeterminate box (null)
            // never equals a bool, so it always goes on.
            if (isCheckBoxInChecked == isCheck)
                return;

            // From checked or unchecked one click toggles. From indeterminate the counts assume
            // the first click gives unchecked: one click for false, two for true.
            int clickCount = 0;
            if (isCheckBoxInChecked == null)
                clickCount = isCheck ? 2 : 1;
            else
                clickCount = 1;

            if (rootCategory != null)
            {
                // Until repeats until the category element exists; its caret is clicked only when
                // the category lacks the open class, so an open category is never closed.
                driver.Until(p =>
                {
                    IWebElement categoryElement = driver.GetElementByCssSelector(parent, $".dpc-editor-category:contains({rootCategory})", false);
                    if (categoryElement == null)
                        return false;

                    IWebElement arrow = categoryElement.FindElement(By.ClassName("dpc-editor-category__caret-icon"));
                    bool opened = categoryElement.HasClass("dpc-editor-category--open");
                    if (!opened)
                        arrow.Click();

                    return true;
                });
            }

            // The checkbox is found inside the element whose data-label equals dataLabel exactly,
            // the same way GetPropertyEditorCheckBoxValue finds it.
            IWebElement container = parent.FindElementSafe(By.CssSelector($"[data-label='{dataLabel}']"));
            IWebElement checkBox = container.FindElementSafe(By.CssSelector($"input[type=checkbox]"));

            // Clicks are sent one after another without re-reading the state between them.
            for (var i = 0; i < clickCount; i++)
                checkBox.Click();
        }

        /// <summary>
        /// Returns null for an indeterminate checkbox and otherwise its checked state; the
        /// indeterminate DOM property is read by script because Selected does not report it.
        /// </summary>
        public static bool? GetPropertyEditorCheckBoxValue(RemoteWebDriver webDriver, IWebElement parent, string dataLabel)
        {
            IWebElement container = parent.FindElementSafe(By.CssSelector($"[data-label='{dataLabel}']"));
            IWebElement checkBox = container.FindElementSafe(By.CssSelector($"input[type=checkbox]"));

            object isCheckBoxInIndeterminate = webDriver.ExecuteScript("return $(arguments[0]).prop('indeterminate')", checkBox);
            if ((bool) isCheckBoxInIndeterminate)
                return null;

            return checkBox.Selected;
        }

        /// <summary>
        /// Clicks the first context menu entry whose trimmed text equals name, or, with
        /// containsName, contains name anywhere.
        /// </summary>
        public static void ClickContextMenuItem(WebDriverWait driver, string name, bool containsName = false)
        {
            // Both filter strings leave the filter call open; the closing parenthesis comes from
            // the template below, before [0] takes the first match.
            string filter = containsName
                ? $"filter(function(){{return $.trim($(this).text()).indexOf('{name}')!==-1}}"
                : $"filter(function(){{return $.trim($(this).text())=='{name}'}}";

            IWebElement element = driver.GetElementByJavaScript($"return $(\".menu-container .Action-text-center\").{filter})[0]",
                assertNotNull: true,
                msgOnRetryTimeout: "No context menu item found by name: " + name);

            element.Click();
        }

        /// <summary>
        /// Same matching rules as ClickContextMenuItem, but searches the open submenu container
        /// rather than the first-level menu.
        /// </summary>
        public static void ClickContextSubMenuItem(WebDriverWait driver, string name, bool containsName = false)
        {
            string filter = containsName
                          ? $"filter(function(){{return $.trim($(this).text()).indexOf('{name}')!==-1}}"
                          : $"filter(function(){{return $.trim($(this).text())=='{name}'}}";

            IWebElement element = driver.GetElementByJavaScript($"return $(\".submenu-container .Action-text-center\").{filter})[0]",
                assertNotNull: true,
                msgOnRetryTimeout: "No context menu item found by name: " + name);

            element.Click();
        }

        /// <summary>
        /// Goes to the named top-bar page unless it is already the active one, closing
        /// notifications first and waiting for the spinner after.
        /// </summary>
        public static void ClickOnPage(RemoteWebDriver driver, string pageName)
        {
            var homePage = new HomePage(driver);
            homePage.WaitForPortalSpinner();

            NotificationBox notificationBox = new NotificationBox(homePage);
            // Closes any open notification, which could otherwise cover the navigation bar.
            notificationBox.CheckAndCloseNotification(2);



            NavigationBar portalActionsBar = homePage.TopBar.NavigationBar;
            if (portalActionsBar.ActivePage != pageName)
                portalActionsBar.ClickOnPage(pageName);

            homePage.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Checks that the panel's background does not repeat and that its position equals
        /// expectedBackgroundPosition as a string. Each check runs through exceptions.Execute
        /// instead of asserting directly, so a mismatch in one does not stop the other.
        /// </summary>
        public static void TestHorizontalAndVerticalAlignedImage(IWebElement horizontalSplitPanel, ExceptionHolder exceptions, string expectedBackgroundPosition)
        {
            string backgroundRepeatValueOfHorizontalSplitPanel = horizontalSplitPanel.GetCssValue("background-repeat");
            exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(backgroundRepeatValueOfHorizontalSplitPanel.Equals("no-repeat"), $"Fail : Image get repeated in background of 'Horizontal split panel'. Expected background-repeat value is 'no-repeat' and actual is '{backgroundRepeatValueOfHorizontalSplitPanel}'"));

            string expectedBackgroundPositionOfHorizontalSplitPanel = horizontalSplitPanel.GetCssValue("background-position");
            exceptions.Execute(() => FrameworkUnitTestAssertion.Assert(expectedBackgroundPositionOfHorizontalSplitPanel.Equals(expectedBackgroundPosition), $"Fail : Expected background-position of 'Horizontal split panel' is '{expectedBackgroundPosition}' and actual is '{expectedBackgroundPositionOfHorizontalSplitPanel}'"));
        }

        /// <summary>
        /// Parses a date string shown in the UI using the current account's culture so it can be
        /// compared as a DateTime; the culture comes from a service call, not from the browser.
        /// </summary>
        public static DateTime GetFormatedDate(string date)
        {
            //Get logged inaccount culture info
            string currentAccountId = AccountService.Instance.GetCurrentAccountID(UserContextHolder.GetCurrent());
            FrameworkUnitTestAssertion.AssertNotNull(currentAccountId, "Unable to get accountId by service call.");
            string culture = AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), currentAccountId).UserCulture;
            // An account with no culture set falls back to en-US.
            if (string.IsNullOrEmpty(culture))
                culture = "en-US";
            // useUserOverride false takes the culture's standard patterns, so the result does not
            // depend on regional settings of the machine running the tests.
            var cultureInfo = new CultureInfo(culture, false);
            DateTimeFormatInfo dateTimeInfo = cultureInfo.DateTimeFormat;

            // convert the value to date type for comparison
            DateTime dateTimeFormated = Convert.ToDateTime(date, dateTimeInfo);
            return dateTimeFormated;
        }

        /// <summary>
        /// Closes the notification box until no close-all link is visible. Each poll that finds one
        /// clicks it and returns null to keep polling; once none is visible the lambda returns a
        /// non-null string, which ends the wait.
        /// </summary>
        public static void CheckNotification(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    object searchValue = driver.ExecuteScript("return $('#NotificationBox a.closeall:visible').length");
                    if (Convert.ToInt32(searchValue) > 0)
                    {
                        IWebElement closeNotification = waitableDriver.GetElementByCssSelector("#NotificationBox a.closeall:visible");
                        // SafeClick is used because the notification can disappear or re-render
                        // between the count and the click.
                        closeNotification.SafeClick();
                        //Close notification and handle stale exception
                        return null;
                    }
                    return String.Empty;
                }
                return null;
            });
        }
        /// <summary>
        /// Normalises actualColor to an "rgb(r, g, b)" string and returns whether it equals
        /// expectedColor exactly. Hex "#ff0000" gives "rgb(255, 0, 0)"; a name such as "red" goes
        /// through Color.FromName, and an unknown name gives rgb(0, 0, 0).
        /// </summary>
        public static bool AssertColorOfElement(string actualColor, string expectedColor)
        {
            String convertedColor = String.Empty;
            bool result;
            if (actualColor.StartsWith("#"))
            {
                var color = ColorTranslator.FromHtml(actualColor);
                convertedColor = string.Format("rgb({0}, {1}, {2})", color.R, color.G, color.B);
            }
            else if (actualColor.StartsWith("rgba"))
            {
                // Removes every 'a', then three characters counted from the original length minus
                // five, which drops the alpha part. Example: "rgba(255, 0, 0, 1)" has length 18;
                // without the 'a' it is "rgb(255, 0, 0, 1)", and removing three characters at
                // index 13 leaves "rgb(255, 0, 0)".
                convertedColor = actualColor.Replace("a", "").Remove(actualColor.Length - 5, 3);
            }
            else if (actualColor.StartsWith("rgb"))
            {
                // rgb strings are compared as given, so spacing must match expectedColor exactly.
                convertedColor = actualColor;
            }
            else
            {
                var color = Color.FromName(actualColor);
                convertedColor = string.Format("rgb({0}, {1}, {2})", color.R, color.G, color.B);
            }
            result = convertedColor == expectedColor;
            return result;
        }
        /// <summary>
        /// Builds a jQuery filter on the trimmed inner HTML, not the text, so content that contains
        /// markup must be given with that markup. With assertNotNull false a missing element comes
        /// back as null.
        /// </summary>
        public static IWebElement GetElementFilterByContent(WebDriverWait waitableDriver, string cssSelector, string contentName, bool assertNotNull = false)
        {
            return waitableDriver.GetElementByJavaScript(@"return $('" + cssSelector + @"').filter(function(){return $.trim($(this).html())=='" + contentName + @"'}" + ")[0]", assertNotNull,
                   msgOnRetryTimeout: $"Element is not found by css selector: '{cssSelector}'");
        }

        /// <summary>
        /// Reads backgroundSize from the element's inline style, so a size set only through a
        /// stylesheet reads as empty.
        /// </summary>
        public static string GetBackgroundSizeOfImage(RemoteWebDriver driver, IWebElement element)
        {
            var size = driver.ExecuteScript("return $(arguments[0]).prop('style').backgroundSize", element) as string;
            return size;
        }

        /// <summary>
        /// Opens the secondary All action, waits up to 5 for the context menu, asserts contentName
        /// is in it, and clicks it.
        /// </summary>
        public static void ClickOnDatatypes(HomePage homePage, RemoteWebDriver driver, string contentName, bool assertNotNull = false)
        {
            PortalActionsBar actionBar = new PortalActionsBar(homePage);
            actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
            ContextMenu contextMenu = new ContextMenu(driver);
            FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on All.");
            FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(contentName, 5), "Fail : '" + contentName + "' action is not present on the action menu when clicked on the All");
            contextMenu.ClickOnAction(contentName);

        }

        /// <summary>
        /// In the Create DataTypes/Integration dialog, opens the category whose span contains
        /// entityCategoryName, then clicks the template header whose text is exactly entityName.
        /// </summary>
        public static void ClickOnDataTypeOrIntegrationEntity(RemoteWebDriver driver, string entityCategoryName, string entityName)
        {
            WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(driver, 60);
            IWebElement dialog = GetDialogByTitle(waitableDriver, $"Create DataTypes/Integration");
            IWebElement dtIntCategoryLink = waitableDriver.GetElementByCssSelector(dialog, $"ul li span:contains({entityCategoryName})", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(dtIntCategoryLink, $"Fail: Entity category '{entityCategoryName}' does not visible on 'Create DataTypes/Integration' dialog.");
            dtIntCategoryLink.Click();
            // XPath exact text match on a descendant of the template list header; the category
            // must be opened first so its entries are on the page.
            IWebElement entityLink = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.XPath($".//*[contains(@class, 'dp-template-list-item__header')]//*[text()='{entityName}']")));
            FrameworkUnitTestAssertion.AssertNotNull(entityLink, $"Fail: Entity '{entityName}' does not visible in '{entityCategoryName}' category.");
            entityLink.Click();
        }

        /// <summary>
        /// Clicks through script so the page's own click handler runs even when the element is
        /// covered or out of view, unlike a native click.
        /// </summary>
        public static void ExecuteClickEvent(this IWebElement webElement, RemoteWebDriver driver)
        {
            driver.ExecuteScript("arguments[0].click()", webElement);
        }

        /// <summary>
        /// Writes the designer ReportGridType setting, saves it, and returns the previous value, so
        /// a test can call it again with that value to put the setting back.
        /// </summary>
        public static ReportGridType ChangeGridTypeSetting(ReportGridType reportGridType)
        {
            DesignerSettings userDesignerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
            ReportGridType originalSetting = userDesignerSettings.ReportGridType;
            userDesignerSettings.ReportGridType = reportGridType;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            return originalSetting;
        }

        /// <summary>
        /// Checks three things on a form: the total count of .validation-issues elements, the count
        /// on one control, and, if asked, that the hover tooltip contains
        /// expectedValidationMessage.
        /// </summary>
        public static void CheckValidationOnControl(WebDriverWait waitableDriver, RemoteWebDriver driver, int expectedTotalValidationCount, string cssSelector, int actualValidationCountOnControl, string expectedValidationMessage = "", bool checkValidationMessage = false)
        {
            // First check total validation on page
            ReadOnlyCollection<IWebElement> validationIconList = waitableDriver.UntilWithoutTimeout(d => d.FindElements(By.CssSelector(".validation-issues")));
            int selectAllValidationCountOnPage = validationIconList.Count;
            FrameworkUnitTestAssertion.Assert(selectAllValidationCountOnPage.Equals(expectedTotalValidationCount), $"Fail : Total validation count does not matched. Expected total validation count is '{expectedTotalValidationCount}' and actual is '{selectAllValidationCountOnPage}'.");

            // Second check validation on control
            object ele = driver.ExecuteScript($"return $(\"{cssSelector}.validation-issues\").length");
            FrameworkUnitTestAssertion.Assert(ele != null && (Convert.ToInt32(ele).Equals(actualValidationCountOnControl)), "Fail : Unable to find validation icon on form control.");

            if (checkValidationMessage)
            {
                // Third check validation message on control
                driver.ExecuteScript($"$(\"{cssSelector}.validation-issues\").mouseover()");
                Thread.Sleep(TimeSpan.FromSeconds(1));

                IWebElement tooltip = waitableDriver.GetElementByCssSelector($".ui-tooltip .vi-tt-content", false);
                FrameworkUnitTestAssertion.AssertNotNull(tooltip, "Fail : Unable to find tooltip on form control.");
                string currentValidationMessage = driver.ExecuteScript($"return $('.ui-tooltip .vi-tt-content').text()") as string;
                // Contains is used, so the expected message may be part of a longer tooltip; an
                // empty expected message passes for any non-empty tooltip.
                FrameworkUnitTestAssertion.Assert((!string.IsNullOrEmpty(currentValidationMessage) && currentValidationMessage.Contains(expectedValidationMessage)), $"Fail : Validation message does not macthed. Expected validation message is '{expectedValidationMessage}' and actual is '{currentValidationMessage}'.");
            }

        }

        /// <summary>
        /// Property-grid counterpart of CheckValidationOnControl: counts error outlines inside the
        /// titled dialog, then under cssSelector, then optionally reads the hovered error reason.
        /// </summary>
        public static void CheckValidationOnPropertyGrid(WebDriverWait waitableDriver, RemoteWebDriver driver, string dialogTitle, string cssSelector, int expectedTotalValidationCount, int actualValidationCountOnProperty, string expectedValidationMessage = "", bool checkValidationMessage = false)
        {
            // First check total validation on Dialog
            IWebElement dialog = GetDialogByTitle(waitableDriver, dialogTitle);
            // A fixed one-second pause lets validation outlines render before they are counted.
            Thread.Sleep(TimeSpan.FromSeconds(1));
            object validationCountOnProperty = driver.ExecuteScript("return $(arguments[0]).find('.dpc-validation-outline--error').length", dialog);
            int selectAllValidationCountOnPage = Convert.ToInt32(validationCountOnProperty);
            FrameworkUnitTestAssertion.Assert(selectAllValidationCountOnPage.Equals(expectedTotalValidationCount), $"Fail : Total validation count does not matched. Expected total validation count is '{expectedTotalValidationCount}' and actual is '{selectAllValidationCountOnPage}'.");

            //Second check validation on control
            object ele = driver.ExecuteScript($"return $(\"{cssSelector} .dpc-validation-outline--error\").length");
            FrameworkUnitTestAssertion.Assert(ele != null && (Convert.ToInt32(ele).Equals(actualValidationCountOnProperty)), "Fail : Unable to find validation on property grid property.");

            //Third check validation message on control
            if (checkValidationMessage)
            {
                Actions action = new Actions(driver);
                IWebElement ele2 = waitableDriver.GetElementByCssSelector($"{cssSelector} .dpc-validation-outline--error");
                FrameworkUnitTestAssertion.AssertNotNull(ele2, "Fail : Unable to find validation element on control.");
                // A real pointer move through Actions, as the error reason is only shown while the
                // outlined element is hovered.
                action.MoveToElement(ele2).Perform();
                Thread.Sleep(TimeSpan.FromSeconds(1));
                IWebElement tooltip = waitableDriver.GetElementByCssSelector($".dpc-validation-error:visible .dpc-validation-error__reason", false);
                FrameworkUnitTestAssertion.AssertNotNull(tooltip, "Fail : Unable to find tooltip on form control.");
                string currentValidationMessage = driver.ExecuteScript($"return $('.dpc-validation-error:visible .dpc-validation-error__reason').text()") as string;
                FrameworkUnitTestAssertion.Assert((!string.IsNullOrEmpty(currentValidationMessage) && currentValidationMessage.Contains(expectedValidationMessage)), $"Fail : Validation message does not macthed. Expected validation message is '{expectedValidationMessage}' and actual is '{currentValidationMessage}'.");
            }

        }

        /// <summary>
        /// Asserts that the notification box is visible and that the first notification popup span
        /// reads exactly "Flow Ended"; no click is made.
        /// </summary>
        public static void CloseSyncFlowMessageDialog(WebDriverWait waitableDriver)
        {
            IWebElement notificationBox = waitableDriver.GetElementById("NotificationBox:visible", false);
            FrameworkUnitTestAssertion.AssertNotNull(notificationBox, "Fail: Notification box is not visible after running the flow.");
            IWebElement closeIcon = waitableDriver.GetElementByCssSelector(".NotificationPOPUP p span", false);
            FrameworkUnitTestAssertion.AssertNotNull(closeIcon, "Fail : Flow ended ui element not found on notification box.");
            string notificationText = closeIcon.Text;
            FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(notificationText) && notificationText.Equals("Flow Ended"), $"Fail : Flow ended ui message does not matched. Expected is 'Flow Ended' and actual is '{notificationText}'.");
        }

        /// <summary>
        /// Signs in again through the login page with automatic sign-in turned off, then waits for
        /// the page container and handles the browser warning dialog.
        /// </summary>
        public static void LoginUserAfterLogout(WebDriverWait waitableDriver, string userName, string password, RemoteWebDriver driver)
        {
            string url = Helpers.GetBaseUrl();

            // AutoSignIn=false keeps the login form on screen so the credentials can be typed;
            // ReturnUrl sends the browser back to the studio after login.
            driver.Navigate().GoToUrl($"{url}/Login?AutoSignIn=false&ReturnUrl={url}/Primary/StudioH");
            // Uses the default 60-second wait of AssertIfElementIsPresent.
            AssertIfElementIsPresent(driver, ".login:visible", "Login page is not displayed after logout", notNull: true);
            // Get username editbox and complete its task
            IWebElement indexUserNameTxtbox = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_username")));
            FrameworkUnitTestAssertion.AssertNotNull(indexUserNameTxtbox, "User Name text box not found.");
            indexUserNameTxtbox.Clear();
            indexUserNameTxtbox.SendKeys(userName);

            // Get password edit box & complete its task.
            IWebElement passwordTextbox = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.Id("txt_login_password")));
            FrameworkUnitTestAssertion.AssertNotNull(passwordTextbox, "Password text box found.");
            passwordTextbox.Clear();
            passwordTextbox.SendKeys(password);

            // Get login button.
            IWebElement loginBtn = waitableDriver.UntilWithoutTimeout(d => d.FindElement(By.Id("btn_login_submit")));
            FrameworkUnitTestAssertion.AssertNotNull(loginBtn, "Login button not found.");
            loginBtn.Click();

            // The page container showing up is taken as proof that login succeeded.
            IWebElement pageContainer = waitableDriver.GetElementByCssSelector($"#Page-CNT", false);
            FrameworkUnitTestAssertion.AssertNotNull(pageContainer, "PageContainer not found after Login.");
            // Only does anything on Firefox; see CheckDesignerNotSupportedWarningDialog.
            CheckDesignerNotSupportedWarningDialog(waitableDriver, driver);
        }

        /// <summary>
        /// Native click after asserting the element exists and closing notifications; a null
        /// controlSelector is swapped for an empty string before the lookup.
        /// </summary>
        public static void FindElementAndClickOnIt(WebDriverWait waitableDriver, RemoteWebDriver driver, string controlSelector, string assertionText)
        {
            IWebElement element = waitableDriver.GetElementByCssSelector(controlSelector ?? "", false);
            FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail : {assertionText}");
            CheckNotification(waitableDriver, driver);
            element.Click();
        }

        /// <summary>
        /// Waits until no element matches loadingCssSelector, counting matches in the page rather
        /// than checking visibility, so a hidden overlay still in the page keeps it waiting.
        /// </summary>
        public static void DetectLoadingOverlay(WebDriverWait waitableDriver, string loadingCssSelector)
        {
            object value = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    object searchValue = (d as IJavaScriptExecutor).ExecuteScript($"return $('{loadingCssSelector}').length");
                    if (Convert.ToInt32(searchValue) != 0) // 0 -> overlay disappear 
                    {
                        return null;
                    }
                    return "overlay disappear";
                }
                return null;
            });

            // Fails the test if the overlay was still present when the wait ended.
            FrameworkUnitTestAssertion.AssertNotNull(value, $"Fail : Loading overlay is stil appear on folder.");
        }

        /// <summary>
        /// Expands the parent folder, waits for the tree to finish loading, then clicks the child,
        /// so the child is in the tree before it is clicked.
        /// </summary>
        public static void GetFocusOnAddedFolder(HomePage homePage, string parentFolderName, string childFolderName)
        {
            homePage.LeftPanel.FolderTree.Expand(parentFolderName);
            homePage.LeftPanel.FolderTree.WaitForTreeLoading();
            homePage.LeftPanel.FolderTree.Click(childFolderName);
            homePage.WaitForPortalSpinner();
        }

        /// <summary>
        /// On Firefox only (name compared ignoring case), dismisses the unsupported-browser message
        /// dialog if its text says the current browser is not supported, clicking dismiss again
        /// until no warning icon is visible.
        /// </summary>
        public static void CheckDesignerNotSupportedWarningDialog(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            string browser = CapabilitiesHandling.GetBrowserName(driver.Capabilities);
            if (browser.Equals("firefox", StringComparison.OrdinalIgnoreCase))
            {
                DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                // Both lookups pass assertNotNull false, as the dialog is often absent and that is
                // not a failure.
                var supportedMessage = waitableDriver.GetElementByCssSelector($"div.message-dialog-overlay", assertNotNull: false);
                var warningIcon = waitableDriver.GetElementByCssSelector($".message-dialog .dialog-message:visible", assertNotNull: false);
                var parentIcon = SmokeTestHelper.GetElementUsingJquery(waitableDriver, "$('.message-dialog .warningIcon').parent().find('.dialog-message')");
                if (parentIcon != null)
                {
                    var warningIconText = parentIcon.Text;
                    var supportedText = $"{CapabilitiesHandling.GetBrowserName(driver.Capabilities)} is not a supported browser for the Decisions Studio";
                    // Case-insensitive substring test, so extra text around the expected sentence
                    // still matches.
                    var isSupportedText = !string.IsNullOrEmpty(warningIconText) && warningIconText.IndexOf(supportedText, StringComparison.OrdinalIgnoreCase) > -1;
                    // Dismissal only runs when the overlay exists and the message text matched;
                    // otherwise the method returns without doing anything.
                    if (supportedMessage != null && isSupportedText)
                    {
                        IWebElement warningDismissBtn = waitableDriver.GetElementByCssSelector($".ui-dialog #btnCloseDialog:visible", assertNotNull: false);
                        FrameworkUnitTestAssertion.AssertNotNull(warningDismissBtn, "Fail : Dismiss button not found on warning message dialog.");
                        // Clicked through jQuery, so the click reaches the button even if
                        // something lies over it.
                        driver.ExecuteScript("$('.ui-dialog #btnCloseDialog').click()");
                        // Each poll that still sees a visible warning icon clicks dismiss again
                        // and returns null; the wait ends once no icon is visible.
                        object value = waitableDriver.UntilWithoutTimeout(d =>
                        {
                            if (d is IJavaScriptExecutor)
                            {
                                object searchValue = (d as IJavaScriptExecutor).ExecuteScript($"return $('.message-dialog .warningIcon:visible').length");
                                if (Convert.ToInt32(searchValue) > 0)
                                {
                                    driver.ExecuteScript("$('.ui-dialog #btnCloseDialog').click()");
                                    return null;
                                }
                                return "closed";
                            }
                            return null;
                        });
                        FrameworkUnitTestAssertion.AssertNotNull(value, $"Fail : Message dialog is still visible on {CapabilitiesHandling.GetBrowserName(driver.Capabilities)}.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id of the current user's first assignment whose EntityName equals
        /// assignmentName, or an empty string if none matches.
        /// </summary>
        public static string GetAssignmentId(string assignmentName)
        {
            string assignmentId = "";
            Assignment[] assignments = AssignmentService.Instance.GetMyAssignments(UserContextHolder.GetCurrent());
            Assignment assignment = assignments.FirstOrDefault(t => t.EntityName == assignmentName);
            if (assignment != null)
                assignmentId = assignment.AssignmentId;
            return assignmentId;
        }

        /// <summary>
        /// Same lookup as the overload above, but for the user context passed in, so assignments of
        /// another signed-in user can be read.
        /// </summary>
        public static string GetAssignmentId(string assignmentName, AbstractUserContext currentContext)
        {
            string assignmentId = "";
            Assignment[] assignments = AssignmentService.Instance.GetMyAssignments(currentContext);
            Assignment assignment = assignments.FirstOrDefault(t => t.EntityName == assignmentName);
            if (assignment != null)
                assignmentId = assignment.AssignmentId;
            return assignmentId;
        }

        /// <summary>
        /// Polls the page's script loader definitions until a key contains scriptName at an index
        /// greater than 0.
        /// </summary>
        public static void CheckScriptLoadedOrNot(WebDriverWait waitableDriver, RemoteWebDriver driver, string scriptName)
        {
            string scriptLoaded = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    // The grep keeps keys where indexOf is above 0, so scriptName at the very
                    // start of a key does not count: with "Foo", "lib/Foo.js" (index 4) matches
                    // but "Foo.js" (index 0) does not.
                    object returnedValue = (d as IJavaScriptExecutor).ExecuteScript($"return $.grep(Object.keys($DP.ScriptLoader.scriptDefs), function(n) {{ return n.indexOf('{scriptName}')>0}})");
                    // Selenium hands back a JavaScript array as a collection, so any element in it
                    // means at least one key matched.
                    if ((returnedValue as IEnumerable<object>)?.Any() == true)
                    {
                        return "Script loaded successfully.";
                    }
                    return null;
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(scriptLoaded, $"Fail : '{scriptName}' does not loaded.");
        }

        /// <summary>
        /// Creates a password-authenticated account through the service as the system user. A new
        /// GUID is its id and also the local part of its email, so repeated calls do not collide.
        /// </summary>
        public static Account CreateNewAccount(bool canUsePortal = false, string password = "decisions")
        {
            Account newAccount = new Account();
            newAccount.AccountID = Guid.NewGuid().ToString();
            newAccount.EmailAddress = newAccount.AccountID + "@testmail.example";
            newAccount.EntityFolderID = "ACCOUNTS FOLDER";
            newAccount.CanUsePortal = canUsePortal;
            newAccount.AuthenticationType = UserAuthenticationType.Password;
            AccountService.Instance.AddNewAccount(new SystemUserContext(), newAccount, null, password);
            return newAccount;
        }

        /// <summary>
        /// Creates a group whose name has a GUID appended after an underscore, so the same
        /// groupName can be used by several tests; the group is added as the system user.
        /// </summary>
        public static Group CreateNewGroup(string groupName, string defaultFolderId = "MY__DESIGNS__FOLDER__ID", string defaultUrlParameters = null, string groupDescription = null)
        {
            Group newGroup = new Group();
            newGroup.EntityName = string.Format($"{groupName}_{Guid.NewGuid()}");
            newGroup.DefaultFolderId = defaultFolderId;
            // This platform's groups have no default URL parameters (a group setting of another
            // version), so a test that needs them cannot make its group here.
            if (defaultUrlParameters != null)
                throw new NotSupportedException("Groups have no default URL parameters on this platform.");
            newGroup.EntityDescription = groupDescription;
            GroupService.Instance.AddNewGroup(new SystemUserContext(), newGroup);
            return newGroup;
        }

        /// <summary>
        /// Polls a JavaScript expression until its result, turned into a string, equals
        /// expectedValue exactly; script is given without "return", which is prefixed here.
        /// </summary>
        public static void CheckValueOnElement(RemoteWebDriver driver, string script, string expectedValue, string assertionText, int timeSpanValue = 60)
        {
            var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds((double)timeSpanValue));
            // Kept outside the lambda so the failure message can show the last value read.
            string actualValue = string.Empty;
            object value = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    // Convert.ToString turns a null script result into an empty string, so the
                    // comparison never meets null.
                    actualValue = Convert.ToString((d as IJavaScriptExecutor).ExecuteScript($"return {script}"));
                    if (actualValue.Equals(expectedValue))
                    {
                        return "closed";
                    }
                    return null;
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(value, $"Fail : {assertionText}. Expected : '{expectedValue}' and Actual : '{actualValue}'.");
        }

        /// <summary>
        /// Opens the details of a visible error dialog if one shows up within three seconds; no
        /// dialog is not a failure, but a dialog without a visible details button is.
        /// </summary>
        public static void CheckErrorDialog(RemoteWebDriver driver)
        {
            var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(3));
            IWebElement detailsErrorElement = null;
            IWebElement errorDialog = waitableDriver.GetElementByCssSelector($".error-dialog:visible", assertNotNull: false);
            if (errorDialog != null)
            {
                detailsErrorElement = waitableDriver.GetElementByCssSelector($".error-dialog:visible .ui-dialog-buttonset [id^='viewErrorDetails']:visible", assertNotNull: false);
                FrameworkUnitTestAssertion.AssertNotNull(detailsErrorElement, "Fail : Details button on error dialog does not visible.");
                // The details button is clicked through jQuery on the same selector that was just
                // checked.
                driver.ExecuteScript("$('.error-dialog:visible .ui-dialog-buttonset [id^=\"viewErrorDetails\"]:visible').click()");
            }
        }

        /// <summary>
        /// Like FindElementAndClickOnIt, but the final click goes through script
        /// (ExecuteClickEvent), for elements a native click cannot reach.
        /// </summary>
        public static void CheckElementAndExecuteClickEvent(WebDriverWait waitableDriver, RemoteWebDriver driver, string controlSelector, string assertion)
        {
            IWebElement element = waitableDriver.GetElementByCssSelector(controlSelector ?? "", false);
            FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail : {assertion}");
            CheckNotification(waitableDriver, driver);
            element.ExecuteClickEvent(driver);
        }



        /// <summary>
        /// Clicks the field to focus it, clears it, then types inputValue, so the new text replaces
        /// the old rather than being added to it.
        /// </summary>
        public static void FindElementAndProvideInput(WebDriverWait waitableDriver, string elementSelector, string assertionText, string inputValue)
        {
            IWebElement element = waitableDriver.GetElementByCssSelector(elementSelector, false);
            FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail : {assertionText}");
            element.Click();
            element.Clear();
            element.SendKeys(inputValue);
        }

        /// <summary>
        /// Asserts that an element matching elementSelector is present, or with notNull false that
        /// it is absent, using a wait of timeSpanValue seconds (default 60).
        /// </summary>
        public static void AssertIfElementIsPresent(RemoteWebDriver driver, string elementSelector, string assertionText, int timeSpanValue = 60, bool notNull = true)
        {
            var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds((double)timeSpanValue));
            IWebElement element = waitableDriver.GetElementByCssSelector(elementSelector, false);
            if (notNull)
            {
                FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail : {assertionText}");
            }
            else
            {
                FrameworkUnitTestAssertion.AssertIsNull(element, $"Fail : {assertionText}");
            }
        }

        /// <summary>
        /// Polls until the jQuery match count for elementSelector equals Count exactly, failing the
        /// test with assertionText if it never does.
        /// </summary>
        public static void CheckLengthOfTheElement(WebDriverWait waitableDriver, string elementSelector, int Count, string assertionText)
        {
            object value = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor)
                {
                    object totalCount = (d as IJavaScriptExecutor).ExecuteScript($"return $(\"{elementSelector}\").length");
                    if (Convert.ToInt32(totalCount).Equals(Count))
                    {
                        return "closed";
                    }
                    return null;
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(value, $"Fail : {assertionText}");
        }

        /// <summary>
        /// Use this method to upload file using drag and drop (not click)
        /// </summary>
        /// <param name="driver"></param>
        /// <param name="fileUploadContainer">Root element of the control
        /// <example>#fileUploadControl </example></param>   
        /// <param name="filePath">Data path of the file to upload</param>
        /// <param name="offsetX">drag and drop icon might move when uploading a file,
        /// to avoid this use this offsetX</param>
        /// <param name="offsetY">drag and drop icon might move when uploading a file,
        /// to avoid this use this offsetY</param>
        public static void DragAndDropFile(RemoteWebDriver driver, IWebElement fileUploadContainer, string filePath, int offsetX = 0, int offsetY = 0)
        {
            // Checks the local file before touching the browser, so a wrong path fails with
            // FileNotFoundException instead of a Selenium error.
            if (!File.Exists(filePath))
                throw new FileNotFoundException(filePath);

            // The script creates a hidden file input; once a file is chosen, it fires dragenter,
            // dragover and drop at the target with the chosen files, then removes the input 25 ms
            // later.
            const string jsScript = @"
        var target = arguments[0],
            offsetX = arguments[1],
            offsetY = arguments[2],
            document = target.ownerDocument || document,
            window = document.defaultView || window;

        var input = document.createElement('INPUT');
        input.type = 'file';
        input.style.display = 'none';
        input.onchange = function () {
          target.scrollIntoView(true);

          var rect = target.getBoundingClientRect(),
              x = rect.left + (offsetX || (rect.width >> 1)),
              y = rect.top + (offsetY || (rect.height >> 1)),
              dataTransfer = { files: this.files };

          ['dragenter', 'dragover', 'drop'].forEach(function (name) {
            var evt = document.createEvent('MouseEvent');
            evt.initMouseEvent(name, !0, !0, window, 0, 0, 0, x, y, !1, !1, !1, !1, 0, null);
            evt.dataTransfer = dataTransfer;
            target.dispatchEvent(evt);
          });

          setTimeout(function () { document.body.removeChild(input); }, 25);
        };
        document.body.appendChild(input);
        return input;
        ";

            // The drop target is the #DataMultiFileUpload element inside the given container, not
            // the container itself.
            WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(driver, 60);
            IWebElement fileContainerEle = waitableDriver.GetElementByCssSelector(fileUploadContainer, "#DataMultiFileUpload", assertNotNull: false);
            FrameworkUnitTestAssertion.AssertNotNull(fileContainerEle, "Fail: File upload area does not found in file upload container.");
            // Offsets of 0 fall back to half the target's size through ||, so the drop lands at
            // the centre; for a 200-pixel-wide target with offsetX 0, x is rect.left + 100.
            IWebElement input = (IWebElement)driver.ExecuteScript(jsScript, fileContainerEle, offsetX, offsetY);
            // SendKeys with a path sets the input's files, which fires its change handler and with
            // it the drop events.
            input.SendKeys(filePath);
            WaitTillUploadComplete(driver);
        }

        /// <summary>
        /// Wait for complete upload of file and till the spinner goes away
        /// </summary>
        /// <param name="driver"></param>
        public static void WaitTillUploadComplete(RemoteWebDriver driver)
        {
            // Waits up to 60 seconds for the upload progress label to be present and hidden.
            WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(driver, 60);
            waitableDriver.UntilWithoutTimeout(d =>
            {
                IWebElement percentageLabel = driver.FindElementSafe(By.Id("percentage"));
                // A missing label gives null, and null == false is false, so the wait goes on
                // until the label exists and reports not displayed.
                return percentageLabel?.Displayed == false;
            });
        }

        /// <summary>
        /// Clicks the top-bar refresh icon after closing notifications, failing if the icon is
        /// missing; it does not wait for the page to reload.
        /// </summary>
        public static void RefreshPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            // First check refresh icon present on the breadcrumb
            IWebElement refreshIcon = waitableDriver.GetElementByCssSelector(".dp-portal-topbar__refresh-page", false);
            FrameworkUnitTestAssertion.AssertNotNull(refreshIcon, "Fail: Unable to find refresh icon on the breadcrumb");

            //Second click on refresh icon
            CheckNotification(waitableDriver, driver);
            refreshIcon.Click();
        }

        /// <summary>
        /// Checking whether control is semantically registered or not.If yes then alt value will be added
        /// </summary>
        public static void AssertIfImageControlIsSemantic(IWebElement imageContainer, string expectedAltValue)
        {

            bool isDisplayed = false;
            // assert image control found
            isDisplayed = imageContainer.FindElementSafe(By.TagName("img")) != null;
            FrameworkUnitTestAssertion.Assert(isDisplayed, "Fail: Not a semantic control");

            //assert added alt value
            string actualAttributeValue = imageContainer.FindElement(By.TagName("img")).GetAttribute("alt");
            // The alt text must equal expectedAltValue exactly, with case and spaces counted.
            FrameworkUnitTestAssertion.Assert(isDisplayed && actualAttributeValue.Equals(expectedAltValue), $"Fail: Alt value does not match for the image control, Expected alt Value: '{expectedAltValue}', Actual alt Value: '{actualAttributeValue}'");

        }

        /// <summary>
        /// Returns the text currently selected in the page, for example after a test double-clicks
        /// or drags over text.
        /// </summary>
        public static string GetSelectedString(RemoteWebDriver driver)
        {
            var script = "return window.getSelection().toString();";
            return driver.ExecuteScript(script) as string;
        }

        /// <summary>
        /// Returns a condition for a WebDriverWait: the element when it is clickable, otherwise
        /// null so the wait keeps polling. FindElement throws when nothing matches, so the null
        /// check alone does not cover a missing element.
        /// </summary>
        public static Func<IWebDriver, IWebElement> ElementIsClickable(By locator)
        {
            return driver =>
            {
                IWebElement element = driver.FindElement(locator);
                return (element != null && WebElementExtender.IsClickable(element)) ? element : null;
            };
        }

        /// <summary>
        /// Fails the test when nothing matches cssSelector; otherwise returns the attribute from
        /// the first match, using WebTestsHelper's default wait.
        /// </summary>
        public static string GetAttributeValueOfElement(RemoteWebDriver driver, string cssSelector, string attribute)
        {
            IWebElement searchBox = WebTestsHelper.GetWaitableDriver(driver).GetElementByCssSelector(cssSelector, assertNotNull: true);
            return searchBox.GetAttribute(attribute);
        }

        /// <summary>
        /// Reverts an entity to a named checkpoint through its context menu: Manage, then Revert To
        /// Version, select the checkpoint, confirm, and check that the dialog closed.
        /// </summary>
        public static void RevertToVersion(HomePage homePage, string entityName, string checkpointName)
        {
            homePage.ListPageGridView.ContextClickOnEntity(entityName);
            ContextMenu contextMenu2 = new ContextMenu(homePage.GetDriver());
            FrameworkUnitTestAssertion.Assert(contextMenu2.IsVisibleWithWait(5), "Fail: Action menu is not displayed after context clicking on report.");
            contextMenu2.HoverOnAction("Manage");
            contextMenu2.ClickOnSubAction("Revert To Version");

            // Check "Revert To Version" page displayed
            MakeSelectionActionHandler makeSelectionActionHandler = new MakeSelectionActionHandler(homePage, MakeSelectionType.ListBox, "Revert To Version");
            // Checks the checkpoint is listed before selecting it, so a missing checkpoint fails
            // with a clear message rather than at the selection step.
            FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.Selector.HasSelectionOption(checkpointName), $"Fail: '{checkpointName}' created checkpoint is not present on the 'Revert To Version' dialog.");

            //select the created checkpoint from the select options on 'Revert To Version' dialog
            makeSelectionActionHandler.Selector.SelectOption(checkpointName);
            // The selection is read back and compared, as selecting an option does not by itself
            // confirm which option the list box now shows.
            string selectedOption = makeSelectionActionHandler.Selector.SelectedOption;
            FrameworkUnitTestAssertion.Assert(selectedOption == checkpointName, $"Fail: Not getting {checkpointName} checkpoint as selected after selecting it, getting selected checkpoint as '{selectedOption}'.");
            //click on 'Ok' button of make selection dialog to save
            makeSelectionActionHandler.ClickOnOkButton();
            FrameworkUnitTestAssertion.Assert(makeSelectionActionHandler.IsDialogClosed(), "Fail: 'Revert To Version' dialog does not get save after clicking on 'Revert' button.");
            // Waits for the spinner after the dialog closes, so the reverted entity has loaded
            // before the caller continues.
            homePage.WaitUntilSpinnerGone();
        }



    }


}
