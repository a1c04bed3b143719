namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    /// <summary>
    /// Page model for the single file download control; only the locator differs from the base
    /// download control.
    /// </summary>
    public class SilverFileDownload : FileDownloadControl
    {
        protected SilverFileDownload(BasePage page) : base(page) { }
        public SilverFileDownload(BasePage page, string componentId) : base(page, componentId) { }

        public override string CssSelector => ".FileDownloadControl";
    }
}
