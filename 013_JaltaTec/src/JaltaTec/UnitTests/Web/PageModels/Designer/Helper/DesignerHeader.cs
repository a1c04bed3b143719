/*
 * Page model for a designer's header bar in browser UI tests, supporting two header markup
 * variants chosen by a flag at construction. Initialize maps that flag to the class names and
 * selectors used for the header, the title, the action buttons and the close button. The header,
 * title and action-button lookups are re-run on every access, while the action bar and range
 * slider helpers are built once, on first use, around the header element found at that moment.
 * Most actions delegate to DesignerActionBar, and Debug and RunReport follow their click with
 * WaitForSaving, which watches a saving indicator appear and then disappear.
 */
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

#nullable enable
namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class DesignerHeader : BaseSubPage
    {
        /// <summary>
        /// Root element passed in by the owning page; every header lookup starts from it.
        /// </summary>
        private readonly IWebElement designer;
        /// <summary>
        /// Selects both the selector set in Initialize and the saving-detection strategy in
        /// WaitForSaving.
        /// </summary>
        private readonly bool isNewDesignerHeader;
        /// <summary>
        /// The four selector fields are null until Initialize runs, so the constructor must call it
        /// before any lookup is made.
        /// </summary>
        private string headerClassName;
        private string DesignerEntityNameClassName;
        private By actionButtonSelector;
        private string designerCloseButtonClassName;
        /// <summary>
        /// Cached by the ActionBar property after its first access.
        /// </summary>
        private DesignerActionBar? actionBar = null;
        private DesignerRangeSlider? designerRangeSlider;

        public DesignerHeader(RemoteWebDriver driver, IWebElement parentElement, bool isNewDesignerHeader) : base(
            driver)
        {
            this.isNewDesignerHeader = isNewDesignerHeader;
            designer = parentElement;
            Initialize();
        }

        /// <summary>
        /// Searched again on each access, so a re-rendered header is picked up; it can be null when
        /// the header is not in the page.
        /// </summary>
        private IWebElement? Header => designer.FindElementSafe(By.ClassName(headerClassName));

        /// <summary>
        /// Null when either the header or its title element is missing.
        /// </summary>
        public string? DesignerEntityName => Header?.FindElementSafe(By.ClassName(DesignerEntityNameClassName))?.Text;

        /// <summary>
        /// Returns the first action button whose text matches the name case-insensitively, so
        /// "debug" matches a button labelled "Debug", and asserts that one was found.
        /// </summary>
        private IWebElement? GetActionButton(string name)
        {
            var element = DesignerHeaderMenuContainer.FindElementsSafe(actionButtonSelector)
                .FirstOrDefault(s => s.Text.ToLower().Equals(name.ToLower()));
            FrameworkUnitTestAssertion.AssertNotNull(element, $"{name} action does not present on designer header");
            return element;
        }

        public void AssertEntityName(string entityName, string failMessage)
        {
            // Captured by the lambda, so the result of the last poll survives the wait and decides
            // the assertion below.
            var isMatched = false;

            WaitUntil(() => isMatched = DesignerEntityName!.Equals(entityName, StringComparison.OrdinalIgnoreCase),
                TimeSpan.FromSeconds(10));

            FrameworkUnitTestAssertion.Assert(isMatched,
                failMessage + ", expected: " + entityName + " but getting: " + DesignerEntityName);
        }

        /// <summary>
        /// Falls back to the header itself when no element with this id exists, so action buttons
        /// are searched in either layout.
        /// </summary>
        private IWebElement? DesignerHeaderMenuContainer =>
            Header.FindElementSafe(By.Id("designerHeaderMenuContainer")) ?? Header;

        /// <summary>
        /// Built once with the header element current at first use; later calls reuse that
        /// instance.
        /// </summary>
        private DesignerActionBar ActionBar
        {
            get
            {
                if (actionBar == null) actionBar = new DesignerActionBar(this, Header);
                return actionBar;
            }
        }

        public void Save()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Save);
        }

        public override void Close()
        {
            ClickOnCloseIcon();
        }

        public void ClickOnCloseIcon()
        {
            // Waits for the variant-specific close button to appear before clicking it.
            Header.FindElementSafeWithWait(By.ClassName(designerCloseButtonClassName)).Click();
        }

        public void CheckPoint()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Checkpoint);
        }

        public DebugDialog Debug()
        {
            IWebElement? debugButton = null;

            DoSafeFromStaling(() =>
            {
                // Polls for up to 15 seconds until the Debug button exists and is displayed,
                // keeping the last element found in debugButton.
                WaitUntil(() =>
                {
                    debugButton = GetActionButton("Debug");
                    return debugButton != null && debugButton.Displayed;
                }, TimeSpan.FromSeconds(15));
                FrameworkUnitTestAssertion.AssertNotNull(debugButton, "Debug button does not displayed on designer header");
                debugButton!.Click();
                // The dialog model is created only after any saving indicator has come and gone.
                WaitForSaving();
            });

            return new DebugDialog(this);
        }

        public void Preview()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Preview);
        }

        public void Paste()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Paste);
        }

        public void Cut()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Cut);
        }

        public void Copy()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Copy);
        }

        public bool HasShowControlEdgesSubAction()
        {
            return ActionBar.HasSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.ShowControlEdges);
        }

        /// <summary>
        /// Both branches click under the View action: true clicks ShowControlEdges and false clicks
        /// HideControlEdge.
        /// </summary>
        public void ShowControlEdges(bool showEdges)
        {
            if (showEdges)
                ActionBar.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.ShowControlEdges);
            else
                ActionBar.ClickOnSubAction(DesignerHeaderAction.View, DesignerHeaderSubAction.HideControlEdge);
        }

        /// <summary>
        /// Returns the header so calls can be chained, for example header.Undo().Redo().
        /// </summary>
        public DesignerHeader Undo()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Undo);
            return this;
        }

        /// <summary>
        /// Overload that picks a named entry under the Undo action instead of clicking Undo itself.
        /// </summary>
        public DesignerHeader Undo(string subAction)
        {
            ActionBar.ClickOnSubAction(DesignerHeaderAction.Undo, subAction);
            return this;
        }

        public DesignerHeader Redo()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.Redo);
            return this;
        }

        public void RunReport()
        {
            ActionBar.ClickOnAction(DesignerHeaderAction.RunReport);
            // The report run is treated as finished only after the save indicator clears and then
            // the spinner is gone.
            WaitForSaving();
            WaitUntilSpinnerGone();
        }

        public void ClickOnSubAction(DesignerHeaderAction action, DesignerHeaderSubAction subAction)
        {
            ActionBar.ClickOnSubAction(action, subAction);
        }

        /// <summary>
        /// Created on first access; its constructor waits for the slider element inside the header.
        /// </summary>
        public DesignerRangeSlider? DesignerRangeSlider
        {
            get
            {
                if (designerRangeSlider == null)
                {
                    designerRangeSlider = new DesignerRangeSlider(this, Header);
                }

                return designerRangeSlider;
            }
        }

        /// <summary>
        /// Two-phase wait: first up to one second for the indicator to show, so a save that never
        /// shows it does not hold the test long, then with WaitUntil's default timeout until it
        /// goes away. The old header shows it as the title text "Saving...", the new header as a
        /// loading element.
        /// </summary>
        public void WaitForSaving()
        {
            try
            {
                if (!isNewDesignerHeader)
                {
                    WaitUntil(() => { return this.DesignerEntityName == "Saving..."; }, TimeSpan.FromSeconds(1));

                    WaitUntil(() => { return this.DesignerEntityName != "Saving..."; });
                }
                else
                {
                    WaitUntil(() => { return Header.FindElementSafe(By.ClassName("dpc-designer-header__loading")) != null; },
                        TimeSpan.FromSeconds(1));

                    WaitUntil(() => { return Header.FindElementSafe(By.ClassName("dpc-designer-header__loading")) == null; });
                }
            }
            catch (StaleElementReferenceException)
            {
                // We are already clicked on to save icon. ignore waiting.
            }
        }

        /// <summary>
        /// Fills the selector fields: the new variant finds action buttons by class, the old one by
        /// label tags.
        /// </summary>
        private void Initialize()
        {
            if (isNewDesignerHeader)
            {
                headerClassName = "dpc-designer-header";
                DesignerEntityNameClassName = "dpc-designer-header__title";
                actionButtonSelector = By.ClassName("dpc-designer-action");
                designerCloseButtonClassName = "dpc-designer-header__close";
            }
            else
            {
                headerClassName = "DesignerHeader";
                DesignerEntityNameClassName = "designer-header-text";
                actionButtonSelector = By.TagName("label");
                designerCloseButtonClassName = "closeDesigner";
            }
        }
    }
}
