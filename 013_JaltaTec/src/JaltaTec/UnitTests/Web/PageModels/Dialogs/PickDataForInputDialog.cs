/*
 * Models the dialog that picks data for a named input. Properties are listed as items and found by
 * exact name, waiting for them to appear. A test selects one, checks the selected box, and can
 * remove the selection or finish with Done.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class PickDataForInputDialog: Dialog
    {
        /// <summary>
        /// The title includes the input name: "Customer" gives "Pick Data For Input: Customer".
        /// </summary>
        public PickDataForInputDialog(BasePage page, string inputName) :
            base(page, "Pick Data For Input: " + inputName, ".ui-dialog-content", true, true)
        { }

        public string SelectedPath => DialogBodyElement.FindElementSafe(By.ClassName("sequential-picker__select-path")).Text;
        public string InputName => DialogBodyElement.FindElementSafe(By.ClassName("sequential-picker__for-input-name")).Text;
        public string InputType => DialogBodyElement.FindElementSafe(By.ClassName("sequential-picker__for-input-type")).Text;

        /// <summary>
        /// The list and its items are re-queried on each access, so each poll sees the current DOM.
        /// </summary>
        private IWebElement PropertiesList => DialogBodyElement.FindElementSafe(By.ClassName("sequence-list__select"));
        private IWebElement[] AllProperties => PropertiesList.FindElementsSafe(By.ClassName("sequence-select-item")).ToArray();
        private IWebElement GetProperty(string name)
        {
            IWebElement property = null;
            DoSafeFromStaling(() =>
            {
                // Waits up to 10 seconds for an item whose property-name text equals name exactly.
                // property keeps the last value assigned in the lambda.
                WaitUntil(() => (property = AllProperties.FirstOrDefault(i => i.FindElementSafe(By.ClassName("sequence-select-item__property-name")).Text == name)) != null,
                    TimeSpan.FromSeconds(10));
            });
            return property;
        }
        public bool HasProperty(string name, int timeout = 5)
        {
            var result = false;
            // Each poll calls GetProperty, which does its own wait of up to 10 seconds.
            WaitUntil(() => result = GetProperty(name).Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void EnsureHasProperties(params string[] names)
        {
            Array.ForEach(names, name =>
            {
                // Names are checked in order, each with a 5 second timeout.
                FrameworkUnitTestAssertion.Assert(HasProperty(name, 5), $"'{name}' property is not displayed on 'Pick Data For Input' dialog.");
            });
        }

        public void SelectProperty(string name) => GetProperty(name).Click();

        private IWebElement SelectedPropertyBox => DialogBodyElement.FindElementSafe(By.ClassName("sequence-item__box"));
        public bool IsPropertySelected(string name, int timeout = 5)
        {
            var result = false;
            // If no selected box exists, ?. skips the rest of the chain and yields null, which
            // fails the comparison for any non-null name.
            WaitUntil(() => result = SelectedPropertyBox?.FindElementSafe(By.ClassName("sequence-item__property-name")).Text == name,
                TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void RemoveSelectedProperty() => SelectedPropertyBox.FindElementSafe(By.ClassName("sequence-item__remove")).Click();

        /// <summary>
        /// Clicks Done in the container, outside the body.
        /// </summary>
        public void Done() => DoSafeFromStaling(() => ContainerElement.FindElementSafe(By.Id("btnDone")).Click());


    }
}
