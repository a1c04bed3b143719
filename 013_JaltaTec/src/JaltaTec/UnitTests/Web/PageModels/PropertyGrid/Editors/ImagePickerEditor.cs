using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ImagePickerEditor : BaseEditor
    {
        IWebElement pickBtn;
        IWebElement removeBtn;

        public ImagePickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}

        /// <summary>
        /// Buttons are found once here; if the editor re-renders, these references can go stale.
        /// </summary>
        protected override void Initialize()
        {
            pickBtn = FieldContainer.FindElementSafe(By.ClassName("dpc-popup-buttons__open"));
            removeBtn = FieldContainer.FindElementSafe(By.ClassName("dpc-popup-buttons__clear-icon"));
        }

        public void PickValue()
        {
            pickBtn.Click();
        }

        public void Clear()
        {
            removeBtn.Click();
        }

        public void AssertSelectedImageTitle(string imageTitle, string failMessage, int timeout = 10)
        {
            // The label is looked up once, before waiting, so the wait only polls its text.
            var imageLabel = FieldContainer.FindElementSafe(By.ClassName("dpc-image-info-editor__label"));

            bool result = false;
            WaitUntil(() => result = imageLabel.Text == imageTitle, TimeSpan.FromSeconds(timeout));
            // The label text is read again for the message and may have changed since the last
            // poll.
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected image title as '" + imageTitle + "' but getting " + imageLabel.Text);
        }
    }
}
