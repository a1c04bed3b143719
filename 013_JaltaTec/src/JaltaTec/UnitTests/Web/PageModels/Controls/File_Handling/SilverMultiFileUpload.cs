/*
 * Selenium page model for a multi-file upload widget, located by its CSS class, that checks for
 * the clip-style container and asserts a CSS property on the listed uploaded file.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public class SilverMultiFileUpload : FileUploadControl
    {
        protected SilverMultiFileUpload(BasePage page) : base(page) { }
        public SilverMultiFileUpload(BasePage page, string componentId) : base(page, componentId) { }

        public override string CssSelector => ".multiFileUploadControl";

        public bool IsClipType()
        {
            // Unlike the single-file control, only the class is checked, not the tag.
            return fileElement.HasClass("MultiFileUploadClipContainer");
        }

        public void AssertUploadedFilesStyle(string css, string cssValue, string message)
        {
            var uploadedFile = ControlLayoutElement.FindElementSafe(By.CssSelector(".file-name"));
            AssertCssValue(uploadedFile, css, cssValue, message, 2, true);
        }
    }
}
