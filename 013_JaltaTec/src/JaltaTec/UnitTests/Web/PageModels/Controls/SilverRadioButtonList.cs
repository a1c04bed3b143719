/*
 * Page model for a radio button list, driven through Selenium in web tests. Located elements are
 * cached in fields and looked up again when they are null or stale, so a re-rendered control is
 * found again. Item values are read from each radio input's value attribute, while the selection
 * is read from the visible text of the active element's span. Selecting clicks the matching radio
 * box, and the Has checks wait for the expected state before they return.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverRadioButtonList : BaseDataControl
    {
        IWebElement container;
        private IWebElement focusedElement;
        private IWebElement[] radioButtonsContainer;

        protected SilverRadioButtonList(BasePage page) : base(page)
        {
        }

        public SilverRadioButtonList(BasePage page, string componentId) : base(page, componentId)
        {
        }

        protected override bool CanOverflow => true;

        public IWebElement Container
        {
            get
            {
                // The lookup runs again only when the cache is empty or the element has gone
                // stale.
                if (container == null || container.IsStale())
                    container = ControlLayoutElement.FindElement(By.TagName("div"));
                return container;
            }
        }
        public IWebElement FocusedElement
        {
            get
            {
                // FocusedElement is the target for typed keys, tab-out and the active-state check.
                if (focusedElement == null || focusedElement.IsStale())
                    focusedElement = ControlLayoutElement.FindElement(By.ClassName("dp-radio-button-list"));
                return focusedElement;
            }
        }
        /// <summary>
        /// Values come from the radio inputs' value attribute, not from label text, so they can
        /// differ from what HasItem and SelectedItem compare.
        /// </summary>
        public string[] Items => RadioButtonsContainer.Select(t => GetValue(t)).ToArray();
        public string SelectedItem
        {
            get
            {
                string selectedItemText = String.Empty;
                DoSafeFromStaling(() =>
                {
                    var activeElement = Container.FindElementSafe(By.CssSelector(".active > span"));
                    // If the lookup yields no element, the null-conditional makes the getter
                    // return null rather than an empty string.
                    selectedItemText = activeElement?.Text;
                });
                return selectedItemText;
            }
            set => SelectItem(value);
        }

        private IWebElement[] RadioButtonsContainer
        {
            get
            {
                // An empty array also triggers a reload, so a list cached before the options
                // rendered is retried. A single stale box reloads the whole array.
                if (radioButtonsContainer == null ||
                    radioButtonsContainer.Length == 0 ||
                    radioButtonsContainer.Any(t => t.IsStale()))
                    radioButtonsContainer = ControlLayoutElement.FindElement(By.TagName("div")).FindElements(By.ClassName("radiobox")).ToArray();
                return radioButtonsContainer;
            }
        }

        private String GetValue(IWebElement container)
        {
            if (container != null)
            {
                return container.FindElement(By.CssSelector("[type='radio']")).GetAttribute("value");
            }
            return string.Empty;
        }

        private void SelectItem(string itemToSelect)
        {
            // An unknown value matches nothing and is silently ignored. With duplicate values,
            // only the first match is clicked.
            RadioButtonsContainer.FirstOrDefault(t => GetValue(t) == itemToSelect)?.Click();
        }

        public void SelectItemByIndex(int index)
        {
            // The index is zero-based. An index outside the array throws.
            RadioButtonsContainer[index].Click();
        }

        public bool HasFatalValidation(string validationMessage) =>
            GetAllFatalValidations().Any(t => t == validationMessage);

        public bool HasWarningValidation(string warningMessage) =>
            GetAllWarningValidations().Any(t => t == warningMessage);

        public bool HasValidMessage(string validMessage) =>
            GetAllValidMessages().Any(t => t == validMessage);

        public void AssertLayoutStyle(string css, string value, string message)
        {
            AssertCssValue(ControlLayoutElement, css, value, message);
        }

        public void AssertContainerStyle(string css, string value, string message)
        {
            AssertCssValue(Container, css, value, message);
        }

        public void AssertRadioButtonStyle(string css, string value, string message)
        {
            // Only the first radio box is inspected, and an empty list throws.
            AssertCssValue(RadioButtonsContainer[0], css, value, message);
        }

        public void AssertLabelStyle(string css, string value, string message)
        {
            AssertCssValue(RadioButtonsContainer[0].FindElement(By.TagName("label")), css, value, message);
        }

        public bool ContainerHasClass(string className) => Container.HasClass(className);
        public bool RadioButtonsHasClass(string className) => RadioButtonsContainer.All(t => t.HasClass(className));
        /// <summary>
        /// This checks the span in each box, while AssertLabelStyle uses the label tag.
        /// </summary>
        public bool LabelHasClass(string className) => RadioButtonsContainer.Select(t => t.FindElement(By.TagName("span")))
            .All(t => t.HasClass(className));

        public override void SendKey(string keys) => FocusedElement.SendKeys(keys);

        public bool IsHorizontal()
        {
            // The browser-side script uses jQuery and Enumerable to compare each radio box's top
            // offset with the first box's top offset. For example, three boxes all at top 120 give
            // true, while a box that wraps to a second row gives false.
            var result = WaitableDriver.UntilWithoutTimeout(d =>
                d is IJavaScriptExecutor executor && (bool)executor.ExecuteScript(
                    $"return Enumerable.from($('#{componentId}').find('.radiobox')).all(function(elem){{return $(elem).offset().top==$('#{componentId}').find('.radiobox:first').offset().top}})"));
            return result;
        }

        public bool HasItems(params string[] items)
        {
            bool result = false;
            // The result holds the last comparison made. SequenceEqual is order-sensitive, so B,A
            // does not match A,B.
            WaitUntil(() => result = Items.SequenceEqual(items));
            return result;
        }

        public bool HasItem(string item) =>
            Container.FindElementsSafe(By.ClassName("radioButtonValue")).FirstOrDefault(i => i.Text == item) != null;

        public bool HasSelectedItem(string selectedItem)
        {
            WaitUntil(() => SelectedItem == selectedItem);
            // Reading again after the wait gives the real outcome even if the wait ended without a
            // match.
            return SelectedItem == selectedItem;
        }

        public override bool IsActive() => IsElementActive(FocusedElement);
        public override void Tabout()=> FocusedElement.SendKeys(Keys.Tab);
    }
}
