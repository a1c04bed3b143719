/*
 * Models the data designer screen for browser tests. The constructor waits for the designer to
 * finish loading, then captures the ".dpc-data-designer" element as rootElement. The top bar,
 * diagram view, list view and right panel are each built from that root on first access and reused
 * afterwards. Saving clicks the header close icon, confirms the "Save Inputs" dialog, then waits
 * for saving and for the spinner to go. View switching finds a tab button whose text matches an
 * enum member name.
 */
using System.Linq;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.Extenders;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace Decisions.UnitTests.Web.Designers.InputDataDesigner
{
    public class DataDesignerPage : BaseDesignerPage
    {
        DiagramView diagramView;
        ListView listView;
        DataDesignerTopBar topBar;

        public DataDesignerPage(RemoteWebDriver driver) : base(driver)
        {
            // Lock skipping and the reload wait run before the root lookup, so rootElement is
            // resolved only after the designer has reloaded.
            DesignerTestHelper.SkipDesignerLock(driver, 0);
            DesignerTestHelper.WaitReloading(driver);

            // Every lazily built sub-model receives this element, and the cached instances keep it
            // for as long as the page object lives.
            rootElement = WaitableDriver.GetElementByCssSelector(".dpc-data-designer");
        }

        public DataDesignerTopBar TopBar
        {
            get
            {
                // Created on first read and cached, so later reads return the same instance.
                if (topBar == null)
                    topBar = new DataDesignerTopBar(rootElement);
                return topBar;
            }
        }

        public DiagramView DiagramView
        {
            get
            {
                if (diagramView == null)
                    diagramView = new DiagramView(rootElement,this);
                return diagramView;
            }
        }

        public ListView ListView
        {
            get
            {
                if (listView == null)
                    listView = new ListView(rootElement,this);
                return listView;
            }
        }

        public void SaveAndClose()
        {
            // The close icon raises the save prompt, so the SaveDialog must be constructed after
            // this click.
            Header.ClickOnCloseIcon();
            var saveDialog = new SaveDialog(this, "Save Inputs");
            saveDialog.Save();
            Header.WaitForSaving();
            WaitUntilSpinnerGone();
        }

        public void ToggleProperties()
        {
            var topRightIcons = rootElement.FindElementSafeWithWait(By.ClassName("dpc-panel-toggler--right"));
            // The button is found by its "Properties" text inside the right-hand panel toggler; if
            // the lookup gives null, nothing is clicked.
            var propertiesButton = WaitableDriver.GetElementByCssSelector(topRightIcons, "li:contains(Properties)");
            propertiesButton?.Click();
        }

        public override JaltaTec.UnitTests.Web.PageModels.Designer.Helper.RightSidePanel RightSideBar
        {
            get
            {
                // Built lazily once from the driver and rootElement, then reused.
                if (rightSidePanel == null)
                {
                    rightSidePanel = new JaltaTec.UnitTests.Web.PageModels.Designer.Helper.RightSidePanel(_driver, rootElement, true);
                }

                return rightSidePanel;
            }
        }

        protected override IWebElement HelpCenterContainer
        {
            get
            {
                // Several help center elements can exist; this returns the first one currently
                // displayed, or null when none is shown.
                return rootElement.FindElementsSafe(By.ClassName("dp-helpcenter")).FirstOrDefault(x => x.Displayed);
            }
        }

        public void SwitchToView(DataDesignerViews views)
        {
            var view = EnumUtility.GetName(typeof(DataDesignerViews), views);
            // The whole button text must equal the enum member name, ignoring case only, so a tab
            // whose text adds extra words does not match.
            var viewButton = rootElement.FindElementsSafe(By.ClassName("dpc-tabs__button")).FirstOrDefault(s => s.Text.Equals(view,System.StringComparison.OrdinalIgnoreCase));
            // The assertion runs before the click, so a missing tab fails with this message rather
            // than a null dereference.
            FrameworkUnitTestAssertion.AssertNotNull(viewButton,$"'{view}' Tab does not present on designer header");
            viewButton.Click();
        }
    }
}
