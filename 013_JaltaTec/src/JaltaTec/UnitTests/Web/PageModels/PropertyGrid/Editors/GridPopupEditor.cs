/*
 * Models a grid popup field with pick and clear buttons and a read-only display of the chosen
 * value. Initialize captures both buttons once. The value element is looked up afresh on each
 * read, so the waits in HasValue, HasNoValue and MatchValueWithWait see changes after picking or
 * clearing.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class GridPopupEditor : BaseEditor
    {
        private IWebElement pickBtn;
        private IWebElement removeBtn;
        public GridPopupEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            // FindElement is used here, so a field lacking either button throws during
            // initialization.
            pickBtn = FieldContainer.FindElement(By.ClassName("dpc-popup-buttons__open"));
            removeBtn = FieldContainer.FindElement(By.ClassName("dpc-popup-buttons__clear"));
        }

        private IWebElement ValueElement => FieldContainer.FindElementSafe(By.ClassName("dpc-grid-popup-display__read-only-value"));

        /// <summary>
        /// Assumes the value element exists; when it is absent the read fails, so check HasValue
        /// first.
        /// </summary>
        public string Value => ValueElement.Text;

        public bool HasValue()
        {
            bool result = false;
            this.WaitUntil(() =>
            {
                return result = ValueElement != null && ValueElement.Displayed;
            }, TimeSpan.FromSeconds(5));

            return result;
        }

        public bool HasNoValue()
        {
            bool result = false;
            // Succeeds once the display element is gone, waiting up to 5 seconds.
            this.WaitUntil(() =>
            {
                return result = ValueElement == null;
            }, TimeSpan.FromSeconds(5));

            return result;
        }

        public bool MatchValueWithWait(string value, int timeout = 10)
        {
            bool result = false;
            this.WaitUntil(() =>
            {
                return result = Value == value;
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public void PickValue()
        {
            pickBtn.ActionClick();
        }

        public void Clear()
        {
            removeBtn.Click();
        }

        public bool IsPickDisabled()
        {
            // The disabled state is read from a CSS class, not from the disabled attribute.
            return pickBtn.HasClass("dp-three-dots-btn-blue--disabled");
        }

        public bool IsClearDisabled()
        {
            return removeBtn.HasClass("dp-close-btn-blue--disabled");
        }

        public bool HasValidation()
        {
            return Validation.HasValidations(10);
        }
    }
}
