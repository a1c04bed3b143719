/*
 * Reads and selects the options of a radio-button list in the property grid. Options are found
 * under one of two class names. Lookups are wrapped in stale-element retries, so the list can
 * re-render between calls. The assertions poll either the option texts or the selected option, and
 * fail through the framework assertion with both the expected and actual values.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class RadioListEditor : BaseEditor
    {
        public RadioListEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {

        }
        private IWebElement[] GetAllOptions()
        {
            var options = FieldContainer.FindElementsSafe(By.ClassName("radiobox")).ToArray();
            // Falls back to the second class name only when the first matches nothing, so the two
            // markups are never mixed in one result.
            options = options.Any() ? options : FieldContainer.FindElementsSafe(By.ClassName("dpc-radio")).ToArray();
            return options;
        }

        public void AssertOptions(string[] items, string failMessage)
        {
            string[] allOptions = null;
            bool isEqual = false;
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    allOptions = GetAllOptions().Select(i => i.Text).ToArray();
                    // The wait keeps the last texts it read, so the failure message can show what
                    // was actually displayed.
                    return (isEqual = allOptions.SequenceEqual(items));
                });
            });

            if (!isEqual)
                FrameworkUnitTestAssertion.AssertAlways($"Fail: {failMessage} expected item as '{string.Join(",", items)}' but getting '{string.Join(",", allOptions)}'.");
        }

        /// <summary>
        /// Matches option text exactly and case-sensitively, and the first match wins.
        /// </summary>
        private IWebElement GetOption(string item)
        => GetAllOptions().FirstOrDefault(i => i.Text == item);

        public void SelectOption(string item) => DoSafeFromStaling(() => GetOption(item).Click());

        public string SelectedOption
        {
            get
            {
                string selectedValue = null;
                DoSafeFromStaling(() => selectedValue =
                    GetAllOptions()
                    .FirstOrDefault(i => i.FindElementSafe(By.CssSelector("input[type='radio']")).Selected)?.Text);
                // Returns an empty string when no option's radio input is selected.
                return selectedValue ?? "";
            }
        }

        public void AssertSelectedOption(string option)
        {
            bool isSelected = false;
            WaitUntil(() =>
            {
                if (SelectedOption != null)
                    isSelected = SelectedOption.Equals(option);
                return isSelected;
            });
            if (!isSelected)
                FrameworkUnitTestAssertion.AssertAlways($"Fail: Not getting expected option as selected after clicking on it, expected selected option as '{option}' but getting '{SelectedOption}'");
        }
    }
}
