/*
 * Page model for a three-state checkbox in a property grid, where the DOM `indeterminate` property
 * stands for null. Reading the value checks that property through script before `Selected`.
 * Setting the value clicks once or twice, depending on how many clicks the current state needs to
 * reach the target.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    internal class NullableBoolEditor : BaseEditor
    {
        private IWebElement checkBox;

        public NullableBoolEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {

        }

        protected override void Initialize()
        {
            checkBox = FieldContainer.FindElement(By.CssSelector("input[type='checkbox']"));
        }

        public bool? Value
        {
            get { return GetCheckBoxValue(); }
            set
            {
                SetCheckBoxValue(value);
            }
        }

        private void SetCheckBoxValue(bool? value)
        {
            bool? currentValue = GetCheckBoxValue();
            if (currentValue == value) throw new Exception("Check box already has in the same state");
            // The clicks follow the cycle null → true → false → null. These three transitions are
            // two steps ahead on that cycle, so they need two clicks; for example, false → true
            // goes false → null → true. The other three transitions are one step ahead and take
            // one click. Setting the current value throws instead.
            if ((currentValue == null && value == false) || (currentValue == false && value == true) || (currentValue == true && value == null))
            {
                checkBox.Click();
                checkBox.Click();
            } else checkBox.Click();
        }

        public bool? GetCheckBoxValue()
        {
            checkBox.ScrollTo();
            // `indeterminate` is not an HTML attribute, so `Selected` cannot report it, and the
            // property is read through jQuery instead.
            bool isIndeterminate = (bool)this._driver.ExecuteScript("return $(arguments[0]).prop('indeterminate')", checkBox);
            if (isIndeterminate)
            {
                return null;
            }
            else
            {
                return checkBox.Selected;
            }
        }

        public bool HasCheckBoxValue(bool? value)
        {
            bool isValueMatched = false;
            WaitUntil(() =>
            {
                // A null value compares equal to a null target here, so waiting for null works
                // like waiting for true or false.
                isValueMatched = GetCheckBoxValue().Equals(value);
                return isValueMatched;
            }, TimeSpan.FromSeconds(5));
            return isValueMatched;
        }
    }
}
