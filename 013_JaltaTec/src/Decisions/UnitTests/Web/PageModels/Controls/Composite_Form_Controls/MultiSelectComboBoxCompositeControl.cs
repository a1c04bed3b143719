/*
 * Page object for a multi-select combo box that changes how selection is checked and closes the
 * menu after each change. Selection is confirmed by comparing the combo box's display text with
 * the expected items joined in order.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public class MultiSelectComboBoxCompositeControl : ComboBoxCompositeControl
    {
        public MultiSelectComboBoxCompositeControl(BasePage page, string id) : base(page, id)
        {
        }

        public override void EnsureSelectedItems(params string[] items)
        {
            string expected = string.Empty;
            bool isSelected = false;
            WaitUntil(() =>
            {
                // Order and spacing matter: items "A" and "B" must show as "A, B"; with no items
                // the expected text is empty.
                expected = string.Join(", ", items);
                return isSelected = ComboBox.Text.Equals(expected);
            }, TimeSpan.FromSeconds(10));
            // If the wait ends without a match, the message reads ComboBox.Text again, so it may
            // differ from the last value compared.
            FrameworkUnitTestAssertion.Assert(isSelected, $"Selected items does not matched, Expected: {expected} but getting: {ComboBox.Text}");
        }

        public override void SelectItems(params string[] items)
        {
            base.SelectItems(items);
            // The menu stays open after multi-select picks, so it is closed here to leave the
            // control in its resting state.
            CloseMenuList();
        }

        public override void DeSelectItems(params string[] items)
        {
            base.DeSelectItems(items);
            CloseMenuList();
        }
    }
}
