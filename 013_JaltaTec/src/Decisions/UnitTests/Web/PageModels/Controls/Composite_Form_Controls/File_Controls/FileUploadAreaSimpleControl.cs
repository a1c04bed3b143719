/*
 * Page-model control for a single-file upload area in web UI tests; it inherits its behavior and
 * only defines where the upload container is found.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class FileUploadAreaSimpleControl : BaseSimpleFileUploadArea
    {
        public FileUploadAreaSimpleControl(BasePage page, string id) :
            base(page, id)
        {
        }
        protected override IWebElement FileUploadContainer
        {
            // Searches under the control's layout element for the single-file variant's CSS class.
            get { return ControlLayoutElement.FindElementSafe(By.ClassName("dp-file-upload-area__single")); }
        }
    }
}
