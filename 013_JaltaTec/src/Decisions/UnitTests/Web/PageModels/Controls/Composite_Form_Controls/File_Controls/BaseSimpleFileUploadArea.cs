/*
 * Abstract base for upload areas. Subclasses supply the container element, the uploaded-file list
 * helper is built on demand over that container, and the text of the upload link can be asserted.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;

namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public abstract class BaseSimpleFileUploadArea : BaseCompositeControl
    {
        CommonUploadFiles uploadFiles = null;
        protected override string LabelClassSelector => "dp-form-composite-control__label";
        public BaseSimpleFileUploadArea(BasePage page, string id) : base(page, id)
        {

        }
        public CommonUploadFiles UploadFiles
        {
            get
            {
                // Built once on first access and reused after that, so FileUploadContainer must be
                // available when UploadFiles is first read.
                if (uploadFiles == null) uploadFiles = new CommonUploadFiles(this, FileUploadContainer);
                return uploadFiles;
            }
        }
        protected abstract IWebElement FileUploadContainer { get; }
        IWebElement FileUploadLink => FileUploadContainer.FindElementSafe(By.ClassName("dp-file-upload-area__link"));
        public void AssertFileUploadLinkText(string expectedValue, string errorMsg)
        {
            bool isMatch = false;
            string actualText = null;
            // Polls for up to 10 seconds with a case-insensitive comparison and keeps the last
            // text read for the failure message.
            WaitUntil(() => isMatch = (actualText = FileUploadLink.Text).Equals(expectedValue, StringComparison.OrdinalIgnoreCase), TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(isMatch, $"Fail: {errorMsg}. Expected: '{expectedValue}' and Actual: '{actualText}'");
        }
    }
}
