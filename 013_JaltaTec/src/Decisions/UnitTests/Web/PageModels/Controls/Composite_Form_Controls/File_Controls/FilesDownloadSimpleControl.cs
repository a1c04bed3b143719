/*
 * Multi-file variant of the download control. It exposes the file list through a CommonUploadFiles
 * built on demand over the multiple-file container, and it can check for the empty-list message.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public class FilesDownloadSimpleControl : FileDownloadSimpleControl
    {
        CommonUploadFiles uploadFiles = null;
        public FilesDownloadSimpleControl(BasePage page, string id) : base(page, id)
        {

        }
        protected IWebElement Container => ControlLayoutElement.FindElementSafe(By.ClassName("dp-file-download__multiple"));
        public CommonUploadFiles UploadFiles
        {
            get
            {
                // Passing this lets CommonUploadFiles choose its class names from this control's
                // type.
                if (uploadFiles == null) uploadFiles = new CommonUploadFiles(this, Container);
                return uploadFiles;
            }
        }
        public void AssertNoFile()
        {
            IWebElement noFileElement = ControlLayoutElement.FindElementSafe(By.ClassName("dp-multiple-file-download__no-files"));
            // Checked once without waiting, so the message must already be shown.
            bool result = noFileElement != null && noFileElement.Displayed;
            FrameworkUnitTestAssertion.Assert(result, $"Fail: 'No files to download' message is not displayed.'");
        }
    }
}
