/*
 * Selenium page model for a multi-file download widget, querying file names, the zip link and the
 * download action under its root element, and telling whether that action renders as an input
 * button or an anchor.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    public class SilverMultiFileDownload : FileDownloadControl
    {
        protected SilverMultiFileDownload(BasePage page) : base(page) { }
        public SilverMultiFileDownload(BasePage page, string componentId) : base(page, componentId) { }

        protected override bool CanOverflow => true;

        public override string CssSelector => ".SilverMultiFileDownload";

        public bool IsFileNameExist(string FileName)
        {
            // The name goes into an XPath contains() match, so any span whose text includes it
            // counts.
            return fileElement.FindElementSafe(By.XPath($".//span[contains(.,'{FileName}')]")) != null;
        }

        private IWebElement ZipLink => fileElement.FindElementSafe(By.ClassName("downloadAsZipLink"));
        public bool IsZipLinkShown()
        {
            IWebElement zipLink = ZipLink;
            // False both when the link is absent and when it is present but hidden.
            return zipLink != null && zipLink.Displayed;
        }

        public string GetDownloadButtonText()
        {
            IWebElement e = fileElement.FindElementSafe(By.ClassName("downloadFileAction"));
            return this.buttonType == ButtonType.Button
                ? e.GetAttribute("value")
                : e.Text;
        }

        public string ZipLinkText => ZipLink.Text;
        public string DownloadButtonText => DownloadAction.GetAttribute("value");
        public string NoFileToDownloadMsg => fileElement.FindElementSafe(By.ClassName("noFileToDownloadMsg")).Text;

        private IWebElement DownloadAction => fileElement.FindElementSafe(By.ClassName("downloadFileAction"));

        public override bool IsButtonType()
        {
            // The action element's tag decides the type: input for a button, a for a link.
            return DownloadAction.TagName == "input";
        }

        public override bool IsLinkType()
        {
            return DownloadAction.TagName == "a";
        }
    }
}
