using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    /// <summary>
    /// The drop area of a file upload ("#DataMultiFileUpload", where files are dropped) and its
    /// choose-file label, inside the given container.
    /// </summary>
    public class FileUploadArea : BaseSubPage
    {
        private readonly IWebElement container;

        public FileUploadArea(BasePage page, IWebElement container) : base(page)
        {
            this.container = container;
        }

        private IWebElement DropArea => container.FindElementSafe(By.Id("DataMultiFileUpload"));

        /// <summary>
        /// The choose-file label of the drop area.
        /// </summary>
        public IWebElement ChooseFile => DropArea?.FindElementSafe(By.TagName("label"));

        public string ChooseFileText => ChooseFile?.Text;

        /// <summary>
        /// The drop area's text without its choose-file label, e.g. "Drag file(s) here".
        /// </summary>
        public string UploadAreaText
        {
            get
            {
                string text = DropArea?.Text ?? string.Empty;
                string chooseFileText = ChooseFileText;
                if (!string.IsNullOrEmpty(chooseFileText))
                    text = text.Replace(chooseFileText, string.Empty);
                return text.Trim();
            }
        }
    }
}
