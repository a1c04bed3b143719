/*
 * Page model for an image field in a property grid. It opens the picker, clears the chosen image,
 * and polls the label until it shows an expected image title.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ImagePickerEditor : BaseEditor
    {
        /// <summary>
        /// Both buttons are found once in `Initialize` and reused by `PickValue` and `Clear`, not
        /// looked up on each click.
        /// </summary>
        IWebElement pickBtn;
        IWebElement removeBtn;

        public ImagePickerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {}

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
            // The label is looked up again on each poll, and the message shows the last text read.
            string labelText = null;

            bool result = false;
            // `FindElementSafe` is followed by `?.`, so a missing label gives null text, and the
            // comparison fails until the label shows `imageTitle`.
            WaitUntil(() => result = (labelText = FieldContainer.FindElementSafe(By.ClassName("dpc-image-info-editor__label"))?.Text) == imageTitle, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected image title as '" + imageTitle + "' but getting " + labelText);
        }
    }
}
