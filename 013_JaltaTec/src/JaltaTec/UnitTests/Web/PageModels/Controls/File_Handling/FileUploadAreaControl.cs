namespace JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling
{
    /// <summary>
    /// Base of the file upload area controls, the areas files are dropped on; each area names its
    /// element by CssSelector.
    /// </summary>
    public class FileUploadAreaControl : AbstractFileControl
    {
        protected FileUploadAreaControl(BasePage page) : base(page) { }
        public FileUploadAreaControl(BasePage page, string componentId) : base(page, componentId) { }
    }
}
