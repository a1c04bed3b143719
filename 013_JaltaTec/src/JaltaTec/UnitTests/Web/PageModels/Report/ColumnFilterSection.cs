/*
 * Wrappers for the filter layer's search box, its combo box and the drop-down list the combo
 * opens. ColumnFilterSection hands out one text box wrapper and one combo wrapper, both built over
 * the same container element and created on first use. Each control finds its input and icons in
 * that element again on every access. Opening the combo builds a FilterLayerComboLayer, which uses
 * the driver behind the element to search the page for the open drop-down.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Internal;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using static JaltaTec.UnitTests.Web.PageModels.Report.Common.ReportViewer;

namespace JaltaTec.UnitTests.Web.PageModels.Report
{
    public class ColumnFilterSection
    {
        IWebElement section;
        FilterLayerTextBox searchTextBox;
        FilterLayerCombo columnFilterCombo;

        /// <summary>
        /// Created on the first read and reused afterwards. It searches the same section element as
        /// ColumnFilterCombo.
        /// </summary>
        public FilterLayerTextBox SearchTextBox
        {
            get
            {
                if (searchTextBox == null)
                {
                    searchTextBox = new FilterLayerTextBox(section);
                }
                return searchTextBox;
            }
        }

        public FilterLayerCombo ColumnFilterCombo
        {
            get
            {
                if (columnFilterCombo == null)
                {
                    columnFilterCombo = new FilterLayerCombo(section);
                }
                return columnFilterCombo;
            }
        }

        public ColumnFilterSection(IWebElement container)
        {
            this.section = container;
        }
    }

    public class FilterLayerCombo
    {
        IWebElement combo;

        public FilterLayerCombo(IWebElement container)
        {
            this.combo = container;
        }


        IWebElement Input => combo.FindElementSafe(By.ClassName("dpc-combo-box__input"));

        public IWebElement DropDownArrow => combo.FindElementSafe(By.ClassName("dpc-combo-box__arrow-down"));

        IWebElement ClearIcon => combo.FindElementSafe(By.ClassName("dpc-combo-box__clear"));

        /// <summary>
        /// The setter clicks the clear icon, when one is present, before typing the new value.
        /// </summary>
        public string Value
        {
            get { return Input.GetAttribute("value"); }
            set { ClearValue(); Input.SendKeys(value); }
        }

        public bool IsLoaded => combo != null && combo.Displayed;

        /// <summary>
        /// Does nothing when no clear icon is present.
        /// </summary>
        public void ClearValue()
        {
            ClearIcon?.Click();
        }


        /// <summary>
        /// Recovers the driver from the element through IWrapsDriver. The cast throws if the
        /// element wraps no driver, and the as-conversion gives null if that driver is not a
        /// RemoteWebDriver. The new layer then waits up to 5 seconds for the drop-down.
        /// </summary>
        public FilterLayerComboLayer ClickOnDropDownArrow()
        {
            DropDownArrow.Click();
            return new FilterLayerComboLayer(((IWrapsDriver)combo).WrappedDriver as RemoteWebDriver);
        }

        /// <summary>
        /// Always clicks the arrow first, even if the list is already open.
        /// </summary>
        public void SelectOption(string option)
        {
            var layer = ClickOnDropDownArrow();
            layer.SelectOption(option);
        }
    }

    public class FilterLayerTextBox
    {
        IWebElement container;
        public FilterLayerTextBox(IWebElement container)
        {
            this.container = container;
        }


        IWebElement SearchInput => container.FindElementSafe(By.ClassName("dpc-search-field__input"));
        IWebElement SearchClear => container.FindElementSafe(By.ClassName("dpc-search-field__clear"));

        /// <summary>
        /// The setter uses the input's own Clear before typing, while the Clear method below clicks
        /// the field's clear icon instead.
        /// </summary>
        public string Text
        {
            get { return SearchInput.GetAttribute("value"); }
            set { SearchInput.Clear(); SearchInput.SendKeys(value); }
        }

        public void TabOut()
        {
            SearchInput.SendKeys(Keys.Tab);
        }

        public void Clear()
        {
            SearchClear.SafeClick();
        }
    }

    public class FilterLayerComboLayer : BaseSubPage
    {
        IWebElement layer;

        public FilterLayerComboLayer(RemoteWebDriver driver) : base(driver)
        {
            // Looked up through the driver, so the drop-down is searched page-wide rather than
            // inside the combo.
            layer = WebTestsHelper.GetWaitableDriver(_driver, 5).GetElementByCssSelector(".dpc-drop-down", false);
        }

        IWebElement[] Options => layer.FindElementsSafe(By.ClassName("dpc-drop-down__option")).ToArray();

        public void SelectOption(string option)
        {
            // Matches the option text exactly, and the assertion names any option that is missing.
            var optionEle = Options.FirstOrDefault(x => x.Text == option);
            FrameworkUnitTestAssertion.Assert(optionEle != null, $"Fail: '{option}' options is not found");
            optionEle.Click();
        }

        public bool IsDisplayed => layer != null && layer.Displayed;


        /// <summary>
        /// Checks once without waiting, using exact text, and returns true when at least one option
        /// matches.
        /// </summary>
        public bool HasOption(string option)
        {
            return Options.Where(x => x.Text == option).Count() > 0;
        }

    }
}
