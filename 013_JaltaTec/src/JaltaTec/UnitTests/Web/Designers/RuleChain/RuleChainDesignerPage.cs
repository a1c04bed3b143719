/*
 * Drives the rule chain designer page in browser tests through Selenium. The constructor passes a
 * query string built from a fixed folder id and the rule id to the base page. It then skips the
 * designer lock, waits for the reload, and only after that looks up the root element by its
 * data-flowid attribute. Canvas and GetSelectedStepId build on that root element, so they are
 * usable only once construction has finished. The background colour is set through the right-side
 * property grid and then checked by polling the computed CSS of the canvas.
 */
using System;
using System.Drawing;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Designers.Rule;
using Decisions.UnitTests.Web.Designers;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.Designers.RuleChain
{
    public class RuleChainDesignerPage : BaseDesignerPage
    {
        /// <summary>
        /// Rule chain id used both in the page URL and in the CSS selector that finds the designer
        /// root.
        /// </summary>
        private readonly String ruleId;
        /// <summary>
        /// Backing field for the lazily built Canvas; null until the property is first read.
        /// </summary>
        private Canvas canvas;
        private const string RULECHAIN_DESIGNER_FOLDER_ID = "cc92598a-d8b8-11ea-9424-f8633fdc1c65";

        /// <summary>
        /// Builds an attribute selector such as "[data-flowid='abc']" that matches the designer
        /// element carrying this rule id.
        /// </summary>
        protected String GetDesignerSelector(String ruleId)
        {
            return $"[data-flowid='{ruleId}']";
        }

        /// <summary>
        /// Reads the selection through Canvas, so the first access also creates the canvas model.
        /// </summary>
        public override string GetSelectedStepId
        {
            get
            {
                return this.Canvas.GetSelectedNodeId();
            }
        }

        /// <summary>
        /// The query string carries the folder id, the Tiles page name, the flow id and
        /// action=edit, so the designer opens in edit mode for this rule chain.
        /// </summary>
        public RuleChainDesignerPage(RemoteWebDriver driver, String ruleId) : base(driver,
            $"?FolderId={RULECHAIN_DESIGNER_FOLDER_ID}&pageName=Tiles&flowId={ruleId}&action=edit", true)
        {
            this.ruleId = ruleId;

            // Lock skipping and the reload wait come before the root lookup, so that lookup runs
            // against the reloaded designer.
            DesignerTestHelper.SkipDesignerLock(driver);
            DesignerTestHelper.WaitReloading(driver);
            this.rootElement = GetRuleChainDesigner();
        }

        protected IWebElement GetRuleChainDesigner()
        {
            // Relies on the waitable driver to retry the lookup while the designer renders; a
            // missing designer fails the test with the rule id in the message.
            var designer = WaitableDriver.GetElementByCssSelector(this.GetDesignerSelector(ruleId));
            FrameworkUnitTestAssertion.AssertNotNull(designer, $"Rule Chain designer is not found for rule Id: {ruleId}");
            return designer;
        }

        public UnitTestsRunnerPage OpenUnitTestsPage()
        {
            // The debug header action opens the unit test runner, which is then modelled on the
            // same driver.
            Header.Debug();
            return new UnitTestsRunnerPage(_driver);
        }

        public Canvas Canvas
        {
            // Created once and reused, and bound to rootElement; reading this before the
            // constructor sets rootElement would bind it to null.
            get
            {
                if (canvas == null)
                    canvas = new Canvas(this, rootElement);

                return canvas;
            }
        }

        /// <summary>
        /// A non-empty colour goes through the picker dialog and confirms it, while null or empty
        /// clears the editor instead, e.g. SetDesignerBackgroundColor(null) resets to the default.
        /// </summary>
        public void SetDesignerBackgroundColor(string color)
        {
            var properties = this.RightSideBar.Properties;
            // The Designer Background editor sits under the Advanced then Colors groups, which
            // must be expanded before the editor can be located.
            properties.Expand("Advanced", "Colors");

            ColorEditor colorEditor = properties.GetEditorByDataLabel<ColorEditor>("Designer Background");

            if (!string.IsNullOrEmpty(color))
            {
                colorEditor.Pick();
                var colorPickerDialog = new JaltaTec.UnitTests.Web.PageModels.Dialogs.ColorPickerDialog(this, "Pick Color");
                colorPickerDialog.PickColor(color);
                colorPickerDialog.Pick();
            }
            else
            {
                colorEditor.Clear();
            }
        }

        /// <summary>
        /// Compares the exact computed CSS string, so callers pass the browser's rgba form, e.g.
        /// "#FF0000" is checked as "rgba(255, 0, 0, 1)".
        /// </summary>
        public void AssertDesignerBackgroundColor(string expectedbgColor)
        {
            string actualbgColor = "";
            bool isMatched = false;
            
            // Retries for up to 10 seconds while the new colour is applied; the last value read is
            // kept for the failure message.
            this.WaitUntil(() =>
            {
                var canvas = rootElement.FindElementSafe(By.ClassName("dp-flowroom"));
                actualbgColor = canvas.GetCssValue("background-color");
                return isMatched = actualbgColor.Equals(expectedbgColor);
            }, TimeSpan.FromSeconds(10));
                        
            FrameworkUnitTestAssertion.Assert(isMatched, $"Designer Background Color does not matched, expected: {expectedbgColor} and getting: {actualbgColor}");
        }
    }
}
