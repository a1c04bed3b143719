/*
 * Models a mobile drop-down for UI tests, built on a native select element inside a
 * ".silver-combo-mobile" container. The constructor finds the container, then the select inside
 * it, then wraps that select in a SelectElement; later reads and writes of the selection go
 * through that wrapper. Key input and style checks use the raw elements instead. The Assert
 * methods poll with WaitUntil and throw FrameworkAssertion when the expected state never appears,
 * while the Has methods return a bool.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Mobile
{
    public class SilverMobileCombo : BaseDataControl
    {
        /// <summary>
        /// Raw select element, used where the wrapper has no call: sending keys, text style and
        /// font checks.
        /// </summary>
        private IWebElement selectElement;
        private SelectElement SelectElement = null;
        private IWebElement silverCombo = null;
        public SilverMobileCombo(BasePage page, string componentId) : base(page, componentId)
        {
            // The order matters: the select is searched inside this container, and the wrapper
            // needs that select.
            silverCombo = FindElementByCss(ControlLayoutElement, ".silver-combo-mobile");
            selectElement = silverCombo.FindElementSafe(By.TagName("select"));
            SelectElement = new SelectElement(selectElement);
            this.Validation = ValidationProvider(InitializeValidationParam());
            // The name read here is what HasValidationWithMessage passes on to the base check.
            Name = silverCombo.GetAttribute("actual-component-name");
        }

        protected Func<ValidationParameters, IValidationProvider> ValidationProvider =>
            (validationParam) => new MobileValidationProvider(validationParam);

        public string SelectedItem
        {
            get
            {
                return SelectElement.SelectedOption.Text;
            }
            set
            {
                // A text that matches no option leaves the selection unchanged and raises no
                // error, so a caller that must know should use AssertSelectedItem.
                try
                {
                    SelectElement.SelectByText(value);
                }
                catch (NoSuchElementException)
                {
                }
            }
        }

        public bool HasValueWithWait(string expectedValue, TimeSpan? timeout = null)
        {
            bool isMatched = false;
            // isMatched keeps the outcome of the last poll, so the method returns false if the
            // wait ends without a match.
            WaitUntil(() => isMatched = (SelectedItem == expectedValue), timeout);

            return isMatched;
        }

        public void SelectItem(string item)
        {
            SelectedItem = item;
        }
        public void ExecuteKeyTrigger(string trigger)
        {
            selectElement.SendKeys(trigger);
        }

        public void AssertSelectedItem(string selectedItem, string failMessage, int timeout = 5)
        {
            var result = false;
            // result holds the last poll's outcome; on failure, the Actual part of the message is
            // a fresh read from the page.
            DoSafeFromStaling(() => WaitUntil(() => result = SelectedItem.Equals(selectedItem), timeout: TimeSpan.FromSeconds(timeout)));
            if (!result) throw new FrameworkAssertion(failMessage + ", Expected : " + selectedItem + ", Actual : " + SelectedItem);
        }

        public List<string> GetAllItems()
        {
            List<string> items = new List<string>();
            var all = SelectElement.Options;
            foreach (var proprty in all)
            {
               // Only options that are enabled, displayed and have a non-empty value attribute are
               // kept, so an option with value "" is left out of both the lists and the counts.
               if(proprty.Enabled && proprty.Displayed &&  proprty.GetAttribute("value")!= string.Empty)
                 items.Add(proprty.Text);
            }
            return items;
        }

        public void AssertListItems(string[] items, string failMessage, int timeout = 10)
        {
            var result = false;           
            // SequenceEqual compares in order: expecting {"A", "B"} fails against a page that
            // shows "B", "A".
            WaitUntil(() => result = items.SequenceEqual(GetAllItems().ToArray()), timeout: TimeSpan.FromSeconds(timeout));

            if (!result) throw new FrameworkAssertion(failMessage + ", Expected : " + string.Join(", ", items) + ", Actual : " + string.Join(", ", GetAllItems()));
        }
        
        public void AssertTotalItemsCount(int expectedCount, string failMessage, int timeout = 5)
        {
            DoSafeFromStaling(() =>
            {
                var result = false;
                WaitUntil(() => result = (GetAllItems().Count().Equals(expectedCount)),
                    timeout: TimeSpan.FromSeconds(timeout));
                if (!result) throw new FrameworkAssertion($"{failMessage}, Expected : {expectedCount}, Actual : {GetAllItems().Count()}");
            }
            );

        }

        public void AssertItemTextStyle(string css, string value, string message)
        {
            AssertCssValue(selectElement, css, value, message);
        }

        public void AssertContainerStyle(string css, string value, string message)
        {
            AssertCssValue(silverCombo, css, value, message);
        }

        public bool HasFontFamily(string value)
        {
            return HasFontFamily(selectElement, value);
        }
        public bool HasValidationWithMessage(string validationMessage, TimeSpan? timeout = null)
        {
            return HasValidationWithMessage(validationMessage, timeout, this.Name);
        }
    }
}
