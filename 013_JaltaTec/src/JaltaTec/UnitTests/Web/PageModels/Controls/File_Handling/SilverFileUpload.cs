/*
 * Selenium page models for single-file upload widgets; each class picks its root by CSS selector,
 * and the upload control reads the shown file label and removes the file.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public class SilverFileUpload : FileUploadControl
    {
        protected SilverFileUpload(BasePage page) : base(page) { }
        public SilverFileUpload(BasePage page, string componentId) : base(page, componentId) { }
        public override string CssSelector => ".FileUploadControl";

        public bool IsClipType()
        {
            // True only when the clip-container class sits on a div element.
            return fileElement.HasClass("SingleFileUploadClipContainer") && fileElement.TagName == "div";
        }

        public string GetUploadedFileName()
        {
            var uploadedFile = ControlLayoutElement.FindElementSafe(By.ClassName("singleFileUpload_FileLabel"));
            // A missing label gives an empty string, which RemoveUploadedFile reads as no upload,
            // so it throws before clicking the remove icon.
            return uploadedFile?.Text ?? "";
        }

        public void RemoveUploadedFile()
        {
            if (string.IsNullOrEmpty(GetUploadedFileName()))
                throw new System.Exception("No file has been uploaded");

            ControlLayoutElement.FindElementSafe(By.ClassName("fileRemoveIcon")).Click();
        }
    }

    public class SilverFileUploadArea : FileUploadAreaControl
    {
        protected SilverFileUploadArea(BasePage page) : base(page) { }
        public SilverFileUploadArea(BasePage page, string componentId) : base(page, componentId) { }

        public override string CssSelector => ".singleFileUploadMainContainer";
    }
}
