/*
 * Page model for a check box list. It reuses BaseListCompositeControl's selection and Ensure
 * methods by overriding how items, their checked state and the focus target are found. Each item
 * is a form control label, its selected state comes from a checked descendant, and focus checks
 * look at the check box input.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    /// <summary>
    /// A check box list of a composite form: its items are labelled check boxes, checked when
    /// selected.
    /// </summary>
    public class CheckBoxListCompositeControl : BaseListCompositeControl
    {
        public CheckBoxListCompositeControl(BasePage page, string id) : base(page, id)
        { }

        /// <summary>
        /// Each labelled check box is one item. This override uses FindElements where the base
        /// class uses FindElementsSafe.
        /// </summary>
        protected override IWebElement[] AllItems =>
            ControlLayoutElement.FindElements(By.ClassName("MuiFormControlLabel-root")).ToArray();

        /// <summary>
        /// An item counts as selected when any descendant carries Mui-checked; the label itself is
        /// not checked for the class.
        /// </summary>
        protected override bool IsItemSelected(IWebElement element) =>
            element.FindElementSafe(By.ClassName("Mui-checked")) != null;

        /// <summary>
        /// The first check box input in the control, which the base class's Focus and IsActive use.
        /// </summary>
        protected override IWebElement ActionElement =>
            ControlLayoutElement.FindElementSafe(By.CssSelector("input[type='checkbox']"));

        /// <summary>
        /// Fails when the check box of the item does not have the focus.
        /// </summary>
        public void EnsureItemIsActive(string item)
        {
            IWebElement checkBox = null;
            // The item is matched by trimmed text, as in the base class, and its own check box
            // input is stored on every poll. An unknown item leaves checkBox null.
            WaitUntil(() => IsElementActive(checkBox = AllItems.FirstOrDefault(i => i.Text.Trim() == item)?.FindElementSafe(By.CssSelector("input[type='checkbox']"))), TimeSpan.FromSeconds(10));
            // The null test comes first, so an unknown item fails with this message instead of
            // IsElementActive being called on null.
            FrameworkUnitTestAssertion.Assert(checkBox != null && IsElementActive(checkBox), $"Fail: '{item}' of the check box list is not active.");
        }

        public void EnsureListDisplayedAsHorizontal()
        {
            IWebElement group = ControlLayoutElement.FindElementSafe(By.ClassName("MuiFormGroup-root"));
            // A single read with no wait: a missing group, or one without the MuiFormGroup-row
            // class, fails at once.
            FrameworkUnitTestAssertion.Assert(group != null && group.HasClass("MuiFormGroup-row"), "List items are not displayed as horizontal even after Is Horizontal property set as true");
        }
    }
}
