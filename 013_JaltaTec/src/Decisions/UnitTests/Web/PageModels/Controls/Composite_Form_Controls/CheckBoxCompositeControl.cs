using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// A check box of a composite form: its check box input, checked, unchecked or (null) neither.
    /// </summary>
    public class CheckBoxCompositeControl : BaseCompositeControl
    {
        public CheckBoxCompositeControl(BasePage page, string id) : base(page, id)
        { }

        private IWebElement CheckBox => ControlLayoutElement.FindElementSafe(By.CssSelector("input[type='checkbox']"));

        public bool? Value
        {
            get
            {
                if (CheckBox.GetAttribute("data-indeterminate") == "true")
                    return null;
                return CheckBox.Selected;
            }
            set
            {
                // A click moves the box on to its next state, so it is clicked until it shows the value.
                for (int i = 0; i < 3 && Value != value; i++)
                    CheckBox.Click();
            }
        }

        public void EnsureCheckBoxValue(bool? expected, int timeout = 5)
        {
            bool? actual = null;
            WaitUntil(() => (actual = Value) == expected, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(actual == expected, $"Fail: Check box value does not match. Expected '{expected}' and actual is '{actual}'.");
        }

        public void Focus()
        {
            CheckBox.Focus();
        }

        public override bool IsActive()
        {
            return IsElementActive(CheckBox);
        }
    }
}
