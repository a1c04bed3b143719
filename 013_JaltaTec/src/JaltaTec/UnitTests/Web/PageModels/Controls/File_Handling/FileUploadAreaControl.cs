using System;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    /// <summary>
    /// Base for the file controls that show a drop area on the form instead of a button or link;
    /// the area is found by the subclass's CssSelector.
    /// </summary>
    public abstract class FileUploadAreaControl : AbstractFileControl
    {
        protected FileUploadAreaControl(BasePage page) : base(page)
        {
        }

        public FileUploadAreaControl(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// A new wrapper is built on every access.
        /// </summary>
        public FileUploadArea FileUploadArea => new FileUploadArea(this, fileElement);

        /// <summary>
        /// Whether the choose-file label shows exactly the given text within the timeout.
        /// </summary>
        public bool IsLabelTextMatch(string expectedText, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = FileUploadArea.ChooseFileText == expectedText, TimeSpan.FromSeconds(timeout));
            return result;
        }
    }
}
