/*
 * Models a form's tab-order editor: a list of controls, each with a selection checkbox and a
 * tab-order input, plus select-all and Apply buttons. The constructor binds once to the first
 * displayed editor container. Every query re-reads the control rows from that container, so
 * results reflect the DOM at call time. Controls are found by the first row whose text contains
 * the given name.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.Extenders;

using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Designer.Helper
{
    public class TabEditor : BaseSubPage
    {
        #region Declaration of Variable
        private readonly IWebElement tabContainer;
        private readonly IWebElement selectAllCheckbox;
        #endregion

        #region Constructor
        public TabEditor(RemoteWebDriver driver, IWebElement parentElement) : base(driver)
        {
            // Only the first displayed container is used, and it is null when none is shown. The
            // select-all lookup is null-guarded for that case.
            tabContainer = parentElement.FindElementsSafe(By.ClassName("tb-container")).FirstOrDefault(s => s.Displayed);
            selectAllCheckbox = tabContainer?.FindElementSafe(By.Id("selectDeselectAll"));
        }
        #endregion

        #region Properties

        public bool IsAnyControlSelected => GetAllControls().Any(s => s.FindElementSafe(By.ClassName("dpc-checkbox__input")).Selected);
        /// <summary>
        /// True when no row has an unchecked box. This makes it true as well when the editor has no
        /// controls at all.
        /// </summary>
        public bool IsAllControlSelected => !GetAllControls().Any(s => s.FindElementSafe(By.ClassName("dpc-checkbox__input")).Selected == false);

        #endregion
        #region HelperFunction

        private IWebElement[] GetAllControls()
        {
            return tabContainer.FindElementsSafe(By.ClassName("dp-form-tab-editor__control")).ToArray();
        }

        public void SelectOrDeselectAll()
        {
            selectAllCheckbox.Click();
        }

        public TabEditor SelectUnselectControl(string name)
        {
            // Substring matching means a name such as "Name" also matches a row like "First Name"
            // if that row comes first.
            var control = GetAllControls().FirstOrDefault(s => s.Text.Contains(name));
            control.FindElementSafe(By.ClassName("dpc-checkbox__input")).Click();
            return this;
        }

        public void SetTabIndex(string controlName, int index)
        {
            var control = GetAllControls().FirstOrDefault(s => s.Text.Contains(controlName));
            IWebElement tabOrder = control.FindElementSafe(By.ClassName("dp-form-tab-editor__tab-order"));
            // The input is cleared before typing, so the new index replaces the old value instead
            // of being appended to it.
            tabOrder.Clear();
            tabOrder.SendKeys(index.ToString());
        }

        public void AssertTabIndex(string controlName, int index)
        {
            var tabOrder = 0;
            var isTabOrderMatched = false;
            // Polls for up to 10 seconds, re-reading the input's value each time; a null value
            // converts to 0. The flag and tabOrder keep the last poll's values for the assertion
            // message. For example, expecting 3 while the input shows 2 reports "Expected: 3 and
            // getting 2".
            WaitUntil(() =>
            {
                var control = GetAllControls().FirstOrDefault(s => s.Text.Contains(controlName));
                tabOrder = Convert.ToInt32(control.FindElementSafe(By.ClassName("dp-form-tab-editor__tab-order")).GetAttribute("value"));
                return isTabOrderMatched = tabOrder.Equals(index);
            }, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(isTabOrderMatched, $"Fail: Tab order does not matched of {controlName}. Expected: {index} and getting {tabOrder}");
        }

        public bool HasControlInTabEditor(string controlName)
        {
            var control = GetAllControls().FirstOrDefault(s => s.Text.Contains(controlName));
            return control != null;
        }

        public void Apply()
        {
            tabContainer.FindElementSafe(By.ClassName("dp-form-tab-editor__button")).Click();
        }

        public bool IsTabIndexInputDisabled(string controlName)
        {
            var control = GetAllControls().FirstOrDefault(s => s.Text.Contains(controlName));
            // Checks the disabled attribute on the row's text input, not its checkbox.
            return control.FindElementSafe(By.ClassName("dpc-text-input")).HasAttribute("disabled");
        }

        /// <summary>
        /// The disabled state is read from the "ui-button-disabled" class, not from a disabled
        /// attribute.
        /// </summary>
        public bool IsApplyButtonDisabled => tabContainer.FindElementSafe(By.ClassName("dp-form-tab-editor__button")).HasClass("ui-button-disabled");

        #endregion
    }
}
