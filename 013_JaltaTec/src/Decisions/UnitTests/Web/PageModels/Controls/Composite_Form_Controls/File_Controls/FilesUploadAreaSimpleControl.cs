/*
 * Page object for a multi-file upload area that reuses the shared upload-area behaviour and only
 * changes how its container is found.
 */
using OpenQA.Selenium;

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class FilesUploadAreaSimpleControl : BaseSimpleFileUploadArea
    {
        public FilesUploadAreaSimpleControl(BasePage page, string id) : base(page, id)
        {}

        /// <summary>
        /// Re-queried on each access, so the container is looked up in the current layout rather
        /// than held across page changes.
        /// </summary>
        protected override IWebElement FileUploadContainer =>
            ControlLayoutElement.FindElementSafe(By.ClassName("dp-file-upload-area__multiple"));
    }
}
